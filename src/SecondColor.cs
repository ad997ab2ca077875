/*
 * Keeps two color pickers mutually exclusive: each method flips its own picker and always hides
 * the other, so at most one stays visible.
 */
using UnityEngine;

public class SecondColor : MonoBehaviour {

	public GameObject FirstColorPicker, SecondColorPicker;

	public void FirstColorEnable(){
		if (FirstColorPicker.activeSelf)
		{
			FirstColorPicker.SetActive (false);
		} else {
			FirstColorPicker.SetActive (true);
		}
		SecondColorPicker.SetActive (false);
	}

	public void SecondColorEnable(){
		if (SecondColorPicker.activeSelf)
		{
			SecondColorPicker.SetActive (false);
		} else {
			SecondColorPicker.SetActive (true);
		}
		FirstColorPicker.SetActive (false);
	}
		
}
