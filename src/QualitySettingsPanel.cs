/*
 * Builds one button per quality level whose name has a "user " prefix, and marks as enabled the
 * button whose level is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class QualitySettingsPanel : Panel
{
    public int CurrentMode;

    public List<QualitySettingsButton> QualityButtons;

    public QualitySettingsButton buttonPrefab;

    public RectTransform ButtonsRoot;

    public override void Start()
    {
        base.Start();
        CurrentMode = QualitySettings.GetQualityLevel();
        string[] names = QualitySettings.names;
        for (int i = 0; i < names.Length; i++)
        {
            string lowerName = names[i].ToLower();
            // The prefix test is case-insensitive; other levels get no button. Example: "User
            // High" gets the label "#_Quality_high".
            if (!lowerName.StartsWith("user "))
            {
                continue;
            }

            QualitySettingsButton btn = Instantiate(buttonPrefab);
            btn.transform.localScale = Vector3.one;
            btn.transform.localPosition = Vector3.zero;
            btn.transform.SetParent(ButtonsRoot.transform);
            // Scale is reset again because SetParent keeps world scale, which can change the local
            // scale.
            btn.transform.localScale = Vector3.one;
            string name = "#_Quality_" + lowerName.Remove(0, 5);
            btn.SetMode(i, name);
            btn.SetEnabled(CurrentMode == i);
            // btn is declared inside the loop, so each listener captures its own button.
            btn.btn.onClick.AddListener(delegate { SetQualityMode(btn.qualityMode); });
            QualityButtons.Add(btn);
        }
    }

    public void SetQualityMode(int mode)
    {
        // The index taken from QualitySettings.names is the level index SetQualityLevel expects;
        // true also applies expensive changes.
        QualitySettings.SetQualityLevel(mode, true);
        CurrentMode = mode;

        foreach (QualitySettingsButton qualityButton in QualityButtons)
        {
            qualityButton.SetEnabled(CurrentMode == qualityButton.qualityMode);
        }
    }
}
