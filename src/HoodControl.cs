/*
 * Opens or closes the hood and any cover together by playing "UP" or "DOWN" on every HoodAnimation
 * and CoverAnimation animator found on CarMod-tagged objects. The flag is true while the next
 * toggle opens, and each write refreshes the button texture. DoorsControl also calls OpenHood and
 * CloseHood.
 */
using System.Collections.Generic;
using Assets.Scripts.Pelvavik.Car;
using UnityEngine;
using UnityEngine.UI;

public class HoodControl : MonoBehaviour
{

	public RawImage imageButton;
	public Texture2D HoodOpened;
	public Texture2D HoodClosed;

	bool _flag = true;
	public bool flag
	{
		get
		{
			return _flag;
		}
		set
		{
			_flag = value;
			UpdateImage();
		}
	}

	/// <summary>
	///     Вкл/Выкл компонент
	/// </summary>
	public void SetEnabled(bool enable)
	{
		// Shows or hides the control as asked, and leaves the flag as it is.
		gameObject.SetActive(enable);
	}

	public void ToggleHood()
	{
		if (flag)
		{
			OpenHood();

		}
		else
		{
			CloseHood();
		}

	}

	Animator[] GetHoodAnimators()
	{
		List<Animator> result = new List<Animator>();
		var carsModsGos = GameObject.FindGameObjectsWithTag("CarMod");
		// This scans every CarMod object and keeps all matches instead of stopping at the first,
		// so it can return an empty array.
		for (int i = 0; i < carsModsGos.Length; i++)
		{
			CarModification[] carModifications = carsModsGos[i].GetComponents<CarModification>();

			foreach (var mod in carModifications)
			{
				if (mod.Type == CarObject.ModType.HoodAnimation)
				{
					result.Add(mod.Animator);
				}
				else if (mod.Type == CarObject.ModType.CoverAnimation)
				{
					result.Add(mod.Animator);
				}
			}

		}
		return result.ToArray();
	}
	public void UpdateImage()
	{
		imageButton.texture = (flag ? HoodOpened : HoodClosed);

	}

	public void OpenHood()
	{
		var animators = GetHoodAnimators();
		for (int i = 0; i < animators.Length; i++)
		{
			// A null animator ends the method early, leaving later animators unplayed and the flag
			// unchanged; with no animators at all the flag still flips.
			if (animators[i] == null) return;
			animators[i].Play("UP", 0);
		}
		flag = false;
	}

	public void CloseHood()
	{
		var animators = GetHoodAnimators();
		for (int i = 0; i < animators.Length; i++)
		{
			if (animators[i] == null) return;
			animators[i].Play("DOWN", 0);
		}
		flag = true;
	}


	public void EnableSecondScene(bool enable)
	{
	}
}
