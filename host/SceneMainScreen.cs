// The host's code standing in for the engine's scene files: the main screen's feedback form, banner, share and video mode, ads and no-ads.
using Tools;
using UI.Dialog;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    static partial void MainScreenJobUi(Transform canvas, RootContainer rc)
    {
        // The whole main UI is one group: video mode, the screenshot and AR fade it; the overlay canvas stays.
        var mainUi = Add<CanvasGroup>(canvas.gameObject);
        var overlay = Ui("OverlayCanvas", null, typeof(Canvas)).transform;
        Dialogs(canvas);
        Feedback(canvas);
        var scene = Obj("Scene", null).transform;
        Banner(scene);
        var orbit = OrbitRig();
        Share(canvas, overlay, mainUi, orbit);
        Ads(canvas);
    }

    /// <summary>The dialog builder and its window prefab, unless another panel's scene part made them.</summary>
    static void Dialogs(Transform canvas)
    {
        if (Object.FindObjectOfType<DialogBuilder>() != null) return;
        var w = Add<DialogWindow>(Ui("DialogWindow", null, typeof(CanvasGroup), typeof(CanvasFader)));
        w.Message = Txt("Message", w.transform, "");
        w.ButtonsPanel = (RectTransform)Ui("Buttons", w.transform).transform;
        w.ButtonPrefab = Prefab(Btn("Button", null, ""));
        Add<DialogBuilder>(Ui("DialogBuilder", canvas)).DialogWindowPrefab = Prefab(w);
    }

    static void Feedback(Transform canvas)
    {
        var go = Ui("FeedBackPanel", canvas, typeof(CanvasGroup));
        Fade(go, false);
        var t = go.transform;
        var f = Add<FeedBackPanel>(go);
        f.SenderTypeLabel = Label("SenderTypeLabel", t, "Sender");
        f.SenderType = Add<Dropdown>(Ui("SenderType", t));
        f.SenderType.options.Add(new Dropdown.OptionData("User"));
        f.SenderType.options.Add(new Dropdown.OptionData("Dealer"));
        f.EmailLabel = Label("EmailLabel", t, "E-mail");
        f.EmailFieldImage = (f.Email = Field("Email", t)).GetComponent<Image>();
        f.Topic = Field("Topic", t);
        f.TextLabel = Label("TextLabel", t, "Message");
        f.TextFieldImage = (f.Text = Field("Text", t)).GetComponent<Image>();
        f.SendButton = Btn("SendButton", t, "Send");
        f.CancelButton = Btn("CancelButton", t, "Cancel");
        Btn("FeedbackButton", canvas, "Feedback", f.Show);
    }

    static void Banner(Transform scene)
    {
        var go = Obj("Banner", scene, typeof(MeshRenderer));
        go.transform.localPosition = new Vector3(0, 2, 6);
        go.GetComponent<MeshRenderer>().sharedMaterial = Mat("Banner", Color.white);
        Add<MaterialInstance>(go);
        var banner = Add<BanerImage>(go);
        banner.Id = 1;
        Set(Add<BanersManager>(Obj("BanersManager", null)), "Baners", new System.Collections.Generic.List<BanerImage> { banner });
    }

    /// <summary>The orbit camera rig that the share and main-panel scripts hold; its camera is not the main one.</summary>
    static OrbitCamera OrbitRig()
    {
        var h = Obj("HorizontalPivot", null);
        var o = Add<OrbitCamera>(h);
        o.HorizontalPivot = h.transform;
        o.VerticalPivot = Obj("VerticalPivot", h.transform).transform;
        o.cam = Obj("OrbitCam", o.VerticalPivot, typeof(Camera)).GetComponent<Camera>();
        o.Camera = o.cam.transform;
        o.Target = Obj("OrbitTarget", null).transform;
        return o;
    }

    static void Share(Transform canvas, Transform overlay, CanvasGroup mainUi, OrbitCamera orbit)
    {
        var s = Add<NativeShare>(Obj("NativeShare", null));
        s.mainPanel = mainUi;
        s.orbCamera = orbit;
        s.ScreenShotLogo = Hidden(Ui("ScreenShotLogo", overlay, typeof(Image)));
        var garage = Object.FindObjectOfType<UI.Garage.Garage>();
        s.Garage = garage != null ? garage.GetComponent<CanvasGroup>() : Fade(Ui("Garage", canvas, typeof(CanvasGroup)), false);
        s.OptionsPanel = garage != null && garage.OptionPanel != null ? garage.OptionPanel.GetComponent<CanvasGroup>() : Fade(Ui("OptionPanel", canvas, typeof(CanvasGroup)), false);
        Btn("ShareButton", canvas, "Share", s.Share);
        s.ArBtn = Ui("ArButton", canvas, typeof(CanvasGroup), typeof(Image), typeof(Button));
        s.UiOff = Btn("UiOffButton", canvas, "Hide UI", s.VideoModeOn).gameObject;
        Add<CanvasGroup>(s.UiOff);
        s.UiOn = Hidden(Btn("UiOnButton", overlay, "Show UI", s.VideoModeOn).gameObject);
    }

    static void Ads(Transform canvas)
    {
        var purchaser = Object.FindObjectOfType<Purchaser>() ?? Add<Purchaser>(Obj("Purchaser", null));
        var sub = Ui("SubscribePanel", canvas, typeof(CanvasGroup));
        var panel = Add<SubscribePanel>(sub);
        Fade(sub, false);
        Btn("BuyButton", sub.transform, "No ads", purchaser.BuySkipAds);
        Btn("CloseButton", sub.transform, "Close", panel.Hide);
        var b = Btn("NoAdsButton", canvas, "No ads", panel.Show);
        Add<ButtonNoAdsTurnOff>(b.gameObject).disableNoAdsSprite = Sprite.Create(Tex("NoAdsBought"), new Rect(0, 0, 4, 4), Vector2.zero);
    }

    static CanvasGroup Fade(GameObject go, bool shown)
    {
        var g = Add<CanvasGroup>(go);
        g.alpha = shown ? 1 : 0;
        g.interactable = g.blocksRaycasts = shown;
        return g;
    }
    static LangString Label(string name, Transform parent, string text)
    {
        var l = Add<LangString>(Ui(name, parent));
        l.text = text;
        return l;
    }
    static InputField Field(string name, Transform parent)
    {
        var f = Add<InputField>(Ui(name, parent, typeof(Image)));
        f.textComponent = Txt("Text", f.transform, "");
        return f;
    }
}
