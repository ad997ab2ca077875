using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rim painter's part buttons: a click selects that part in the painter and marks its button;
/// UpdateButtons shows only the buttons of parts the installed rim has.
/// </summary>
public class WheelPainterButtonsContainer : MonoBehaviour
{
    public List<WheelPainterButton> Buttons = new List<WheelPainterButton>();

    void Awake()
    {
        foreach (WheelPainterButton button in Buttons)
            button.Container = this;
    }

    public void SelectPart(DiskPart.DiskPartEnum part)
    {
        RootContainer.RC.painterController.SetCurrentPart(part);
        foreach (WheelPainterButton button in Buttons)
            if (button.gameObject.activeInHierarchy)
                button.SetSelected(button.MyPart == part);
    }

    public void UpdateButtons()
    {
        DiskPainter painter = null;
        foreach (DiskPainter p in RootContainer.RC.painterController.Painters)
            if (p != null)
                painter = p;

        List<DiskPart> parts = null;
        foreach (WheelPainterButton button in Buttons)
            button.gameObject.SetActive(painter != null && painter.MyParts.TryGetValue(button.MyPart, out parts) && parts.Count > 0);
    }
}
