/*
 * Shows and hides its GameObject through Enable and Disable, which subclasses may override.
 * Enable(bool) picks one of the two.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class BasePanel : MonoBehaviour
{
    public UnityEvent OnActivated;

    public UnityEvent OnDeactivated;

    public bool Enabled;

    protected virtual void Enable()
    {
        // The Enabled guard makes a repeated call do nothing, so each event fires once per real
        // change. If Enabled is already true while the object is inactive, Enable will not
        // reactivate it.
        if (!Enabled)
        {
            Enabled = true;
            OnActivated.Invoke();
            base.gameObject.SetActive(true);
        }
    }

    protected virtual void Disable()
    {
        if (Enabled)
        {
            Enabled = false;
            OnDeactivated.Invoke();
            base.gameObject.SetActive(false);
        }
    }

    protected virtual void Enable(bool willEnabled)
    {
        if (willEnabled)
        {
            Enable();
        }
        else
        {
            Disable();
        }
    }
}
