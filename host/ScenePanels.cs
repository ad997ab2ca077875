// The host's code standing in for the engine's scene files: the UI of scene 1 (car settings, controls and the catalogue panels).
using System;
using Assets.Scripts.Pelvavik.UI;
using Assets.Scripts.Pelvavik.UI.Buttons.Cars;
using UI.Garage;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class GameScenes
{
    /// <summary>
    /// Builds scene 1's UI on a new canvas. One loader and one disk config prefab are made here and
    /// shared by the panels that take them. Then come settings, controls, empty paint placeholders,
    /// cache texts and the catalogue panels. The message boxes come last because they bind to
    /// methods of the panels that CarsUi and TuningUi return.
    /// </summary>
    static void MainUi(RootContainer rc, CacheManagerUI cache, CarBuilder builder, DisksObject disksObject)
    {
        var canvas = Canvas();
        var loader = LoaderPrefab();
        var diskConfig = DiskConfigPrefab();
        // The mode switches start before the panels, so their start-up OEM report reaches no listener
        // and the panels keep the custom catalogue that their own Start selects and highlights.
        var modes = Ui("ModeSwitches", canvas).transform;
        var disksMode = ModeSwitch("Disks", modes);
        var tuningMode = ModeSwitch("Tuning", modes);

        Settings(canvas, rc);
        Controls(canvas, rc);
        // These three are only created here; PaintJobUi finds them by name under the canvas and
        // fills them, and gets the container from WheelPainterButtons with GetComponent.
        Hidden(Ui("CarPaintPanel", canvas));
        Hidden(Ui("DiskPaintPanel", canvas));
        Ui("WheelPainterButtons", canvas, typeof(WheelPainterButtonsContainer));
        var cachePanel = Ui("CachePanel", canvas).transform;
        cache.CacheSizeText = Txt("CacheSize", cachePanel, "");
        cache.CacheNoteText = Txt("CacheNote", cachePanel, "");
        rc.interiorMenu = Add<InteriorMenu>(Ui("InteriorMenu", canvas));
        // The Interior button is created on the canvas, not inside the menu, and is handed to the
        // menu.
        rc.interiorMenu.InteriorButton = Hidden(Btn("InteriorButton", canvas, "Interior").gameObject);
        builder.GarageLoader = Hidden(Ui("GarageLoader", canvas, typeof(Image)));

        var cars = CarsUi(canvas, rc, builder, loader);
        // The disks panel is reached through rc.DiskApi, which DisksUi sets.
        DisksUi(canvas, rc, builder, loader, diskConfig, disksMode, disksObject);
        var tuning = TuningUi(canvas, rc, builder, loader, diskConfig, tuningMode);
        BrakesUi(canvas, rc);
        // The car box passes no No action, so its No button only hides the box.
        cars.messageBox = MessageBox("CarsMessageBox", canvas, "Install this car?", cars.OnPositiveMBClick, null);
        tuning.messageBox = MessageBox("TuningMessageBox", canvas, "Install this body kit?", tuning.OnPositiveMBClick, tuning.OnNegativeMBClick);
        JobsUi(canvas, rc);
    }

    static void Settings(Transform canvas, RootContainer rc)
    {
        var s = Ui("Settings", canvas).transform;
        // Sld gets two numbers after the parent: the front, back and all sliders share -0.02 and
        // 0.08, and the tint slider gets 0 and 1.
        rc.carContainer.posadkaSlider = Sld("SliderPosadka", s, -0.1f, 0.05f);
        rc.carContainer.sliderTonirovo4ka = Sld("SliderTonirovka", s, 0, 1);
        var d = rc.instalDisks;
        d.viletDiskFront = Sld("SliderViletFront", s, -0.02f, 0.08f);
        d.viletDiskBack = Sld("SliderViletBack", s, -0.02f, 0.08f);
        d.viletDiskAll = Sld("SliderViletAll", s, -0.02f, 0.08f);
        d.toggleAll = Add<Toggle>(Ui("ToggleViletAll", s));
        // The all-wheels toggle starts off.
        d.toggleAll.isOn = false;
        d.razval = Sld("SliderRazval", s, 0, 10);
        d.diamText = Txt("DiamText", s, "");
        // The spin button's transform parents three speed images, and only Speed1 is not passed
        // through Hidden.
        var spin = Btn("RotateButton", s, "Spin", d.buttonRotDisk).transform;
        d.speedImage1 = Ui("Speed1", spin, typeof(Image));
        d.speedImage2 = Hidden(Ui("Speed2", spin, typeof(Image)));
        d.speedImage3 = Hidden(Ui("Speed3", spin, typeof(Image)));
    }

    static void Controls(Transform canvas, RootContainer rc)
    {
        var c = Ui("CarControls", canvas).transform;
        // The chained assignment makes rc.spoilerControl and instalDisks.spoilerCon hold the same
        // SpoilerControl.
        rc.spoilerControl = rc.instalDisks.spoilerCon = Control<SpoilerControl>("SpoilerButton", c, x => x.toggleSpoiler);
        var doors = rc.doorsControl = Control<DoorsControl>("DoorsButton", c, x => x.ToggleDoors);
        // Each control gets a pair of textures from Tex for its opened and closed states.
        doors.DoorsOpened = Tex("DoorsOpened");
        doors.DoorsClosed = Tex("DoorsClosed");
        var hood = rc.hoodControl = Control<HoodControl>("HoodButton", c, x => x.ToggleHood);
        hood.HoodOpened = Tex("HoodOpened");
        hood.HoodClosed = Tex("HoodClosed");
        var all = rc.allControl = Control<AllAnimControl>("AllButton", c, x => x.ToggleAll);
        all.AllOpened = Tex("AllOpened");
        all.AllClosed = Tex("AllClosed");
    }
    /// <summary>A car part button: a RawImage (the control's imageButton), a Button wired to the toggle, a label.</summary>
    static T Control<T>(string name, Transform parent, Func<T, UnityAction> click) where T : Component
    {
        // The label drops the word Button from the name, so DoorsButton reads Doors.
        var go = Ui(name, parent, typeof(RawImage), typeof(Button));
        Txt("Text", go.transform, name.Replace("Button", ""));
        var control = Add<T>(go);
        // imageButton is named by a string, so renaming that field on the control type is not
        // caught by the compiler.
        Set(control, "imageButton", go.GetComponent<RawImage>());
        // click maps the new control to its handler: x => x.ToggleDoors yields that instance's
        // ToggleDoors, so each button calls its own control.
        go.GetComponent<Button>().onClick.AddListener(click(control));
        return control;
    }

    static CarsButtonsPanel CarsUi(Transform canvas, RootContainer rc, CarBuilder builder, GameObject loader)
    {
        var go = Ui("CarsPanel", canvas);
        var t = go.transform;
        // The panel is stored in rc.Cars and returned so MainUi can wire the car message box to
        // it.
        var p = rc.Cars = Add<CarsButtonsPanel>(go);
        p.FindPanel = Search(t);
        p.BrandImage = BrandImage(t);
        p.BackButton = Btn("BackButton", t, "<", p.ReturnToMarksList);
        p.BackButtonToClasses = Hidden(Btn("BackButtonToClasses", t, "<", p.BackToClasses).gameObject);
        p.ButtonsMaskFrame = Add<BoundsTransform>(Ui("ButtonsMask", t));
        p.BrandsFrame = Frame("BrandsFrame", t);
        p.ModelsFrame = Hidden(Frame("ModelsFrame", t));
        // The cast throws InvalidCastException unless the object's transform is a RectTransform.
        p.ClassesFrame = (RectTransform)Hidden(Ui("ClassesFrame", t)).transform;
        p.CarPanelRoot = go;
        p.loader = loader;
        p.carBuilder = builder;
        // Each prefab is built anew on every call and is not shared with the other panels.
        p.brandButtonPrefab = MenuPrefab<CarBrandButton>("CarBrandButton");
        p.kuzovButtonPrefab = MenuPrefab<CarKuzovButton>("CarKuzovButton");
        p.classButtonPrefab = ClassPrefab();
        return p;
    }

    static apiDisk DisksUi(Transform canvas, RootContainer rc, CarBuilder builder, GameObject loader, DiskConfigPanel config, CustomOrOemPanel mode, DisksObject disksObject)
    {
        var go = Ui("DisksPanel", canvas);
        var t = go.transform;
        var p = rc.DiskApi = Add<apiDisk>(go);
        p.FindPanel = Search(t);
        p.ModeSwitchPanel = mode;
        // All wheels passes true and OEM passes false to ChangeMode; opaque white and mid grey
        // (128) are the enabled and disabled button colours.
        p.AllWheelsButton = Btn("AllWheelsButton", t, "All wheels", () => p.ChangeMode(true)).gameObject;
        p.OEMButton = Btn("OEMButton", t, "OEM", () => p.ChangeMode(false)).gameObject;
        p.EnableButtonColor = new Color32(255, 255, 255, 255);
        p.DisableButtonColor = new Color32(128, 128, 128, 255);
        p.BrandImage = BrandImage(t);
        // Back always passes 0 to ReturnToDiskBrands.
        p.BackButton = Btn("BackButton", t, "<", () => p.ReturnToDiskBrands(0));
        p.noInformation = Hidden(Txt("NoInformation", t, "No wheels for this size").gameObject);
        p.ButtonsMaskFrame = Add<BoundsTransform>(Ui("ButtonsMask", t));
        // DisksRoot groups BrandsFrame and DisksFrame as its SubPanels; only BrandsFrame is set
        // Enabled, and DisksFrame's object also carries the layout kept in DisksLayout.
        var root = p.DisksRootPanel = Add<Panel>(Ui("DisksRoot", t));
        p.BrandsFrame = Add<Panel>(Ui("BrandsFrame", root.transform));
        p.BrandsFrame.Enabled = true;
        var frame = Hidden(Ui("DisksFrame", root.transform, typeof(ScrollRect), typeof(HorizontalLayoutGroup)));
        p.DisksFrame = Add<Panel>(frame);
        p.DisksLayout = frame.GetComponent<HorizontalLayoutGroup>();
        root.SubPanels = new[] { p.BrandsFrame, p.DisksFrame };
        p.buttonPrefab = MenuPrefab<MenuButton>("DiskButton");
        p.diskConfig = config;
        p.loader = loader;
        p.disksObject = disksObject;
        // The painter controller is the same one PaintJobUi wires to the rim painter.
        p.painter = rc.painterController;
        p.carBuilder = builder;
        return p;
    }

    static TuningsButtonsPanel TuningUi(Transform canvas, RootContainer rc, CarBuilder builder, GameObject loader, DiskConfigPanel config, CustomOrOemPanel mode)
    {
        var go = Ui("TuningPanel", canvas);
        var t = go.transform;
        var p = rc.Tuning = Add<TuningsButtonsPanel>(go);
        p.FindPanel = Search(t);
        p.ModeSwitchPanel = mode;
        // All cars and BackButton both call ViewAllTuning, while My car calls ViewCurrentTuning.
        p.AllCarsButton = Btn("AllCarsButton", t, "All cars", p.ViewAllTuning).gameObject;
        p.SelectedCarsButton = Btn("SelectedCarsButton", t, "My car", p.ViewCurrentTuning).gameObject;
        p.EnableButtonColor = new Color32(255, 255, 255, 255);
        p.DisableButtonColor = new Color32(128, 128, 128, 255);
        p.BrandImage = BrandImage(t);
        p.backButton = Hidden(Btn("BackButton", t, "<", p.ViewAllTuning).gameObject);
        p.backButtonToBrands = Hidden(Btn("BackButtonToBrands", t, "<").gameObject);
        p.ButtonsMaskFrame = Add<BoundsTransform>(Ui("ButtonsMask", t));
        // TuningRoot holds three sub panels; only TuningBrandsFrame is set Enabled, and the models
        // frame also carries the layout group kept in TuningModelsGroup.
        var root = p.TuningRootPanel = Add<Panel>(Ui("TuningRoot", t));
        p.TuningBrandsFrame = Add<Panel>(Ui("TuningBrandsFrame", root.transform, typeof(ScrollRect)));
        p.TuningBrandsFrame.Enabled = true;
        var models = Hidden(Ui("TuningModelsFrame", root.transform, typeof(ScrollRect), typeof(HorizontalLayoutGroup)));
        p.TuningModelsFrame = Add<Panel>(models);
        p.TuningModelsGroup = models.GetComponent<HorizontalLayoutGroup>();
        p.TuningBrandsMiddle = Add<Panel>(Hidden(Ui("TuningBrandsMiddle", root.transform)));
        root.SubPanels = new[] { p.TuningBrandsFrame, p.TuningModelsFrame, p.TuningBrandsMiddle };
        p.MainPanel = go;
        // One TuningBrandButton prefab fills both tuningBrandButtonPrefab and tuningButtonPrefab2.
        p.tuningBrandButtonPrefab = p.tuningButtonPrefab2 = MenuPrefab<TuningBrandButton>("TuningBrandButton");
        p.tuningButtonPrefab = MenuPrefab<TuningButton>("TuningButton");
        p.tuningConfig = TuningConfigPrefab();
        p.diskConfig = config;
        p.loader = loader;
        p.carBuilder = builder;
        return p;
    }

    static void BrakesUi(Transform canvas, RootContainer rc)
    {
        var t = Ui("BrakesPanel", canvas).transform;
        // The brakes panel component sits on the BrakesPanel object itself and is stored in
        // rc.BrakesPanel.
        var p = rc.BrakesPanel = Add<BrakesPanel>(t.gameObject);
        p.BrandsFrame = (RectTransform)Ui("BrandsFrame", t).transform;
        p.BrakesFrame = (RectTransform)Hidden(Ui("BrakesFrame", t)).transform;
        p.BackButtonToConfig = Btn("BackButtonToConfig", t, "<");
        p.BackButtonToBrands = Hidden(Btn("BackButtonToBrands", t, "<", p.ShowBrandsFrame));
        p.BrandLogo = Hidden(Ui("BrandLogo", t));
        // The brand logo gets a cachable Image child, unlike the brakes logo, which carries an
        // Image directly.
        Cachable(Ui("Image", p.BrandLogo.transform));
        p.BrakesLogo = Hidden(Ui("BrakesLogo", t, typeof(Image)));
        // Brand buttons have no title child; brake cards get one as child 0.
        p.buttonBrands = BrakesButtonPrefab("BrakesBrandButton", false);
        p.buttonBrakes = BrakesButtonPrefab("BrakesButton", true);
        p.buttonBrakesConfig = BrakesConfigPrefab();
    }

    /// <summary>
    /// Returns the RectTransform of a new ScrollRect object.
    /// </summary>
    static RectTransform Frame(string name, Transform parent) => (RectTransform)Ui(name, parent, typeof(ScrollRect)).transform;

    /// <summary>
    /// Builds BrandLogo under the panel with a cachable BrandImage child and returns that child's
    /// MyImage; the cars, disks and tuning panels each get their own.
    /// </summary>
    static Image BrandImage(Transform panel) => Cachable(Ui("BrandImage", Hidden(Ui("BrandLogo", panel)).transform)).MyImage;

    static SearchPanel Search(Transform panel)
    {
        // textField and rootCanvas are set by name to the InputField child and to the object's own
        // CanvasGroup.
        var go = Ui("SearchPanel", panel, typeof(CanvasGroup), typeof(Animator));
        var s = Add<SearchPanel>(go);
        Set(s, "textField", Add<InputField>(Ui("InputField", go.transform)));
        Set(s, "rootCanvas", go.GetComponent<CanvasGroup>());
        return s;
    }

    /// <summary>
    /// The switch is a CustomOrOemPanel holding a SlideToggle whose handler is an unlabelled Handle
    /// button; the toggle goes into the panel's Toggle field by name.
    /// </summary>
    static CustomOrOemPanel ModeSwitch(string name, Transform parent)
    {
        var p = Add<CustomOrOemPanel>(Ui(name, parent));
        var toggle = Add<SlideToggle>(Ui("SlideToggle", p.transform));
        Set(toggle, "handler", Btn("Handle", toggle.transform, ""));
        Set(p, "Toggle", toggle);
        return p;
    }

    /// <summary>
    /// Yes runs only yes, while No runs no when it is given and then deactivates the box; the box
    /// is passed through Hidden and returned for the caller to store.
    /// </summary>
    static GameObject MessageBox(string name, Transform canvas, string text, UnityAction yes, UnityAction no)
    {
        var box = Ui(name, canvas);
        var panel = Ui("Panel", box.transform).transform;
        Txt("Text", panel, text);
        Btn("ButtonYes", panel, "Yes", yes);
        Btn("ButtonNo", panel, "No", () => { no?.Invoke(); box.SetActive(false); });
        return Hidden(box);
    }
}
