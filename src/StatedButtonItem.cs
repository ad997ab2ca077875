/*
 * Applies an on/off state to one optional Graphic and one optional Image, either by showing or
 * hiding their GameObjects or by switching between active and default colors and sprites.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class StatedButtonItem
{
    [SerializeField]
    public Graphic ChangeColor;
    public Color ActiveColor;
    public Color DefaultColor;

    public Image ChangeImage;
    public Sprite ActiveImage;
    public Sprite DefaultImage;

    public bool EnableOrDisable;

    /// <summary>
    /// Установить состояние.
    /// </summary>
    /// <param name="state">Состояние, в которое нужно перейти.</param>
    public void SetState(bool state)
    {
        // In show/hide mode the colors and sprites are never touched, because of the early return.
        if (EnableOrDisable)
        {
            if (ChangeColor)
            {
                ChangeColor.gameObject.SetActive(state);
            }

            if (ChangeImage)
            {
                ChangeImage.gameObject.SetActive(state);
            }

            return;
        }

        // For example, state true picks ActiveColor and ActiveImage, and each is applied only if
        // its target is assigned.
        var color = state ? ActiveColor : DefaultColor;
        var image = state ? ActiveImage : DefaultImage;

        if (ChangeColor != null)
        {
            ChangeColor.color = color;
        }

        if (ChangeImage)
        {
            ChangeImage.sprite = image;
        }
    }
}
