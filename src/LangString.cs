using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text component whose text can be a "#_" key; it keeps the key and displays the translation,
/// re-translating when the language changes.
/// </summary>
public class LangString : Text
{
    public string nonLocalizedText = string.Empty;

    public override string text
    {
        get
        {
            return base.text;
        }

        set
        {
            string result = string.Empty;

            // Only strings starting with "#_" are treated as keys; anything else is shown verbatim
            // and kept, so a later re-translation does not bring back an older key.
            if (value.StartsWith("#_"))
            {
                nonLocalizedText = value;
                result = LanguagesManager.GetString(nonLocalizedText);
            }
            else
            {
                nonLocalizedText = value;
                result = value;
            }

            UpdateText(result);
        }
    }

    public virtual void SetText(string value)
    {
        this.text = value;
    }

    protected override void Start()
    {
        base.Start();
        this.SetAllDirty();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (LanguagesManager.Instance != null)
        {
            LanguagesManager.Instance.LanguageChanged += Instance_LanguageChanged;
            // Re-translates on enable because the language may have changed while this object was
            // disabled and not subscribed.
            this.UpdateText(LanguagesManager.GetString(nonLocalizedText));
        }
        else 
        {
            // Without a manager the key itself is displayed.
            this.UpdateText(nonLocalizedText);
        }
        this.SetAllDirty();
        this.UpdateGeometry();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (LanguagesManager.Instance != null)
        {
            // Unsubscribe so the manager's event holds no reference to a disabled or destroyed
            // label.
            LanguagesManager.Instance.LanguageChanged -= Instance_LanguageChanged;
        }
    }

    protected override void Awake()
    {
        // Whatever text was set in the editor becomes the key; base.Awake is not called here. The
        // translation bypasses the setter so it does not replace the key.
        nonLocalizedText = this.text;
        if (Application.isPlaying && LanguagesManager.Instance != null)
        {
            this.UpdateText(LanguagesManager.GetString(this.nonLocalizedText));
        }
    }

    void Instance_LanguageChanged(object sender, LangEventArgs e)
    {
        if (e == null || e.ToLang == null)
            return;
        UpdateText(e.ToLang.GetString(nonLocalizedText));
    }

    void UpdateText(string shown)
    {
        // Writes base.text so the translated value does not pass back through the setter and
        // overwrite the key.
        base.text = shown;
        this.UpdateGeometry();
        this.SetAllDirty();
        this.SetLayoutDirty();
    }
}
