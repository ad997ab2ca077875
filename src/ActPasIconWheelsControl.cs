/*
 * Toggles two image objects so that after either call only one of them is visible.
 */
using UnityEngine;

public class ActPasIconWheelsControl : MonoBehaviour {
	public GameObject pasImage;
	public GameObject actImage;

	public void ACTimage (){
		pasImage.SetActive (false);
		actImage.SetActive (true);
	}

	public void PASimage (){
		pasImage.SetActive (true);
		actImage.SetActive (false);
	}
}
