/*
 * Turns a painter mode on or off by hiding and later restoring one set of objects, switching
 * another set to match, and raising Enabled or Disabled. Calls that arrive within Cooldown seconds
 * of the last accepted one are dropped, and Toggle relies on nowEnabled, which changes only when a
 * call is accepted.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class SwitcherDiskPainter : MonoBehaviour {

    public float Cooldown = 1.6f;

    public UnityEvent Enabled;
    public UnityEvent Disabled;

    public GameObject[] disableObj;
    public GameObject[] activateObj;
    public GameObject[] disableAfterActivate;
    public GameObject CarObject;

    /// <summary>
    /// Only objects that this component turned off while they were active are recorded here, so
    /// disabling restores exactly those and leaves already-hidden ones hidden.
    /// </summary>
    public List<GameObject> WasDisabled = new List<GameObject>();

    public UnityEvent PainterAvailabilityChanged;

    private bool _PainterAvailable = true;

	public bool PainterAvailable
	{
		get{return _PainterAvailable;}
		set{
				// PainterAvailabilityChanged is raised only when the value actually changes.
				if (value != _PainterAvailable)
				{
					_PainterAvailable = value;
					PainterAvailabilityChanged.Invoke();
				}
				_PainterAvailable = value;
			}
	}

	private float CooldownEndTime = 0;


	private bool nowEnabled = false;
	public void EnablePainter(bool enable)
	{
		if (Time.timeSinceLevelLoad < CooldownEndTime)
		{
			return;
		}
		// With the default of 1.6, a call accepted at 10 s blocks further calls until 11.6 s.
		CooldownEndTime = Time.timeSinceLevelLoad + Cooldown;


		if (enable)
		{
			foreach (var obj in disableObj)
			{
				if (obj == null)
				{
					continue;
				}
				if (!obj.activeSelf)
				{
					continue;
				}
				if (!WasDisabled.Contains(obj))
				{
					WasDisabled.Add(obj);
				}
				obj.SetActive(false);
			}
		}
		else
		{
			foreach (var obj in disableObj)
			{
				if (obj == null)
				{
					continue;
				}
				if (!WasDisabled.Contains(obj))
				{
					continue;
				}
				WasDisabled.Remove(obj);
				obj.SetActive(true);
			}
		}

		foreach (var obj in activateObj)
		{
			if (obj == null)
			{
				continue;
			}
			obj.SetActive(enable);
		}

		if (!enable)
		{
			// These are hidden only when the painter is turned off; turning it on leaves them as
			// they are.
			foreach (var obj in disableAfterActivate)
			{
				if (obj == null)
				{
					continue;
				}
				obj.SetActive(false);
			}
		}

		if (enable)
		{
			Enabled.Invoke();
		}
		else
		{
			Disabled.Invoke();
		}
		nowEnabled = enable;
	}

	public void Toggle()
	{
		EnablePainter(!nowEnabled);
	}


}
