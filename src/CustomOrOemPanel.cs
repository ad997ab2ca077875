/*
 * Raises EnableCustom with OEM once at Start, then with Custom each time the slide toggle turns
 * on; turning it off raises nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class COEMEvent : UnityEngine.Events.UnityEvent<COEM>
{

}

public class CustomOrOemPanel : MonoBehaviour {
    [SerializeField]
    protected SlideToggle Toggle;

    public COEMEvent EnableCustom;

    void Start()
    {
        EnableCustom.Invoke(COEM.OEM);
        Toggle.ValueChanged += (s, x) =>
        {
            if (x.Mode && EnableCustom != null)
            {
                EnableCustom.Invoke(COEM.Custom);
            }
        };
    }
}
