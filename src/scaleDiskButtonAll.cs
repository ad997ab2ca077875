/*
 * Steps a radius filter between MinR 15 and MaxR 24 and shows MinR as "∞" instead of a number.
 * ChangeRadius reads the current radius back from the label text, moves it one step in the
 * button's direction, rewrites the prev, current and next labels and their visibility, and passes
 * the result to the disk API's UpdateBrands and RadiusFilter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class scaleDiskButtonAll : MonoBehaviour
{
    public apiDisk diskApi;
    public Button buttonNext;
    public Button buttonPrev;
    public Text currentScaleText;
    public apiDisk.CarDisk[] data;
    public Direction direction;

    private int MaxR = 24, MinR = 15;

    // Use this for initialization
    private void Start()
    {
        // Only the Up instance sets the starting labels: next "16", current "∞", prev hidden.
        if (direction == Direction.Up)
        {
            buttonNext.GetComponentInChildren<Text>().text = (MinR + 1).ToString();
            currentScaleText.GetComponentInChildren<Text>().text = "∞";
            buttonPrev.gameObject.SetActive(false);
        }
    }

    public void ChangeRadius()
    {
        int currentRadius = MinR;
        // "∞" cannot be parsed, so the exception is swallowed and the radius stays at MinR. For
        // example, pressing Up from "∞" gives 16.
        try
        {
            currentRadius = Convert.ToInt32(currentScaleText.GetComponentInChildren<Text>().text);
        }
        catch { }

        if (direction == Direction.Up)
        {
            currentRadius = currentRadius + 1;
        }
        else if (direction == Direction.Down)
        {
            currentRadius = currentRadius - 1;
        }

        // From 16 the labels read prev "15", current "16", next "17"; the check below then changes
        // prev to "∞".
        if (currentRadius < MaxR)
        {
            buttonNext.GetComponentInChildren<Text>(true).text = (currentRadius + 1).ToString();
            currentScaleText.GetComponentInChildren<Text>().text = currentRadius.ToString();
            buttonPrev.GetComponentInChildren<Text>(true).text = (currentRadius - 1).ToString();
            buttonNext.gameObject.SetActive(true);

            if (currentRadius > MinR)
            {
                buttonPrev.GetComponentInChildren<Text>(true).text = (currentRadius - 1).ToString();
                buttonPrev.gameObject.SetActive(true);
            }
            else if (currentRadius == MinR)
            {
                buttonPrev.gameObject.SetActive(false);
            }
        }
        else if (currentRadius == MaxR)
        {
            currentScaleText.GetComponentInChildren<Text>().text = currentRadius.ToString();
            buttonPrev.GetComponentInChildren<Text>().text = (currentRadius - 1).ToString();
            buttonNext.gameObject.SetActive(false);
        }

        // Reaching MinR, for example Down from 16, shows "∞" as the current value; prev was hidden
        // above.
        if (currentRadius == MinR)
        {
            currentScaleText.GetComponentInChildren<Text>().text = "∞";
        }

        if (currentRadius - 1 == MinR)
        {
            buttonPrev.GetComponentInChildren<Text>().text = "∞";
        }
        // A Center button leaves the radius unchanged and only refreshes the labels and the
        // filter.
        RootContainer.RC.DiskApi.UpdateBrands(currentRadius);
        RootContainer.RC.DiskApi.RadiusFilter = currentRadius;
    }


    public enum Direction
    {
        Up,
        Down,
        Center
    }
}
