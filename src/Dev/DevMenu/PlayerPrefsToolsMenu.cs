/*
 * On Start, adds one dev button per PlayerPrefs entry, and each button logs the value read through
 * PlayerPrefsTools. DeleteAll does not delete at once; it opens a continue/cancel dialog and
 * clears PlayerPrefs only in the continue callback.
 */
using Dev;
using Tools;
using UI.Dialog;
using UnityEngine;
using UnityEngine.Events;

namespace Dev.DevMenu
{
	public class PlayerPrefsToolsMenu : ButtonsMenu
	{
		private void Start ()
		{
			MakeButtons ();
		}

		private void MakeButtons ()
		{
			// Buttons are instantiated under the same parent in this order, so this list sets the
			// order in which they appear as children.
			MakeButton ("DeleteAll", DeleteAll);
			MakeButton ("SaveDiskJson", SaveDiskJson);
			MakeButton ("IntKeyDisk", IntKeyDisk);
			MakeButton ("SaveCarJson", SaveCarJson);
			MakeButton ("ModelId", ModelId);
			MakeButton ("Brakes", Brakes);
			MakeButton ("BrakesColor", BrakesColor);
            MakeButton("CurrentId", CurrentId);
        }

		private void DeleteAll ()
		{
			// Cancelling the dialog leaves PlayerPrefs untouched, because deletion and its log
			// happen only inside this callback.
			DialogBuilder.Instance.ContinueCancelDialog ("Are you sure want delete PP?", () =>
			{
				PlayerPrefsTools.DeleteAll ();
				Debug.Log ("PP deleted.");
			});
		}

		private void SaveDiskJson ()
		{
			Debug.LogFormat ("GetSaveDiskJson: \n {0}", PlayerPrefsTools.GetSaveDiskJson ());
		}

		private void IntKeyDisk ()
		{
			Debug.LogFormat ("GetIntKeyDisk: \n {0}", PlayerPrefsTools.GetIntKeyDisk ());
		}

		private void SaveCarJson ()
		{
			Debug.LogFormat ("GetSaveCarJson: \n {0}", PlayerPrefsTools.GetSaveCarJson ());
		}

		private void ModelId ()
		{
			Debug.LogFormat ("GetModelId: \n {0}", PlayerPrefsTools.GetModelId ());
		}

		private void Brakes ()
		{
			Debug.LogFormat ("GetBrakes: \n {0}", PlayerPrefsTools.GetBrakes ());
		}

		private void BrakesColor ()
		{
			Debug.LogFormat ("GetBrakesColor: \n {0}", PlayerPrefsTools.GetBrakesColor ());
		}

        private void CurrentId()
        {
            Debug.LogFormat("GetCurrentId: \n {0}", PlayerPrefsTools.GetCurrentId());
        }
    }
}
