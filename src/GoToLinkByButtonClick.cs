/*
 * Opens the URL held in Link whenever the Button on the same GameObject is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class GoToLinkByButtonClick : MonoBehaviour {

    public string Link = string.Empty;

	// Use this for initialization
	void Start ()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            Application.OpenURL(Link);
        });
	}
}
