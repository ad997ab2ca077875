/*
 * Sets the Text on this object to white for the active state or to a muted grey-blue for the
 * passive state.
 */
using UnityEngine.UI;
using UnityEngine;

public class ButtonColor : MonoBehaviour
{
	public void ActButtonColor ()
	{
		Text buttonText = this.gameObject.GetComponent<Text>();
		buttonText.color = new Color(1f, 1f, 1f);
	}

	public void PasButtonColor ()
	{
		Text buttonText = this.gameObject.GetComponent<Text>();
		buttonText.color = new Color(0.4f, 0.4352941f, 0.4666667f);
	}
}
