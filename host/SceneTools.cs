// The host's code standing in for the engine's scene files: scene 1's tools — languages, music, quality, cache, developer tools.
using System.Collections.Generic;
using Dev.DevMenu;
using UI.Dialog;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    static partial void ToolsJobUi(Transform canvas, RootContainer rc)
    {
        var languages = Add<LanguagesPanel>(Ui("LanguagesPanel", canvas));
        Label("Title", languages.transform, "#_Language");
        languages.ButtonsParent = Add<GridLayoutGroup>(Ui("Buttons", languages.transform));
        var lang = Add<LanguageButton>(Ui("LanguageButton", null, typeof(Image), typeof(Button)));
        lang.btn = lang.GetComponent<Button>();
        lang.img = lang.GetComponent<Image>();
        languages.Btn = Prefab(lang);

        var musicPanel = Ui("MusicPanel", canvas, typeof(AudioSource));
        var music = Add<MusicControlv2UI>(musicPanel);
        Label("Title", musicPanel.transform, "#_Music");
        var toggle = Add<Toggle>(Ui("MusicToggle", musicPanel.transform));
        toggle.isOn = music.EnableByDefault;
        toggle.onValueChanged.AddListener(on => music.Enabled = on);
        Btn("NextButton", musicPanel.transform, ">>", music.NextTrack);
        var tracks = Ui("Tracks", musicPanel.transform).transform;
        music.music = new AudioClip[3];
        music.musicButtons = new StatedButton[3];
        for (var i = 0; i < 3; i++)
        {
            music.music[i] = new AudioClip { name = "Track" + (i + 1), length = 180 };
            music.musicButtons[i] = Lit(Add<StatedButton>(Ui("Track" + (i + 1), tracks)));
        }

        var quality = Add<QualitySettingsPanel>(Ui("QualityPanel", canvas));
        Label("Title", quality.transform, "#_Quality");
        quality.ButtonsRoot = (RectTransform)Ui("Buttons", quality.transform).transform;
        var q = Lit(Add<QualitySettingsButton>(Ui("QualityButton", null, typeof(Image), typeof(Button))));
        q.btn = q.GetComponent<Button>();
        q.text = Label("Text", q.transform, "");
        quality.buttonPrefab = Prefab(q);

        var cachePanel = canvas.Find("CachePanel");
        var cache = Object.FindObjectOfType<CacheManagerUI>();
        Label("Title", cachePanel, "#_Cache");
        Btn("RefreshButton", cachePanel, "Refresh", cache.Recalc);
        var clear = Add<Button>(Ui("ClearButton", cachePanel, typeof(Image)));
        Label("Text", clear.transform, "#_Clear_cache");
        clear.onClick.AddListener(cache.ClearCache);

        DevTools(canvas);
    }

    /// <summary>A StatedButton whose child "On" shows while it is on.</summary>
    static T Lit<T>(T b) where T : StatedButton
    {
        var on = Add<Image>(Hidden(Ui("On", b.transform)));
        b.Items = new List<StatedButtonItem> { new StatedButtonItem { EnableOrDisable = true, ChangeColor = on } };
        return b;
    }

    static void DevTools(Transform canvas)
    {
        var go = Ui("DevPanel", canvas);
        var dev = Add<DevPanel.DevPanel>(go);
        var menu = Add<DevMenu>(go);
        menu.SwitchDevMenuButton = Btn("DevButton", go.transform, "Dev");
        var panel = dev.DevMenu = menu.DevMenuPanel = Hidden(Ui("DevMenu", go.transform));
        Btn("ReleaseButton", panel.transform, "Release", () => dev.SetApiMode(ApiConfig.ApiMode.Release));
        Btn("TestButton", panel.transform, "Test", () => dev.SetApiMode(ApiConfig.ApiMode.Test));
        Btn("CloseButton", panel.transform, "Close", () => dev.MenuVisible = false);
        Add<PlayerPrefsToolsMenu>(Ui("PlayerPrefsTools", panel.transform)).MenuButtonPrefab = Prefab(Btn("MenuButton", null, ""));

        var log = Add<Log>(Ui("LogConsole", canvas));
        var window = Hidden(Ui("LogWindow", log.transform)).transform;
        log.LogText = Txt("LogText", window, "");
        log.scrollbar = Add<Scrollbar>(Ui("Scrollbar", window));
        Btn("ClearButton", window, "Clear", log.ClearLog);
        log.ButtonLog = Btn("LogButton", log.transform, "Log", log.EnableLog);
    }
}
