/*
 * Two-state switch built on a Slider: a pointer press flips State, which tweens the slider to
 * maxValue or 0 over switchTime and raises ValueChanged with the new mode.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class BoolEvent : EventArgs
{
    public bool Mode;
}

[RequireComponent(typeof (Slider))]
public class SlideToggle : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    protected Button handler;

    public float maxValue =  0.803f;
    public float switchTime =  0.35f;
    public Ease easing = Ease.InOutCubic;
    protected bool state;
    public bool State
    {
        get { return state;}
        set
        {
            // Assigning the value it already holds neither tweens nor raises the event.
            if(state == value)
                return;
            mSlider.DOValue(value ? maxValue : 0, switchTime).SetEase(easing);
            // The event fires before state is stored, so a handler that reads State still sees the
            // old value.
            if (ValueChanged != null)
                ValueChanged(this, new BoolEvent(){Mode = value});

            state = value;
        }
    }

    protected Slider mSlider;


    public void OnPointerDown(PointerEventData eventData)
    {
        State = !state;
        Debug.Log("Pointer down");
    }

    public void Toggle()
    {
    }


    public event EventHandler<BoolEvent> ValueChanged;

    protected void Awake()
    {
        mSlider =  GetComponent<Slider>();

        // Clicks on the handler button go to Toggle, not to the State setter.
        handler.onClick.AddListener(() => Toggle());
    }

    protected void OnDestroy()
    {
        handler.onClick.RemoveAllListeners();
    }

}
