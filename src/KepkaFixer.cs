/*
 * Moves configured UI elements between two recorded positions depending on device orientation, but
 * only on devices whose model string matches HaveKepka. Start caches the device model and records
 * each element's current anchored position as oldPos, then picks an initial layout. Update picks a
 * layout again every frame. Every layout change goes through the kepka setter: 1 (landscape left)
 * moves the kepkaVlevo elements to newPos, 0 (landscape right) moves the kepkaVpravo elements to
 * newPos, and 2 puts everything back at oldPos. oldPos must be recorded before the first setter
 * call, because restoring reads it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One movable element: newPos is set in the Inspector, and oldPos is filled in by
/// KepkaFixer.Start.
/// </summary>
[System.Serializable]
public class PosObjectFix
{
    public GameObject obj;
    public Vector2 newPos;
    /// <summary>
    /// Hidden because Start overwrites it with the element's anchoredPosition at startup.
    /// </summary>
    [HideInInspector]
    public Vector2 oldPos;
}
public class KepkaFixer : MonoBehaviour
{
    /// <summary>
    /// Last value written through kepka; values other than 0, 1 and 2 are stored here but move
    /// nothing.
    /// </summary>
    public int _kepka;
    public PosObjectFix[] kepkaVlevo;
    public PosObjectFix[] kepkaVpravo;
    public GameObject ButtonsPanel;
    public GameObject BtnIcon;
    public GameObject BtnOn;
    public GameObject BtnOff;

    /// <summary>
    /// Filled once in Start, so HaveKepka returns false until Start has run.
    /// </summary>
    private string DeviceModel = string.Empty;

    // Use this for initialization
    void Start()
    {
        DeviceModel = SystemInfo.deviceModel;

        // This must run before any kepka assignment, since value 2 and the opposite-side restore
        // write oldPos back.
        foreach (PosObjectFix obj in kepkaVlevo)
        {
            obj.oldPos = obj.obj.GetComponent<RectTransform>().anchoredPosition;
        }
        foreach (PosObjectFix obj in kepkaVpravo)
        {
            obj.oldPos = obj.obj.GetComponent<RectTransform>().anchoredPosition;
        }
        if (!HaveKepka())
        {
            kepka = 2;
        }
        else 
        {
            // These fixed button positions are applied once, only on matching models, and no later
            // layout change restores them.
            BtnIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(343, 276.6f);
            BtnOn.GetComponent<RectTransform>().anchoredPosition = new Vector2(338, 0);
            BtnOff.GetComponent<RectTransform>().anchoredPosition = new Vector2(337, 295);
        }


        // Same choice as in Update, except that FaceUp here falls through to 2 rather than keeping
        // the current layout.
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && HaveKepka())
        {
            kepka = 1;
        }
        else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && HaveKepka())
        {
            kepka = 0;
        }
        else
        {
            kepka = 2;
        }


    }

    /// <summary>
    /// Write-only property; each assignment rewrites element positions immediately rather than only
    /// storing the value.
    /// </summary>
    public int kepka
    {
        set
        {
            _kepka = value;
            if (value == 1)
            {
                foreach (PosObjectFix obj in kepkaVlevo)
                {
                    obj.obj.GetComponent<RectTransform>().anchoredPosition = obj.newPos;
                }
                foreach (PosObjectFix obj in kepkaVpravo)
                {
                    obj.obj.GetComponent<RectTransform>().anchoredPosition = obj.oldPos;
                }
                // ButtonsPanel is shifted to x = 70 for value 1 and back to 0 for value 0; value 2
                // leaves it where it is.
                ButtonsPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(70, 0);
            }
            else if (value == 0)
            {
                foreach (PosObjectFix obj in kepkaVpravo)
                {
                    obj.obj.GetComponent<RectTransform>().anchoredPosition = obj.newPos;
                }
                foreach (PosObjectFix obj in kepkaVlevo)
                {
                    obj.obj.GetComponent<RectTransform>().anchoredPosition = obj.oldPos;
                }
                ButtonsPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }
            else if (value == 2)
            {
                SetDefaultPositions();
            }
        }
    }

    /// <summary>
    /// Restores both lists to their recorded start positions; ButtonsPanel is not touched.
    /// </summary>
    public void SetDefaultPositions()
    {
        foreach (PosObjectFix obj in kepkaVlevo)
        {
            obj.obj.GetComponent<RectTransform>().anchoredPosition = obj.oldPos;
        }
        foreach (PosObjectFix obj in kepkaVpravo)
        {
            obj.obj.GetComponent<RectTransform>().anchoredPosition = obj.oldPos;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The layout is reassigned every frame even when the orientation has not changed, so
        // positions are rewritten each frame.
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && HaveKepka())
        {
            kepka = 1;
        }
        else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && HaveKepka())
        {
            kepka = 0;
        }
        else if (Input.deviceOrientation == DeviceOrientation.FaceUp && HaveKepka())
        {
            return;
        }
        else
        {
            kepka = 2;
        }
    }

    /// <summary>
    /// True only for an exact match with one of the two model identifiers below.
    /// </summary>
    public bool HaveKepka()
    {
        bool haveKepka = false;

        if (DeviceModel == "iPhone10,3" || DeviceModel == "iPhone10,6") //если модель новая айфон икс
        {
            haveKepka = true;
        }

        return haveKepka;
    }

}
