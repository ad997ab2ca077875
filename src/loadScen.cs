/*
 * Loads a scene by build index, given by a UI event or the inspector field x.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class loadScen : MonoBehaviour {
    public int x;

    public void loadLevel(int buildIndex)
    {
        SceneManager.LoadScene(buildIndex);
    }
    public void loadlevl()
    {
        SceneManager.LoadScene(x);
    }
}
