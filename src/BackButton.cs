/*
 * While enabled, adds 100 units to the left padding of every listed horizontal layout group;
 * disabling restores the values recorded once in Awake.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BackButton : MonoBehaviour {

    public HorizontalLayoutGroup[] Groups;
    private int[] leftPaddings;

    public BackButton()
    {

    }

    private void Awake()
    {
        // Awake runs before the first OnEnable, so these are the unshifted paddings.
        leftPaddings = new int[Groups.Length];
        for (int i = 0; i < Groups.Length; i++)
        {
            leftPaddings[i] = Groups[i].padding.left;
        }
    }

    private void OnEnable()
    {
        for (int i = 0; i < Groups.Length; i++)
        {
            Groups[i].padding.left = leftPaddings[i] + 100;
        }
    }

    private void OnDisable()
    {
        for(int i = 0; i < Groups.Length; i++)
        {
            Groups[i].padding.left = leftPaddings[i];
        }
    }
}
