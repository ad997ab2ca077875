/*
 * Spins its RectTransform clockwise around Z at speed degrees per second.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour {

	public float speed = 100f;

	void Update () 
	{
		(GetComponent<RectTransform>()).Rotate(-Vector3.forward*speed*Time.deltaTime);
	}
}
