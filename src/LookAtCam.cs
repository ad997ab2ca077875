/*
 * Each frame, projects this object's world position through the camera taken from the car
 * container's parent and places the tap icon at that screen point, shifted by a fixed offset.
 */
using UnityEngine;
using UnityEngine.XR.iOS;

public class LookAtCam : MonoBehaviour {

	private Camera arcam;
	private GameObject tapIcon;

    public float x;
    public float y;
    public float z;

	// Use this for initialization
	void Start () {
		arcam = RootContainer.RC.carContainer.gameObject.transform.parent.gameObject.GetComponent<EnableAd>().AdCamera.GetComponent<Camera>();
		tapIcon = RootContainer.RC.carContainer.gameObject.transform.parent.gameObject.GetComponent<EnableAd>().FingerTapIcon;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 screenPos = arcam.WorldToScreenPoint(transform.position);
        // Only x and y get the offset; the projected depth passes through unchanged.
        tapIcon.transform.position = new Vector3(screenPos.x + -7.36f, screenPos.y + 241.61f, screenPos.z);
	}
}
