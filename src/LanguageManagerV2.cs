/*
 * Holds per-language data with its translation table, and a button that reports its language when
 * clicked. LangInfo.Load builds a Translations and records in valid whether the table loaded.
 * Lookups run from LangInfo.GetString into Translations.GetForName, and fall back to the key
 * itself when there is no table or no entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Diagnostics;

public class LanguageButton : MonoBehaviour
{
    public Action<LangInfo> ChangeLanguage;
    public Button btn;
    public Image img;
    LangInfo myLang;
    /// <summary>
    /// Each call adds another listener, so a second Init on the same button makes one click fire
    /// the callback twice.
    /// </summary>
    public void Init(LangInfo lang)
    {
        myLang = lang;
        img.sprite = myLang.image;
        gameObject.name = string.Format("{0} ({1})", myLang.name, myLang.shortName);
        btn.onClick.AddListener(Clicked);
    }

    void Clicked()
    {
        if (ChangeLanguage != null)
            ChangeLanguage(myLang);
    }
}

[Serializable]
public class LangInfo
{
    public Sprite image;
    public string name;
    public Language shortName;
    public Translations translations;
    public bool valid;

    /// <summary>
    /// valid stays false when the resource is missing or can't be read as text; the table then
    /// stays empty, so lookups return keys unchanged.
    /// </summary>
    public void Load()
    {
        translations = new Translations(this);
        valid = translations.Load();
    }

    public string GetString(string key)
    {
        if (translations == null)
            return key;

        return translations.GetForName(key);
    }
}

public class Translations
{
    public LangInfo info;
    Dictionary<string, string> values;

    public Translations(LangInfo myInfo)
    {
        this.info = myInfo;
        this.values = new Dictionary<string, string>();
    }

    public string GetForName(string key)
    {
        if (values == null)
            return key;

        if (!values.ContainsKey(key))
            return key;

        return values[key];
    }

    public bool Load()
    {
        // The enum name forms the Resources path, so Language.RU looks for RU.LANG.
        string filename = info.shortName + ".LANG";
        UnityEngine.Object asset = Resources.Load(filename);
        if (asset == null)
        {
            UnityEngine.Debug.LogErrorFormat("Unable to find asset {0}", filename);
            return false;
        }

        TextAsset textAsset = asset as TextAsset;
        if (textAsset == null)
        {
            UnityEngine.Debug.LogErrorFormat("Unable to cast TextAsset {0}", filename);
            return false;
        }

        Stopwatch w = new Stopwatch();
        w.Start();
        string txt = textAsset.text;
        if (txt == null)
        {
            UnityEngine.Debug.LogErrorFormat("Unable to get text {0}", filename);
            return false;
        }
        
        string[] separator = new string[] { "=" };
        // Entries end with ';' and read key=value, so _play = "Play"; is stored as "#_play"
        // mapping to Play, the form LangString treats as a key. Values can't hold ';' and lose
        // every double quote.
        string[] entries = txt.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string entry in entries)
        {
            if (entry == null)
                continue;
            // Splitting at the first '=' only, so a value containing '=' is kept whole.
            string[] keyValue = entry.Split(separator, 2, StringSplitOptions.RemoveEmptyEntries);
            // An entry with no '=', or with an empty side, yields one part and is skipped; a
            // repeated key keeps its last value.
            if (keyValue == null || keyValue.Length < 2)
                continue;

            string key = keyValue[0].Trim();
            if (!key.StartsWith("_"))
                continue;

            key = "#" + key;
            string value = keyValue[1].Trim().Replace("\"", string.Empty);

            values[key] = value;
        }

        long elapsedMs = w.ElapsedMilliseconds;
        return true;
    }
}
