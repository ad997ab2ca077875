/*
 * Button tied to one quality level index. SetMode stores the index and name and passes the name to
 * the label, and SetEnabled forwards to SetState.
 */
using UnityEngine;
using UnityEngine.UI;

public class QualitySettingsButton : StatedButton
{
    public int qualityMode;

    public Button btn;

    public LangString text;

    private string qualityName = string.Empty;

    public void SetMode(int id, string name)
    {
        qualityMode = id;
        qualityName = name;
        text.SetText(name);
    }

    public void SetEnabled(bool v)
    {
        SetState(v);
    }
}
