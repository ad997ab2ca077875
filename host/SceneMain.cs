// The host's code standing in for the engine's scene files: scene 1 "diskKonfig", its managers, the car, the wheels and the camera.
using Account;
using Client;
using UI.Garage;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class GameScenes
{
    /// <summary>Names under src/Resources: the car shown before any bundle arrives, and the default rim (front and rear).</summary>
    public const string CarResource = "DefaultCar", DiskResource = "DefaultDisk";
    /// <summary>The car paint shader (as on the c-paint parts of the car bundles).</summary>
    const string CarPaintShader = "Beffio/Car Paint Opaque";

    static void BuildMainScene()
    {
        // Start runs in creation order: LoadCar installs the default car and writes the default prefs
        // (saveCarJson, saveDiskJson) before RootContainer, Disks and the panels read them.
        Add<ApiConfig>(Obj("ApiConfig", null)).CurrentApiMode = ApiConfig.ApiMode.Release;
        var downloader = Add<BundleDownloader>(Obj("BundleDownloader", null));
        Add<LanguagesManager>(Obj("LanguagesManager", null)).DefaultLanguage = Language.EU;
        var cache = Add<CacheManagerUI>(Obj("CacheManager", null));
        Obj("TransmitterToClient", null, typeof(TransmitterToClient));
        Obj("AccountManager", null, typeof(AccountManager));
        Mediator("diskKonfig");
        var parts = Add<CarPartsLoader>(Obj("CarPartsLoader", null));
        Add<loadCarScene2>(Obj("LoadCar", null)).CarResourceName = CarResource;

        // The wheel set-up starts before the car container, so the saved ride height read in CarContainer.Start
        // is not zeroed again by instalDisksScena2.DropCarValues. The wheels sit in the car's root, which the AR placement moves.
        var carRoot = Obj("CarRoot", null).transform;
        var disks = Obj("Disks", carRoot, typeof(instalDisksScena2));
        var cc = Obj("CarContainer", carRoot, typeof(CarContainer), typeof(CarPainter));
        var container = cc.GetComponent<CarContainer>();
        container.Car_ref = Obj("Car_ref", carRoot);
        container.Wall_fer = Obj("Wall_fer", carRoot);
        container.matToneGlass = Mat("ToneGlass", new Color(0, 0, 0, 0));
        var painter = cc.GetComponent<CarPainter>();
        var grey = new Color(0.7f, 0.7f, 0.7f);
        painter.GlossMaterial = Mat("Gloss", grey, CarPaintShader);
        painter.MatteMaterial = Mat("Matte", grey, CarPaintShader);
        painter.MetalMaterial = Mat("Metal", grey, CarPaintShader);
        painter.ChromeMaterial = Mat("Chrome", grey, CarPaintShader);
        painter.ChromeMatteMaterial = Mat("ChromeMatte", grey, CarPaintShader);
        painter.ChameleonMaterial = Mat("Chameleon", grey, CarPaintShader);
        painter.CarbonMaterial = Mat("Carbon", grey, CarPaintShader);
        painter.currentMaterial = painter.MatteMaterial;

        var rcGo = Obj("RootContainer", null);
        var rc = Add<RootContainer>(rcGo);
        rc.logic = Add<LogicHandler>(rcGo);
        rc.carContainer = container;
        rc.carPainter = painter;

        rc.instalDisks = Add<instalDisksScena2>(disks);
        rc.instalDisks.pDiskResource = rc.instalDisks.zDiskResource = DiskResource;
        var disksObject = Add<DisksObject>(disks);

        var dpc = Add<DiskPainterController>(Obj("DiskPainterController", null));
        dpc.GlossyMaterial = Mat("Glossy", Color.white);
        dpc.ChromeMaterial = Mat("Chrome", Color.white);
        dpc.MatteMaterial = Mat("Matte", Color.white);
        dpc.DiskSpawnerPivot = Obj("DiskSpawnerPivot", dpc.transform);
        rc.painterController = dpc;
        rc.diskPainterSwitcher = Add<SwitcherDiskPainter>(Obj("DiskPainterSwitcher", null));
        rc.BrakesPainterSwitcher = Add<SwitcherDiskPainter>(Obj("BrakesPainterSwitcher", null));
        var builder = Add<CarBuilder>(Obj("CarBuilder", null));
        builder.Downloader = downloader;
        builder.DiskPainterController = dpc;

        var rig = Obj("camTarget", null);
        var cam = Obj("Main Camera", rig.transform, typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0, 1.2f, -6);
        Add<Rotation>(rig).Camera = cam.GetComponent<Camera>();
        rc.instalDisks.grid = Add<Grid.Grid>(Obj("Grid", null));
        Obj("EventSystem", null, typeof(EventSystem));

        MainUi(rc, cache, builder, disksObject);
        // An OpenAr the native app sent during the load screen waits for the main scene's car.
        rc.Cars.CarInstalled += (s, e) => parts.CanOpenAr();
    }
}
