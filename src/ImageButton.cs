/*
 * An ImageCachable whose Button sends clicks through one replaceable UnityAction.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

public class ImageButton : ImageCachable
{
    public RectTransform MyRect;

    public Button MyButton;

    protected UnityAction Action;

    protected virtual void Clicked()
    {
        if (Action != null)
            Action();
    }

    public virtual void SetClickHandler(UnityAction action)
    {
        Action = action;
        // Passing null clears every listener on the button, including any that were added
        // elsewhere.
        if (action == null)
            MyButton.onClick.RemoveAllListeners();
        else
        {
            // Removing before adding keeps Clicked registered only once, however often this is
            // called.
            MyButton.onClick.RemoveListener(Clicked);
            MyButton.onClick.AddListener(Clicked);
        }
    }
}
