/*
 * Drives one arrow button of the disk size picker for the saved disk. It reads minD and maxD from
 * the disk JSON in PlayerPrefs ("saveDiskJson"). When they are equal it shows that one size and
 * hides both arrows. Otherwise it labels the current size and its neighbours and adds a click
 * handler that steps scaleDiskAction.toyN; each assignment to toyN rebuilds the tires through
 * SetToy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class scaleDiskButton : MonoBehaviour
{
    public Button buttonNext;
    public Button buttonPrev;
    public Text currentScaleText;
    public bool NewPanel;
    public Direction direction;

    // Use this for initialization
    private void Start()
    {
        var data = JsonUtility.FromJson<apiDisk.CarDisk>(PlayerPrefs.GetString("saveDiskJson"));
        if (data == null)
        {
            Debug.Log("No disk");
            return;
        }
        var minD = Convert.ToInt32(data.minD);
        var maxD = Convert.ToInt32(data.maxD);

        if (NewPanel)
        {
            if (minD == maxD)
                SetupOneSize(minD);
            else
            {
                SetupTextForCurrent(scaleDiskAction.toyN);
                AddListener();
            }
        }
        else
        {
            if (minD == maxD)
                SetupOneSize(minD);
            else if (RootContainer.RC.SizeScroll.currentButton == 15)
            {
                SetupTextForCurrent(scaleDiskAction.toyN);
                AddListener();
            }
            else
            {
                scaleDiskAction.toyN = RootContainer.RC.SizeScroll.currentButton - scaleDiskAction.minDiskDiameter;
                SetupTextForCurrent(scaleDiskAction.toyN);
                AddListener();
            }
        }
    }

    /// <summary>
    /// Steps one index and ignores steps past the DiskScales range; the minD/maxD limits only hide buttons
    /// through SetupTextForCurrent.
    /// </summary>
    public void AddListener()
    {
        // The listener goes on this object's own Button, not on buttonNext or buttonPrev.
        GetComponent<Button>().onClick.AddListener(() =>
        {
            var step = direction == Direction.Up ? 1 : -1;
            var newToy = scaleDiskAction.toyN + step;
            if (newToy < 0 || newToy >= scaleDiskAction.DiskScales.Length)
            {
                return;
            }

            scaleDiskAction.toyN = newToy;
            PlayerPrefs.SetInt("intKeyDisk", scaleDiskAction.toyN);
            SetupTextForCurrent(scaleDiskAction.toyN);
        });
    }

    /// <summary>
    /// Example: toyN 2 with minD 17 and maxD 18 shows prev "17", current "18", next "19"; prev
    /// stays visible because 17 &gt;= 17, and next is hidden because 19 &gt; 18.
    /// </summary>
    public void SetupTextForCurrent(int toyN)
    {
        var minDiskDiameter = scaleDiskAction.minDiskDiameter;


        var prevText = buttonPrev.GetComponentInChildren<Text>(true);
        var nextText = buttonNext.GetComponentInChildren<Text>(true);

        var data = JsonUtility.FromJson<apiDisk.CarDisk>(PlayerPrefs.GetString("saveDiskJson"));
        if (data == null)
        {
            Debug.Log("No disk");
            return;
        }
        var minD = Convert.ToInt32(data.minD);
        var maxD = Convert.ToInt32(data.maxD);

        prevText.text = (minDiskDiameter + toyN - 1).ToString();
        nextText.text = (minDiskDiameter + toyN + 1).ToString();
        currentScaleText.text = (minDiskDiameter + toyN).ToString();

        buttonPrev.gameObject.SetActive(minDiskDiameter + toyN - 1 >= minD);
        buttonNext.gameObject.SetActive(minDiskDiameter + toyN + 1 <= maxD);
    }

    /// <summary>
    /// Arrow labels are cleared and both arrows hidden, so only the fixed diameter shows.
    /// </summary>
    public void SetupOneSize(int diameter)
    {
        var prevText = buttonPrev.GetComponentInChildren<Text>(true);
        var nextText = buttonNext.GetComponentInChildren<Text>(true);

        nextText.text = string.Empty;
        prevText.text = string.Empty;

        buttonPrev.gameObject.SetActive(false);
        buttonNext.gameObject.SetActive(false);
        currentScaleText.text = diameter.ToString();
    }

    public enum Direction
    {
        Up,
        Down
    }
}
