/*
 * Turns its own button off by swapping in disableNoAdsSprite and removing runtime click listeners;
 * listeners set in the Inspector stay attached.
 */
using Tools;
using UnityEngine;
using UnityEngine.UI;

public class ButtonNoAdsTurnOff : Singleton<ButtonNoAdsTurnOff>
{
    public Sprite disableNoAdsSprite;

    public void TurnOffButton()
    {
        GetComponent<Image>().sprite = disableNoAdsSprite;
        GetComponent<Button>().onClick.RemoveAllListeners();
    }
}
