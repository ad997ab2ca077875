/*
 * Base for dev menus: MakeButton clones the prefab under this transform, names the clone and its
 * first child's Text after the label, attaches the click action and keeps the button in a list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dev.DevMenu
{
	public class ButtonsMenu : MonoBehaviour
	{
		public Button MenuButtonPrefab;
		private List<Button> buttons = new List<Button>();

		protected Button MakeButton (string buttonName, UnityEngine.Events.UnityAction action)
		{
			Button button = Instantiate (MenuButtonPrefab, transform);
			button.gameObject.name = buttonName;
			button.transform.GetChild (0).gameObject.GetComponent<Text> ().text = buttonName;
			button.onClick.AddListener (action);
			buttons.Add (button);
			return button;
		}

	}
}
