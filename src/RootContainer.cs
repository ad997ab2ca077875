/*
 * Scene-wide registry: one RootContainer exposes panels, painters and controllers through the
 * static RC, and at start-up it starts the loading coroutines of the disk and tuning services and
 * links the car-installed event to tuning.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using static CarsButtonsPanel;
using static UnityEngine.UI.Button;

public class RootContainer : MonoBehaviour
{
    public int AdsShowCount;
    public int SecondAd;
    public bool newImages;
    public int imagesLoaded;

    public LogicHandler logic;
    public InteriorPanel interiorPanel;
    public InteriorMenu interiorMenu;

    public apiDisk DiskApi;
    public TuningsButtonsPanel Tuning;
    public CarsButtonsPanel Cars;
    public BrakesPanel BrakesPanel;
    public BrakesPainter BrakesPainter;

    public instalDisksScena2 instalDisks;
    public SpoilerControl spoilerControl;
    public AllAnimControl allControl;
    public DoorsControl doorsControl;
    public HoodControl hoodControl;
    public SwitcherDiskPainter diskPainterSwitcher;
    public SwitcherDiskPainter BrakesPainterSwitcher;
    public DiskPainterController painterController;
    public DeviceChange deviceChangeNotificator;
    public ScrollRectSnapVertical SizeScroll;
    public CarContainer carContainer;
    public CarPainter carPainter;
    public UnityEngine.UI.Button DevInfoButton;

    public int AdsInterval = 2;

    public bool t = true;

    public bool showAds = true;

    private static RootContainer instance = null;
    /// <summary>
    /// Logs an error and returns null when no instance has been constructed.
    /// </summary>
    public static RootContainer RC
    {
        get
        {
            if (instance == null)
            {
                Debug.LogError("RootContainer object MUST exist on scene");
                return null;
            }
            return instance;
        }
    }

    /// <summary>
    /// Set in the constructor, so RC works as soon as Unity creates the component, before any
    /// Awake; the last one constructed wins.
    /// </summary>
    public RootContainer()
    {
        instance = this;
    }

    /// <summary>
    /// Counts in a cycle of five: the fifth call wraps the count to 0, e.g. 4 becomes 5 and then 0.
    /// </summary>
    public void ShowAd()
    {
        AdsShowCount++;
        if (AdsShowCount == 5)
        {
            AdsShowCount = 0;
        }
    }

    /// <summary>
    /// DiskApi, Tuning and Cars must be assigned in the scene, since Awake uses them directly.
    /// </summary>
    void Awake()
    {        
        StartCoroutine(DiskApi.SetAllDiskData());
        StartCoroutine(Tuning.GetAllTuning());
        Debug.Log("Init diskApi with ref = " + RC.DiskApi);
        Cars.CarInstalled += Tuning.CarInstalled;
    }

    void Start()
    {
        Tuning.GetAllTuning();
        StartCoroutine(DiskApi.InitDisk());
    }
}
