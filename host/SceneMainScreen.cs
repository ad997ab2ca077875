// The host's code standing in for the engine's scene files: the main screen's feedback form, banner, share and video mode, ads and
// no-ads; the camera rig's settings, touch input, the AR view and the interface helpers.
using Client;
using UI.Dialog;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.iOS;
using UnityStandardAssets.ImageEffects;

public static partial class GameScenes
{
    /// <summary>
    /// Builds the main screen onto the existing canvas and RootContainer.
    /// </summary>
    static partial void MainScreenJobUi(Transform canvas, RootContainer rc)
    {
        // The whole main UI is one group: video mode, the screenshot and AR fade it; the overlay canvas stays.
        var mainUi = Add<CanvasGroup>(canvas.gameObject);
        var overlay = Ui("OverlayCanvas", null, typeof(Canvas)).transform;
        var buttons = Ui("Buttons", canvas).transform;
        // The order matters: Feedback makes FeedBackPanel and FeedbackButton, which Helpers finds.
        // OrbitRig comes before Share and CameraRig, and Share comes before Ar, which uses its AR
        // and UI-off buttons.
        Feedback(canvas, buttons);
        var scene = Obj("Scene", null).transform;
        Banner(scene);
        var orbit = OrbitRig();
        var share = Share(canvas, buttons, overlay, mainUi, orbit);
        Ads(canvas, buttons);
        var rotation = CameraRig(canvas, orbit);
        Ar(rc, canvas, overlay, buttons, scene, share, rotation);
        Helpers(canvas, rc, buttons, scene, orbit, rotation);
    }

    static void Feedback(Transform canvas, Transform buttons)
    {
        // The panel starts hidden and non-interactive, and the Feedback button calls its Show.
        var go = Ui("FeedBackPanel", canvas, typeof(CanvasGroup));
        Fade(go, false);
        var t = go.transform;
        var f = Add<FeedBackPanel>(go);
        f.SenderTypeLabel = Label("SenderTypeLabel", t, "Sender");
        f.SenderType = Add<Dropdown>(Ui("SenderType", t));
        // Dropdown index 0 is "User" and index 1 is "Dealer".
        f.SenderType.options.Add(new Dropdown.OptionData("User"));
        f.SenderType.options.Add(new Dropdown.OptionData("Dealer"));
        f.EmailLabel = Label("EmailLabel", t, "E-mail");
        // Email and Text keep the fields, and the matching image members get each field's Image
        // component.
        f.EmailFieldImage = (f.Email = Field("Email", t)).GetComponent<Image>();
        f.Topic = Field("Topic", t);
        f.TextLabel = Label("TextLabel", t, "Message");
        f.TextFieldImage = (f.Text = Field("Text", t)).GetComponent<Image>();
        f.SendButton = Btn("SendButton", t, "Send");
        f.CancelButton = Btn("CancelButton", t, "Cancel");
        Add<GoToLinkByButtonClick>(Btn("SiteButton", t, "Our site").gameObject).Link = "https://carviewer.example/";
        // The Feedback button also carries an Animator and infoAnimButtonControl.
        var info = Btn("FeedbackButton", buttons, "Feedback", f.Show).gameObject;
        Add<Animator>(info);
        Add<infoAnimButtonControl>(info);
    }

    static void Banner(Transform scene)
    {
        // The banner is a mesh placed 2 up and 6 forward under the Scene root, and carries banner
        // id 1.
        var go = Obj("Banner", scene, typeof(MeshRenderer));
        go.transform.localPosition = new Vector3(0, 2, 6);
        go.GetComponent<MeshRenderer>().sharedMaterial = Mat("Banner", Color.white);
        Add<MaterialInstance>(go);
        var banner = Add<BanerImage>(go);
        banner.Id = 1;
        // Set assigns BanersManager a one-item list holding this banner, by the member name
        // "Baners".
        Set(Add<BanersManager>(Obj("BanersManager", null)), "Baners", new System.Collections.Generic.List<BanerImage> { banner });
    }

    /// <summary>The orbit camera rig that the share and main-panel scripts hold; its camera is not the main one.</summary>
    static OrbitCamera OrbitRig()
    {
        // The hierarchy is HorizontalPivot > VerticalPivot > OrbitCam, and the target is a
        // separate root object.
        var h = Obj("HorizontalPivot", null);
        var o = Add<OrbitCamera>(h);
        o.HorizontalPivot = h.transform;
        o.VerticalPivot = Obj("VerticalPivot", h.transform).transform;
        o.cam = Obj("OrbitCam", o.VerticalPivot, typeof(Camera)).GetComponent<Camera>();
        o.Camera = o.cam.transform;
        o.Target = Obj("OrbitTarget", null).transform;
        return o;
    }

    static NativeShare Share(Transform canvas, Transform buttons, Transform overlay, CanvasGroup mainUi, OrbitCamera orbit)
    {
        var s = Add<NativeShare>(Obj("NativeShare", null));
        s.mainPanel = mainUi;
        s.orbCamera = orbit;
        s.ScreenShotLogo = Hidden(Ui("ScreenShotLogo", overlay, typeof(Image)));
        // canvas.Find needs the Garage and OptionPanel objects made by AccountJobUi; without them
        // GetComponent is called on null.
        s.Garage = canvas.Find("Garage").GetComponent<CanvasGroup>();
        s.OptionsPanel = canvas.Find("OptionPanel").GetComponent<CanvasGroup>();
        Btn("ShareButton", buttons, "Share", s.Share);
        Btn("ShareLinkButton", buttons, "Share link", () => TransmitterToClient.Instance.shareIt("https://carviewer.example/"));
        s.ArBtn = Add<CanvasGroup>(Btn("ArButton", buttons, "AR").gameObject).gameObject;
        // The Hide UI button is on the main canvas and the Show UI button on the overlay canvas,
        // and both call VideoModeOn.
        s.UiOff = Add<CanvasGroup>(Btn("UiOffButton", canvas, "Hide UI", s.VideoModeOn).gameObject).gameObject;
        s.UiOn = Hidden(Btn("UiOnButton", overlay, "Show UI", s.VideoModeOn).gameObject);
        return s;
    }

    static void Ads(Transform canvas, Transform buttons)
    {
        // The Purchaser comes from AccountJobUi, which runs earlier in JobsUi.
        var purchaser = Object.FindObjectOfType<Purchaser>();
        var sub = Ui("SubscribePanel", canvas, typeof(CanvasGroup));
        var panel = Add<SubscribePanel>(sub);
        Fade(sub, false);
        Btn("BuyButton", sub.transform, "No ads", purchaser.BuySkipAds);
        Btn("CloseButton", sub.transform, "Close", panel.Hide);
        Add<DisableButtons>(Btn("RestoreButton", sub.transform, "Restore", purchaser.RestorePurchasesButton).gameObject);
        var b = Btn("NoAdsButton", buttons, "No ads", panel.Show);
        // The no-ads button gets a blank sprite named NoAdsBought as its disableNoAdsSprite.
        Add<ButtonNoAdsTurnOff>(b.gameObject).disableNoAdsSprite = Blank("NoAdsBought");
    }

    /// <summary>
    /// With shown false, the group has alpha 0, takes no input and blocks no raycasts; with shown
    /// true all three are on.
    /// </summary>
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
        // The field's text component is a child Text that starts empty.
        f.textComponent = Txt("Text", f.transform, "");
        return f;
    }

    /// <summary>Settings of the rig in SceneMain (the fly-to-wheel curves, the zoom preferences), the wheel close-up switch and touch input.</summary>
    static Rotation CameraRig(Transform canvas, OrbitCamera orbit)
    {
        // The Rotation created in SceneMain gets one ease-in-out curve from 0 to 1 for all four of
        // its fly-to-wheel curves.
        var rot = Object.FindObjectOfType<Rotation>();
        rot.MovingCurve = rot.RotatingCurve = rot.MovingExitCurve = rot.RotatingExitCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        var prefs = Add<PlatformAdditionPreferences>(Obj("PlatformPreferences", null));
        prefs.FirstSceneCamRotation = rot;
        // Each scene's camera gets its own Antialiasing component, which the preferences hold.
        prefs.FirstSceneCamAntialiasing = Add<Antialiasing>(rot.Camera.gameObject);
        prefs.SecondSceneCamOrbitCamera = orbit;
        prefs.SecondSceneCamAntialiasing = Add<Antialiasing>(orbit.cam.gameObject);
        Add<Toggle>(Ui("CloseUpToggle", canvas)).onValueChanged.AddListener(rot.SetDiskObserve);
        return rot;
    }

    /// <summary>The AR view: EnableAd and the placement script on the car's root, the AR camera with the plane generator, the AR overlay.</summary>
    static void Ar(RootContainer rc, Transform canvas, Transform overlay, Transform buttons, Transform scene, NativeShare share, Rotation rotation)
    {
        // The car root is the car container's parent, so EnableAd and the placement script move
        // the car together with its wheels.
        var carRoot = rc.carContainer.transform.parent.gameObject;
        var ad = Add<EnableAd>(carRoot);
        var hit = Add<UnityARHitTestExample>(carRoot);
        // The placement script starts disabled.
        hit.enabled = false;
        hit.m_HitTransform = carRoot.transform;
        ad.arScriptOnObject = hit;
        rotation.enableArScript = ad;
        ad.carContainer = rc.carContainer;
        ad.rotCamera = rotation;
        ad.mainCamera = rotation.Camera.gameObject;
        ad.scene = scene.gameObject;
        ad.CarParent = rc.carContainer.gameObject;
        ad.Disks = rc.instalDisks.gameObject;
        ad.Interior = rc.carContainer.Wall_fer; // the anchor of the car's own interior parts (CarContainer.Reinit), not the salon view
        ad.TouchInput = Object.FindObjectOfType<Pelvavik.TouchInput.TouchInput>().gameObject;
        ad.MainUI = canvas.gameObject;
        ad.AllButtonsLayer = buttons.gameObject;
        ad.UiOffBtn = share.UiOff;
        ad.ArButton = share.ArBtn;
        // Both the AR button and the BackAr button call TurnOnAD.
        share.ArBtn.GetComponent<Button>().onClick.AddListener(ad.TurnOnAD);
        ad.SecondSceneBtn = Ui("SecondSceneBtn", canvas);
        ad.SecondSceneBtn2 = Hidden(Ui("SecondSceneBtn2", canvas));

        // The AR camera starts hidden and is also tagged MainCamera.
        var cam = Hidden(Obj("ArCamera", null, typeof(Camera)));
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0, 1.5f, -4);
        cam.transform.localEulerAngles = new Vector3(20, 0, 0);
        ad.AdCamera = cam;
        // The plane template has a 20 × 0.01 × 20 collider on the ArPlane layer, tagged "plane",
        // and becomes the generator's prefab.
        var plane = Obj("ArPlane", null, typeof(MeshRenderer), typeof(BoxCollider));
        plane.tag = "plane";
        plane.layer = LayerMask.NameToLayer("ArPlane");
        plane.GetComponent<MeshRenderer>().sharedMaterial = Mat("ArPlane", new Color(1, 1, 1, 0.3f));
        plane.GetComponent<BoxCollider>().size = new Vector3(20, 0.01f, 20);
        ad.GeneratePlane = Obj("GeneratePlane", cam.transform);
        Add<UnityARGeneratePlane>(ad.GeneratePlane).planePrefab = Prefab(plane);
        // The crosshair has its own collider and LookAtCam and becomes the placement cursor
        // prefab.
        var cross = Obj("Crosshair", null, typeof(BoxCollider), typeof(MeshRenderer), typeof(LookAtCam));
        cross.GetComponent<BoxCollider>().size = new Vector3(1, 0.1f, 1);
        cross.GetComponent<MeshRenderer>().sharedMaterial = Mat("Crosshair", Color.white);
        hit.setUpCursorPrefab = Prefab(cross);

        ad.BackArImage = Hidden(Btn("BackAr", overlay, "<", ad.TurnOnAD).gameObject);
        ad.BackArImage.transform.localPosition = new Vector3(-440, 860);
        var size = Hidden(Ui("ArSizePanel", overlay));
        size.transform.localPosition = new Vector3(0, -800);
        // The size slider runs from 0.05 to 1, and its last argument is 1. Each change calls
        // ChangeCarSize, and SliderArValue shows the size of the car root.
        ad.SliderArSize = Sld("SliderArSize", size.transform, 0.05f, 1, 1);
        ad.SliderArSize.onValueChanged.AddListener(v => hit.ChangeCarSize());
        var label = Add<SliderArValue>(size);
        label.TextSizeTarget = Txt("SizeText", size.transform, "");
        label.SizeObject = carRoot;
        ad.SetupPlaneImage = Hidden(Ui("SetupPlaneImage", overlay, typeof(Image)));
        ad.SetupPlaneImage.transform.localPosition = new Vector3(0, 600);
        Add<RotateAround>(Ui("Spinner", ad.SetupPlaneImage.transform, typeof(Image)));
        ad.FingerTapIcon = Hidden(Ui("FingerTapIcon", overlay, typeof(Image)));
        var cfg = ad.ConfigurateButton = Hidden(Btn("ConfigurateButton", overlay, "Configure", ad.TurnOnCgf).gameObject);
        cfg.transform.localPosition = new Vector3(440, 860);
        var hint = Add<CfgButtonAnimCtrl>(cfg);
        Add<Animator>(cfg);
        hint.circle = Ui("Circle", cfg.transform, typeof(Image));
        hint.enableAdScript = ad;
        // The two-finger rotate hint is a prefab built outside the canvas.
        ad.TwoFingersRotate = Prefab(Ui("TwoFingersRotate", null, typeof(Image), typeof(TwoFingersButton)));
    }

    /// <summary>The interface helpers, each on the screen it serves.</summary>
    static void Helpers(Transform canvas, RootContainer rc, Transform buttons, Transform scene, OrbitCamera orbit, Rotation rotation)
    {
        // SwipePanel opens at the height it starts at and closes at -124 (at once on a release at 40 or lower); its handle is the 30
        // under that height and a finger counts within 80 of the centre line: a 160-wide strip whose top edge is the open height,
        // 150, clear of the default rectangle at the centre and of the size list's next button.
        var settings = (RectTransform)Add<SwipePanel>(Add<Image>(canvas.Find("Settings").gameObject).gameObject).transform;
        settings.pivot = new Vector2(0.5f, 0);
        settings.sizeDelta = new Vector2(160, 150);
        settings.anchoredPosition = new Vector2(0, 150);
        // One Animator panel is shared by swipeModMainPanel and MainPanelControl.
        var panel = Ui("MainPanel", canvas, typeof(Animator));
        var swipe = Add<swipeModMainPanel>(panel);
        var control = Add<MainPanelControl>(panel);
        control.MainPanel = swipe.mainPanel = panel;
        control.OrbitCameraPanel = orbit;
        control.ButtonOff = Btn("PanelOffButton", canvas, "v", () => control.SetEnabled(false)).gameObject;
        control.ButtonOn = swipe.buttonOn = Hidden(Btn("PanelOnButton", canvas, "^", () => control.SetEnabled(true)).gameObject);
        // A swipe must cover at least 200 in y.
        swipe.minSwipeDistY = 200;
        var row = Add<PositionSetter>(buttons.gameObject);
        // Turning the panel off moves the button row to y −800, and turning it on moves it back to
        // 0.
        control.ButtonOff.GetComponent<Button>().onClick.AddListener(() => row.SetPositionY(-800));
        control.ButtonOn.GetComponent<Button>().onClick.AddListener(() => row.SetPositionY(0));
        // A slider-based switch. SlideToggle gets a Handle button through Set under "handler", and
        // BoolSlider gets the SlideToggle under "Toggle". Its OnEnable and OnDisable events turn
        // the main panel on and off.
        var toggle = Add<Slider>(Ui("PanelSwitch", panel.transform));
        var slide = Add<SlideToggle>(toggle.gameObject);
        Set(slide, "handler", Btn("Handle", toggle.transform, ""));
        var switcher = Add<BoolSlider>(toggle.gameObject);
        Set(switcher, "Toggle", slide);
        switcher.OnEnable.AddListener(() => control.SetEnabled(true));
        switcher.OnDisable.AddListener(() => control.SetEnabled(false));

        // KepkaFixer receives the button row, the feedback button and the panel's on and off
        // buttons.
        var kepka = Add<KepkaFixer>(canvas.gameObject);
        kepka.ButtonsPanel = buttons.gameObject;
        kepka.BtnIcon = buttons.Find("FeedbackButton").gameObject;
        kepka.BtnOn = control.ButtonOn;
        kepka.BtnOff = control.ButtonOff;

        var tabs = Ui("Tabs", canvas).transform;
        Button wheels = Btn("WheelsTab", tabs, "Wheels"), cars = Btn("CarsTab", tabs, "Cars");
        var icon = Add<ActPasIconWheelsControl>(wheels.gameObject);
        icon.actImage = Hidden(Ui("ActImage", wheels.transform, typeof(Image)));
        icon.pasImage = Ui("PasImage", wheels.transform, typeof(Image));
        // Each tab's first child gets a ButtonColor. A tab click makes its own colour active and
        // the other tab's passive, and the wheels icon swaps along with it.
        ButtonColor w = Add<ButtonColor>(wheels.transform.GetChild(0).gameObject), c = Add<ButtonColor>(cars.transform.GetChild(0).gameObject);
        wheels.onClick.AddListener(icon.ACTimage); wheels.onClick.AddListener(w.ActButtonColor); wheels.onClick.AddListener(c.PasButtonColor);
        cars.onClick.AddListener(icon.PASimage); cars.onClick.AddListener(c.ActButtonColor); cars.onClick.AddListener(w.PasButtonColor);

        var paint = canvas.Find("CarPaintPanel");
        var second = Add<SecondColor>(paint.gameObject);
        // Hidden pickers are created only when the car painter has none of its own.
        second.FirstColorPicker = rc.carPainter.FirstColorPicker ?? Hidden(Ui("FirstColorPicker", paint));
        second.SecondColorPicker = rc.carPainter.SecondColorPicker ?? Hidden(Ui("SecondColorPicker", paint));
        Btn("FirstColorButton", paint, "Colour 1", second.FirstColorEnable);
        Btn("SecondColorButton2", paint, "Colour 2", second.SecondColorEnable);

        var bar = Ui("DownloadProgress", canvas, typeof(CanvasGroup));
        bar.transform.localPosition = new Vector3(0, 700);
        var progress = Add<ProgressBar>(bar);
        progress.FullLine = (RectTransform)Ui("FullLine", bar.transform, typeof(Image)).transform;
        // The full line is 400 × 10. ProgressBar sizes ProgLine and the percentage text, and the
        // downloader's progress drives them.
        progress.FullLine.sizeDelta = new Vector2(400, 10);
        progress.ProgLine = (RectTransform)Ui("ProgLine", bar.transform, typeof(Image)).transform;
        progress.ProcText = Txt("Percent", bar.transform, "");
        var download = Add<BundleDownloadProgressBar>(bar);
        download.Downloader = Object.FindObjectOfType<BundleDownloader>();
        download.Progressbar = progress;
        // The search panel is taken from the Cars panel held by the RootContainer.
        download.SearchPanel = (RectTransform)rc.Cars.FindPanel.transform;

        Add<PanelCenterer>(rc.DiskApi.DisksLayout.gameObject);
        Add<BackButton>(rc.DiskApi.BackButton.gameObject).Groups = new[] { rc.DiskApi.DisksLayout };
        // The scroll buttons are added only when a size scroll exists.
        if (rc.SizeScroll != null)
        {
            var top = Add<ScrollButton>(Btn("ScrollTopButton", rc.SizeScroll.transform, "Top").gameObject);
            // ButtonN is set to 1, and the Top button's click calls SetPosition.
            top.ButtonN = 1;
            top.GetComponent<Button>().onClick.AddListener(top.SetPosition);
            Btn("ScrollDownButton", rc.SizeScroll.transform, "Down", rc.SizeScroll.MoveDown);
        }
        var fit = Add<MaxSize>(canvas.Find("FeedBackPanel").gameObject);
        // The feedback panel's size is held to the canvas rectangle in both width and height.
        fit.sizeFit = (RectTransform)canvas;
        fit.lockWidth = fit.lockHeight = true;

        // The banner's interactive point uses the main camera's object.
        Add<InteractivePoint>(scene.Find("Banner").gameObject).Obj = rotation.Camera.gameObject;
        // The rain origin sits 5 above the Scene root, with a drop prefab, a drop lifetime of 2, a
        // range of 3 and a drop size from 0.02 to 0.05.
        var rain = Add<RainGen>(Obj("Rain", scene));
        rain.transform.localPosition = new Vector3(0, 5, 0);
        rain.dropObject = Prefab(Obj("Drop", null, typeof(MeshRenderer)));
        rain.drop_lifetime = 2;
        rain.rain_range = 3;
        rain.drop_size = new Vector2(0.02f, 0.05f);

        // Exit asks TransmitterToClient to leave the game.
        Btn("ExitButton", buttons, "Exit", () => TransmitterToClient.Instance.ExitUnity());
        Obj("iOSApi", null, typeof(iOSApi));
    }
}
