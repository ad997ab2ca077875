/*
 * Shows or hides its panel instantly through the CanvasGroup, switching visibility, input and
 * raycast blocking together; both methods need the cGroup found in Start.
 */
using UnityEngine;

public class SubscribePanel : MonoBehaviour {

	CanvasGroup cGroup;

	void Start () 
	{
		cGroup = gameObject.GetComponent<CanvasGroup>() as CanvasGroup;
	}
	
	public void Show()
	{
		cGroup.alpha = 1f;
		cGroup.interactable = true;
		cGroup.blocksRaycasts = true;
	}

	public void Hide()
	{
		cGroup.alpha = 0f;
		cGroup.interactable = false;
		cGroup.blocksRaycasts = false;
	}
}
