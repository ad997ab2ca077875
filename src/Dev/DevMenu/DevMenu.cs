/*
 * Each click of the switch button flips DevMenuPanel's active state; the listener is added once in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dev.DevMenu
{
	public class DevMenu : MonoBehaviour
	{
		public Button SwitchDevMenuButton;
		public GameObject DevMenuPanel;

		private void Start()
		{
			SwitchDevMenuButton.onClick.AddListener(() => { DevMenuPanel.SetActive(!DevMenuPanel.activeSelf); });
		}
	}
}
