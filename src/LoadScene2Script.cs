/*
 * Public hook that loads a scene by name synchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene2Script : MonoBehaviour {
	
	public void LoadScene(string sceneName){
		
		SceneManager.LoadScene(sceneName);
		
	}
}
