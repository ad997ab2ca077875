/*
 * Raises or lowers the spoiler by playing "UP" or "DOWN" on the first SpoilerAnimation animator
 * found among CarMod-tagged objects. The flag is true while the spoiler is down, and each write
 * recolors the button: white when down, red when raised. With no spoiler animator, toggling does
 * nothing.
 */
using Assets.Scripts.Pelvavik.Car;
using UnityEngine;
using UnityEngine.UI;

public class SpoilerControl : MonoBehaviour
{

	public RawImage imageButton;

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
			UpdateColor();
		}
	}

	/// <summary>
	///     Вкл/Выкл компонент
	/// </summary>
	public void SetEnabled(bool enable)
	{
		// Hiding resets the flag, so the button is white when shown again, though no animation
		// plays.
		if (!enable) flag = true;
		gameObject.SetActive(enable);
	}

	public void toggleSpoiler()
	{
		if (flag)
		{
			UpSp();

		}
		else
		{
			DownSp();
		}

	}

	Animator GetSpoilerAnimator()
	{
		Animator result = null;
		var carsModsGos = GameObject.FindGameObjectsWithTag("CarMod");
		for (int i = 0; i < carsModsGos.Length && result == null; i++)
		{
			CarModification[] carModifications = carsModsGos[i].GetComponents<CarModification>();

			foreach (var mod in carModifications)
			{
				if (mod.Type == CarObject.ModType.SpoilerAnimation)
				{
					result = mod.Animator;
					break;
				}
				if (result != null) break;
			}

		}
		return result;
	}
	public void UpdateColor()
	{
		imageButton.color = (flag ? new Color(1f,1f,1f,1f) : new Color(1f,0,0,1f));

	}

	public void UpSp()
	{
		var animator = GetSpoilerAnimator();
		if (animator == null) return;
		animator.Play("UP", 0);
		flag = false;
	}

	public void DownSp()
	{
		var animator = GetSpoilerAnimator();
		if (animator == null) return;
		animator.Play("DOWN", 0);
		flag = true;
	}


	public void EnableSecondScene(bool enable)
	{
	}
}
