/*
 * Plays "UP" or "DOWN" on the first animator whose CarModification type is AllAnims, searching
 * CarMod-tagged objects. The flag property holds the shared state: true means the next toggle
 * opens, and each write refreshes the button texture. Open and close change the flag only after an
 * animator is found, so with no matching mod the button keeps its look.
 */
using Assets.Scripts.Pelvavik.Car;
using UnityEngine;
using UnityEngine.UI;

public class AllAnimControl : MonoBehaviour
{

	public RawImage imageButton;
	public Texture2D AllOpened;
	public Texture2D AllClosed;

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
		// Hiding resets the flag, so the control reappears in its closed state, though no
		// animation plays.
		if (!enable) flag = true;
		gameObject.SetActive(enable);
	}

	public void ToggleAll()
	{
		if (flag)
		{
			OpenAll();

		}
		else
		{
			CloseAll();
		}

	}

	Animator GetAllAnimator()
	{
		Animator result = null;
		var carsModsGos = GameObject.FindGameObjectsWithTag("CarMod");
		// The scan stops at the first object that yields an AllAnims animator, in the order
		// FindGameObjectsWithTag returns.
		for (int i = 0; i < carsModsGos.Length && result == null; i++)
		{
			CarModification[] carModifications = carsModsGos[i].GetComponents<CarModification>();

			foreach (var mod in carModifications)
			{
				if (mod.Type == CarObject.ModType.AllAnims)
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

		imageButton.texture = (flag ? AllOpened : AllClosed);

	}

	public void OpenAll()
	{
		var animator = GetAllAnimator();
		if (animator == null) return;
		animator.Play("UP", 0);
		flag = false;
	}

	public void CloseAll()
	{
		var animator = GetAllAnimator();
		if (animator == null) return;
		animator.Play("DOWN", 0);
		flag = true;
	}


	public void EnableSecondScene(bool enable)
	{
	}
}
