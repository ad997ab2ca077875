/*
 * Keeps the list of supported languages, loads their tables, picks the active one at startup and
 * serves lookups for the whole UI. Awake registers the singleton and loads every language, which
 * sets each valid flag. Start then restores the saved choice or maps the system language.
 * ChangeLanguage raises LanguageChanged before making the new language current and saving it to
 * PlayerPrefs, and the static GetString reads the current language, returning the key while none
 * is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class LangEventArgs : EventArgs
{
    public LangInfo ToLang;
}

public class LanguagesManager : MonoBehaviour
{
    protected static LanguagesManager _instance = null;

    /// <summary>
    /// Searches the scene when no instance is cached yet, for example before Awake has run, and
    /// caches what it finds; Awake also assigns it.
    /// </summary>
    public static LanguagesManager Instance
    {
        get
        {
            if (_instance != null)
                return _instance;

            _instance = FindObjectOfType<LanguagesManager>();
            return _instance;
        }

    }

	public LanguagesManager() {
		// The empty handler lets LanguageChanged be raised without a null check even when nobody
		// has subscribed.
		this.LanguageChanged = delegate {};
		// Several system languages can share one entry, as the three Chinese variants all map to
		// CN. French maps to FR, which the list built below has no entry for, so French systems
		// end up with DefaultLanguage.
		var systemMap = new Dictionary<SystemLanguage, Language>();
		systemMap.Add(SystemLanguage.English, Language.EU);
		systemMap.Add(SystemLanguage.Russian, Language.RU);
		systemMap.Add(SystemLanguage.German, Language.DE);
		systemMap.Add(SystemLanguage.Dutch, Language.NL);
		systemMap.Add(SystemLanguage.Italian, Language.IT);
		systemMap.Add(SystemLanguage.Spanish, Language.ES);
		systemMap.Add(SystemLanguage.Arabic, Language.AR);
		systemMap.Add(SystemLanguage.Japanese, Language.JP);
		systemMap.Add(SystemLanguage.Korean, Language.KR);
		systemMap.Add(SystemLanguage.Portuguese, Language.PT);
		systemMap.Add(SystemLanguage.Turkish, Language.TR);
		systemMap.Add(SystemLanguage.Greek, Language.GR);
		systemMap.Add(SystemLanguage.Chinese, Language.CN);
		systemMap.Add(SystemLanguage.ChineseSimplified, Language.CN);
		systemMap.Add(SystemLanguage.ChineseTraditional, Language.CN);
		systemMap.Add(SystemLanguage.French, Language.FR);
		systemMap.Add(SystemLanguage.Indonesian, Language.IN);
		this.SystemToLang = systemMap;
		var languages = new List<LangInfo>();
		languages.Add(new LangInfo { name = "English", shortName = Language.EU });
		languages.Add(new LangInfo { name = "Русский", shortName = Language.RU });
		languages.Add(new LangInfo { name = "Deutsch", shortName = Language.DE });
		languages.Add(new LangInfo { name = "Испанский", shortName = Language.ES });
		languages.Add(new LangInfo { name = "Арабский", shortName = Language.AR });
		languages.Add(new LangInfo { name = "Итальянский", shortName = Language.IT });
		languages.Add(new LangInfo { name = "Японский", shortName = Language.JP });
		languages.Add(new LangInfo { name = "Корейский", shortName = Language.KR });
		languages.Add(new LangInfo { name = "Малазийский", shortName = Language.MY });
		languages.Add(new LangInfo { name = "Голландский", shortName = Language.NL });
		languages.Add(new LangInfo { name = "Португальский", shortName = Language.PT });
		languages.Add(new LangInfo { name = "Турецкий", shortName = Language.TR });
		languages.Add(new LangInfo { name = "Греческий", shortName = Language.GR });
		languages.Add(new LangInfo { name = "Китайский", shortName = Language.CN });
		this.langs = languages;
	}

    public Language DefaultLanguage;
    public Dictionary<SystemLanguage, Language> SystemToLang;
    public List<LangInfo> langs;

    void Awake()
    {
        _instance = this;
        LoadLanguages();
    }

    void Start()
    {
        // If save exists, load language
        try 
        {
            if (PlayerPrefs.HasKey("SavedLanguage"))
            {
                // The stored int is cast back to the enum. If it matches no valid language,
                // ChangeLanguage changes nothing and the system-language path below is not tried.
                Language saved = (Language)PlayerPrefs.GetInt("SavedLanguage");
                ChangeLanguage(saved, false);
                return;
            }
        }
        catch (Exception ex) 
        {
            UnityEngine.Debug.LogError(ex);
        }

        // If there is no save, try to load previous from system language
        SystemLanguage language = Application.systemLanguage;
        Language found = Language.EU;
        // Unmapped system languages, and those with no valid entry in langs, use DefaultLanguage;
        // in both cases the result is saved as the choice.
        if (!SystemToLang.TryGetValue(language, out found) || !langs.Exists(l => l != null && l.shortName == found && l.valid))
        {
            ChangeLanguage(DefaultLanguage, true);
            return;
        }
        ChangeLanguage(found, true);
    }

    LangInfo current;

    /// <summary>
    /// Must run before any ChangeLanguage call, since ChangeLanguage accepts only entries whose
    /// valid flag Load has set.
    /// </summary>
    public void LoadLanguages()
    {
        for (int i = 0; i < langs.Count; i++)
        {
            langs[i].Load();
        }
    }

    public static string GetString(string key)
    {
        if (Instance == null)
            return key;

        if (Instance.current == null)
            return key;

        return Instance.current.GetString(key);
    }

    public void ChangeLanguage(Language to, bool save = true)
    {
        LangInfo next = null;
        // The loop has no break, so when two valid entries share a shortName, the later one is
        // chosen.
        for (int i = 0; i < langs.Count; i++)
        {
            LangInfo lang = langs[i];
            if (lang == null)
                continue;

            if (lang.shortName == to && lang.valid)
            {
                next = lang;
            }
        }

        if (next == null)
            return;

        // Handlers run while current still holds the old language, so they must read e.ToLang; a
        // static GetString call from inside a handler still returns the previous language's text.
        var e = new LangEventArgs() { ToLang = next };
        LanguageChanged(this, e);

        current = next;

        // Save language
        if (save)
        {
            PlayerPrefs.SetInt("SavedLanguage", (int)current.shortName);
        }
    }

    public event EventHandler<LangEventArgs> LanguageChanged;
}
