/*
 * Lets callers show or hide the dev menu object and read or change the mode on the ApiConfig
 * singleton.
 */
using Tools;
using UnityEngine;

namespace DevPanel
{
	public class DevPanel : MonoBehaviour
	{
		public GameObject DevMenu;

		public bool MenuVisible
		{
			// With no DevMenu assigned, the menu reads as hidden and setting visibility does
			// nothing.
			get { return DevMenu != null ? DevMenu.activeSelf : false; }
			set
			{
				if (DevMenu != null)
				{
					DevMenu.SetActive(value);
				}
			}
		}

		public ApiConfig.ApiMode GetCurrentApiMode()
		{
			return Singleton<ApiConfig>.Instance.CurrentApiMode;
		}

		public void SetApiMode(ApiConfig.ApiMode mode)
		{
			Singleton<ApiConfig>.Instance.CurrentApiMode = mode;
		}

	}
}
