/*
 * Switches among SubPanels so that only the chosen one stays enabled, and keeps a history stack
 * for Back and GoToRoot. EnablePanel pushes each panel it shows unless told not to; Back and
 * GoToRoot pop entries and re-show the new top without pushing it again. The back button is
 * visible only while two or more entries exist, and AssignedButton mirrors this panel's own state.
 */
using System.Collections.Generic;
using UnityEngine;

public class Panel : BasePanel
{
    public Panel[] SubPanels;

    public Panel EnableOnStart;

    public StatedButton AssignedButton;

    public GameObject BackButton;

    public Stack<Panel> BackBuffer = new Stack<Panel>();

    private BasePanel current;

    public void EnablePanel(BasePanel panel)
    {
        EnablePanel(panel, true);
    }

    public void EnablePanel(BasePanel panel, bool push)
    {
        // Re-selecting the current panel does nothing and pushes nothing. A panel that is not in
        // SubPanels disables all of them and leaves current unchanged.
        if (!(panel == current))
        {
            foreach (Panel subPanel in SubPanels)
            {
                if (!(subPanel == null))
                {
                    if (subPanel == panel)
                    {
                        subPanel.Enable(true);
                        if (push)
                        {
                            BackBuffer.Push(subPanel);
                        }

                        current = panel;
                    }
                    else
                    {
                        subPanel.Enable(false);
                    }
                }
            }

            if (BackButton != null)
            {
                BackButton.gameObject.SetActive(BackBuffer.Count >= 2);
            }
        }
    }

    /// <summary>
    /// The back button and AssignedButton are updated even when base.Disable found the panel
    /// already off.
    /// </summary>
    protected override void Disable()
    {
        base.Disable();
        if (BackButton != null)
        {
            BackButton.gameObject.SetActive(false);
        }

        if (AssignedButton != null)
        {
            AssignedButton.SetState(false);
        }
    }

    protected override void Enable()
    {
        base.Enable();
        if (BackButton != null)
        {
            BackButton.gameObject.SetActive(BackBuffer.Count >= 2);
        }

        if (AssignedButton != null)
        {
            AssignedButton.SetState(true);
        }
    }

    public void Back()
    {
        if (BackBuffer.Count <= 1)
        {
            Debug.LogError("BackBuffer.Count <= 1: " + BackBuffer.Count);
        }
        else
        {
            // Drops the shown panel and re-shows the one beneath it without pushing it again.
            BackBuffer.Pop();
            EnablePanel(BackBuffer.Peek(), false);
        }
    }

    public void Clear()
    {
        BackBuffer.Clear();
        current = null;
        if (BackButton != null)
        {
            BackButton.gameObject.SetActive(false);
        }
    }

    public void GoToRoot()
    {
        if (BackBuffer.Count >= 1)
        {
            if (BackBuffer.Count < 2)
            {
                EnablePanel(BackBuffer.Peek(), false);
                return;
            }

            // Trims the stack to its bottom two entries so that Back leaves only the first-pushed
            // panel. Example: A,B,C,D with A pushed first trims to A,B, then Back shows A.
            while (BackBuffer.Count > 2)
            {
                BackBuffer.Pop();
            }

            Back();
        }
    }

    public virtual void Start()
    {
        if (EnableOnStart != null)
        {
            EnablePanel(EnableOnStart);
        }
    }
}
