/*
 * Loads a named scene in the background at start and shows its percent progress in this object's
 * Text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour {

	public string FirstScene;
	public AsyncOperation ao;
	public Text text;

	// Use this for initialization
	void Start () {
		text = GetComponent<Text>();
		
		StartCoroutine(AsynchronousLoad(FirstScene));	
	}
	
	// Facility to load scenes
	IEnumerator AsynchronousLoad (string scene) {		
		AsyncOperation ao = SceneManager.LoadSceneAsync(scene);
		// Activation is held until the load reaches 0.9 below.
		ao.allowSceneActivation = false;
		
		while (!ao.isDone) {			
			// Progress halts at 0.9 while activation is held, so 0.45 / 0.9 shows 50%.
			float progress = Mathf.Clamp01(ao.progress / 0.9f);
			int percent = (int)(progress * 100);
			
			text.text = "Loading " + percent +"%";
				
			if(ao.progress == 0.9f){
				ao.allowSceneActivation = true;
			}
			
			yield return null;
		}
	}
}
