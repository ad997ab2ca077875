/*
 * Toggles the car doors by playing "UP" or "DOWN" on the first DoorsAnimation animator found among
 * CarMod-tagged objects, and opens or closes the hood through the shared HoodControl at the same
 * time. The flag is true while the next toggle opens, and writing it refreshes the button texture.
 * With no doors animator nothing changes, the hood included.
 */
using Assets.Scripts.Pelvavik.Car;
using UnityEngine;
using UnityEngine.UI;

public class DoorsControl : MonoBehaviour
{

	public RawImage imageButton;
	public Texture2D DoorsOpened;
	public Texture2D DoorsClosed;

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
		// Hiding resets the flag and texture to the closed state without playing any animation.
		if (!enable) flag = true;
		gameObject.SetActive(enable);
	}

	public void ToggleDoors()
	{
		if (flag)
		{
			OpenDoors();

		}
		else
		{
			CloseDoors();
		}

	}

	Animator GetDoorsAnimator()
	{
		Animator result = null;
		var carsModsGos = GameObject.FindGameObjectsWithTag("CarMod");
		for (int i = 0; i < carsModsGos.Length && result == null; i++)
		{
			CarModification[] carModifications = carsModsGos[i].GetComponents<CarModification>();

			foreach (var mod in carModifications)
			{
				if (mod.Type == CarObject.ModType.DoorsAnimation)
				{
					result = mod.Animator;
					break;
				}
				if (result != null) break;
			}

		}
		return result;
	}
	public void UpdateImage()
	{
		imageButton.texture = (flag ? DoorsOpened : DoorsClosed);

	}

	public void OpenDoors()
	{
		var animator = GetDoorsAnimator();
		if (animator == null) return;
		animator.Play("UP", 0);
		flag = false;
		RootContainer.RC.hoodControl.OpenHood();
	}

	public void CloseDoors()
	{
		var animator = GetDoorsAnimator();
		if (animator == null) return;
		animator.Play("DOWN", 0);
        flag = true;
        RootContainer.RC.hoodControl.CloseHood();
    }


    public void EnableSecondScene(bool enable)
	{
	}
}
