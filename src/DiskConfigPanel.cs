/*
 * Holds the disk configuration panel's controls. The Open Painter button is shown only when the
 * disk painter switcher reports the painter available and CanPaint is true. Awake subscribes to
 * the switcher's availability event and OnDestroy unsubscribes. SetCanPaint sets the disk half of
 * the condition and checks again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Client;
using Tools;
using static CarsButtonsPanel;

public class DiskConfigPanel : MonoBehaviour
{
    public GameObject PrevButton;
    public GameObject NextButton;
    public GameObject RestoreButton;
    public Button WhereToBuy;

    [NonSerialized]
    public RectTransform MyRect;

    public Text PrevButtonText;
    public Text NextButtonText;
    public ImageCachable Image;

    public Text TitleText;
    public Text BodyText;

    public Button OpenPainter;

    bool CanPaint;

    void Awake()
    {
        RootContainer.RC.diskPainterSwitcher.PainterAvailabilityChanged.AddListener(AvailableChanged);

        MyRect = GetComponent<RectTransform>();
        // These overwrite any Inspector values with the Text found under each button.
        PrevButtonText = PrevButton.GetComponentInChildren<Text>();
        NextButtonText = NextButton.GetComponentInChildren<Text>();

        OpenPainter.onClick.AddListener(() => { RootContainer.RC.diskPainterSwitcher.EnablePainter(true); });

        // CanPaint starts false, so the painter button stays hidden until SetCanPaint reports a
        // paintable disk.
        AvailableChanged();
    }

    private void AvailableChanged()
    {
        OpenPainter.gameObject.SetActive(RootContainer.RC.diskPainterSwitcher.PainterAvailable && CanPaint);
    }

    public void SetupWhereToBuy(int wheelId)
    {
        WhereToBuy.onClick.AddListener(() =>
        {
            // wheelId is captured by the lambda, so each listener opens the map for the id it was
            // set up with.
            Singleton<TransmitterToClient>.Instance.OpenWheelsOnMap(wheelId);
        });
    }

    void OnDestroy()
    {
        RootContainer.RC.diskPainterSwitcher.PainterAvailabilityChanged.RemoveListener(AvailableChanged);
    }

   public void SetCanPaint(bool paintable)
    {
        CanPaint = paintable;
        AvailableChanged();
    }
}
