/*
 * Destroys its own GameObject five seconds after Start; Update does nothing.
 */
using UnityEngine;

public class TwoFingersButton : MonoBehaviour {

    void Start()
    {
        Destroy(gameObject, 5);
    }

	void Update () {
	
	}
}
