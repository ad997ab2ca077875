/*
 * Builds one button per valid language under a grid and routes each click to
 * LanguagesManager.ChangeLanguage, which also saves the choice. It also shows the active
 * language's image when the manager reports a change.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguagesPanel : MonoBehaviour
{
    public GridLayoutGroup ButtonsParent;

    public LanguageButton Btn;
    public Text CurrentLang;
    public Image CurrentLangImage;

    void Awake()
    {
        var manager = LanguagesManager.Instance;
        manager.LanguageChanged += LanguageChanged;
        for (int i = 0; i < manager.langs.Count; i++)
        {
            LangInfo info = manager.langs[i];
            // valid is set only by LanguagesManager.LoadLanguages, so this relies on the manager's
            // Awake having run first.
            if (!info.valid)
                continue;

            var btn = Object.Instantiate(Btn);
            btn.Init(info);
            btn.ChangeLanguage = ChangeLanguage;
            btn.transform.SetParent(ButtonsParent.transform);
            btn.transform.localScale = Vector3.one;
        }
    }

    void LanguageChanged(object sender, LangEventArgs e)
    {
        if (CurrentLangImage != null)
            CurrentLangImage.sprite = e.ToLang.image;
    }

    public void ChangeLanguage(LangInfo to)
    {
        LanguagesManager.Instance.ChangeLanguage(to.shortName);
    }
}
