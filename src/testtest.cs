using UnityEngine;

public class testtest : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
        // Logs on every frame while enabled, so output scales with frame rate.
        Debug.Log("testtest1");
	}
}
