/*
 * Turns off this object's Animator once 60 seconds of frame time have passed. The timer stops
 * growing after 61 seconds.
 */
using UnityEngine;

public class infoAnimButtonControl : MonoBehaviour {

	private float timer;
	Animator anim;

	void Start () {
		anim = gameObject.GetComponent<Animator> ();
	}
	
	void Update () {
		if (timer <= 61) {
			timer += Time.deltaTime;
		}
		if (timer >= 60) {
			anim.enabled = false;
		}
	
	}
}
