/*
 * Relays a slide toggle's value changes to two inspector events, invoking one when the new mode is
 * on and the other when it is off.
 */
using UnityEngine;
using UnityEngine.Events;


public class BoolSlider : MonoBehaviour
{
	[SerializeField] protected SlideToggle Toggle = null;

	public UnityEvent OnEnable;
	public UnityEvent OnDisable;

	// Use this for initialization
	void Start ()
	{
		Toggle.ValueChanged += (s, x) =>
		{
			if (x.Mode)
			{
				OnEnable.Invoke();
			}
			else
			{
				OnDisable.Invoke();
			}
		};
	}
}
