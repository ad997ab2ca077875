/*
 * Drives a car-picking panel: it fetches the brand list, builds one button per brand, and on a
 * brand click loads that brand's model bodies and shows either a page of class buttons or a page
 * of body buttons. A body click stores the chosen CarKuzov and opens a confirm box;
 * OnPositiveMBClick takes that choice, starts the bundle download through
 * LoadBundleModelBodyAndAddToScene, and ProceedBundle installs the car from a completed download
 * and sets up its wheels. The arrays brands, modelBodies and Models are shared state, because the
 * buttons keep integer indices into them, and the static flags onBrandsList, _builder, parketnik
 * and modelId carry state between calls. Start restores the last car, tuning and disk from
 * PlayerPrefs, and a SearchPanel filters whichever page Page names.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.Scripts.Pelvavik.UI.Buttons.Cars;
using Assets.Scripts.Pelvavik.UI;
using UI.Garage;
using Garage;
using com.brirevio.ad;

/// <summary>
/// Passes itself to BundleDownloader.Download as the IBundleDownloaded receiver, together with the
/// CarKuzov as the extra object that ProceedBundle later reads back from args.Extra.
/// </summary>
public class CarsButtonsPanel : MonoBehaviour, IBundleDownloaded
{
    /// <summary>
    /// Used only when _builder is true; ProceedBundle then calls its BuildOther and ignores any
    /// exception it throws.
    /// </summary>
    public UI.Garage.CarBuilder carBuilder;
    /// <summary>
    /// A plain JsonUtility record whose fields are all strings, so values such as height arrive as
    /// text.
    /// </summary>
    [Serializable]
    public class CarKuzovClearence
    {
        public string id;
        public string kuzov_id;
        public string title;
        public string height;
    }

    /// <summary>
    /// The body record inside a GetKuzov answer item; GetKuzovs reads only marks_id from it. Unlike
    /// CarKuzov, parketnik and interior are ints here, not bools.
    /// </summary>
    [Serializable]
    public class KuzovClient
    {
        public int marks_id;
        public int model_id;
        public string name;
        public string bundle;
        public string bundleAndr;
        public int parketnik;
        public int interior;
        public int size_len;
        public int size_width;
        public int size_height;
        public int front_os;
        public int rear_os;
        public int front_indent;
        public int front2rear;
        public string image;
        public string udate;
    }
    /// <summary>
    /// The central body record. It is deserialized from the "saveCarJson" PlayerPrefs key, kept on
    /// body buttons as NestedObject, and handed to the bundle download as the extra object.
    /// </summary>
    [System.Serializable]
    public class CarKuzov
    {
        public int marks_id;
        public int id;
        public string name;
        public string bundle;
        public string bundleAndr;
        public SalonData Salon;
        public float size_len;
        public float size_width;
        public float size_height;
        public string front_os;
        public string rear_os;
        public string front_indent;
        public string front2rear;
        public string image;
        public string udate;

        public bool parketnik;
        public bool interior;
        public int tuningId;
        public bool isTuning;
        /// <summary>
        /// JsonUtility skips NonSerialized fields, so FirstTime is never written into saveCarJson
        /// and every copy read from JSON starts false; only Start sets it to true on the restored
        /// copy.
        /// </summary>
        [NonSerialized]
        public bool FirstTime;

        /// <summary>
        /// Created up front so a new instance has wheel data even before JSON fills it;
        /// ProceedBundle reads it to build the OEM disk.
        /// </summary>
        public OemWheelStruct OEMWheel = new OemWheelStruct();

        /// <summary>
        /// Returns bundleAndr only on Android and bundle on every other platform, including the
        /// editor. An empty result makes the button builders skip the body and the click handlers
        /// hide the confirm button.
        /// </summary>
        public string GetBundle()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return bundleAndr;
                default:
                    return bundle;
            }
        }
    }
    /// <summary>
    /// The shape of one item in the GetKuzov answer; GetKuzovs uses only the first item.
    /// </summary>
    [Serializable]
    public class CarKuzovClient
    {
        public int kuzov_id;
        public KuzovClient kuzov;
        public int wheel_id;
        public Wheel wheel;
    }
    
    /// <summary>
    /// Body buttons use this model's position in modelBodies or Models as FirstIndex and a body's
    /// position in kuzovs as SecondIndex.
    /// </summary>
    [Serializable]
    public class CarModelBody
    {
        public string id;
        public string name;
        public string start_year;
        public string end_year;
        public string minfrd;
        public string maxfrd;
        public string minrrd;
        public string maxrrd;
        public CarKuzov[] kuzovs;
        public CarKuzovClearence[] kuzovsclis;
    }

    /// <summary>
    /// Returned by ApiFactory.Models. On the class page, name is the deduplicated class label and
    /// id is the class id that a class button passes on.
    /// </summary>
    [Serializable]
    public class CarModel
    {
        public string id;
        public string name;
        public string is3D;
    }

    /// <summary>
    /// id is a string, so the code compares it with int.ToString() values; a useclass of "0" sends
    /// a brand click straight to the body list, and any other value opens the class page first.
    /// udate and id are compared in order to decide whether the brand buttons are rebuilt.
    /// </summary>
    [Serializable]
    public class CarBrand
    {
        public string id;
        public string image;
        public string name;
        public ulong udate;
        public string useclass;

    }
    
    [Serializable]
    public class Wheel
    {
        public int id;
        public int mader_id;
        public string mader_name;
        public string bundle;
        public string bundleAndr;
        public int iscustom;
        public string metod;
        public string forget;
        public string model;
        public string colname;
        public string colname2;
        public int isconf;
        public ulong udate;
        public int minD;
        public int maxD;
        public int minW;
        public int maxW;
        public JsonImage image;


    }

    /// <summary>
    /// Chooses which button list a search request filters.
    /// </summary>
    public enum CurrentPage
    {
        Brands,
        Kuzovs
    }
    private CurrentPage page;
    /// <summary>
    /// Every assignment through the setter also drops the current search request, so switching
    /// pages clears the filter; LoadBrandLogo reads the backing field directly.
    /// </summary>
    public CurrentPage Page
    {
        get
        {
            return page;
        }
        protected set
        {
            page = value;
            DropFilter();
        }
    }

    /// <summary>
    /// The confirm button is found at messageBox/Panel/ButtonYes using these two names.
    /// </summary>
    private string buttonNameMBPositive = "ButtonYes";
    /// <summary>
    /// Prefix for the names of created buttons, followed by an index.
    /// </summary>
    private string buttonNamePrefix = "IndexOfButton - ";
    private string buttonNameMBPositiveRootObj = "Panel";

    public CarBrandButton brandButtonPrefab;
    public ClassButton classButtonPrefab;
    public CarKuzovButton kuzovButtonPrefab;
    /// <summary>
    /// These lists feed the filters; BrandButtonsList is cleared whenever brand buttons are
    /// rebuilt, and ModelButtonsList whenever body buttons are rebuilt.
    /// </summary>
    private List<CarBrandButton> BrandButtonsList = new List<CarBrandButton>();
    private List<CarKuzovButton> ModelButtonsList = new List<CarKuzovButton>();
    private List<ClassButton> ClassButtonsList = new List<ClassButton>();
    /// <summary>
    /// Cleared before each class page is built. It removes duplicate class names, and its Count
    /// right after an Add gives a 1-based index for the new button.
    /// </summary>
    public List<string> AllClasses = new List<string>();
    /// <summary>
    /// While true, Update keeps the brand image's parent visible, the body list shows
    /// BackButtonToClasses instead of BackButton, and the body builder keeps the existing class
    /// buttons.
    /// </summary>
    public bool ClassesOpen = false;

    /// <summary>
    /// brands comes from ApiFactory.Marks, modelBodies from GensByMarkList (read by
    /// SetupKuzovButtonHandler), and Models from GensByMarkListAndModel (read by
    /// SetupKuzovButtonHandler2). Buttons hold indices into these arrays, so replacing an array
    /// while its buttons exist changes what a click selects.
    /// </summary>
    public CarBrand[] brands;
    public CarModelBody[] modelBodies;
    public CarModelBody[] Models;

    /// <summary>
    /// Not null while a chosen car is loading; both body click handlers return early in that state.
    /// The download callback clears it, and so does LoadBundleModelBodyAndAddToScene when no
    /// download starts.
    /// </summary>
    private GameObject loadingImg;
    /// <summary>
    /// Set by a body click and used by OnPositiveMBClick; it is null when the body has no bundle
    /// for this platform, and the confirm button is hidden in that case.
    /// </summary>
    private CarKuzov savedKuzovForPositiveUserChoice = null;
    private GameObject clickedButtonForRestoring;
    /// <summary>
    /// The clicked body button, which becomes the parent of the loader instance.
    /// </summary>
    private Transform savedTransformOfButtonForLoader = null;
    public GameObject loader;

    public GameObject messageBox;
    /// <summary>
    /// Set from the last clicked or loaded body; modelId is also written to the "ModelId" key.
    /// </summary>
    public static bool parketnik;
    public static int modelId;

    /// <summary>
    /// Returns 0 for the default COEM value; otherwise it returns the id of the car saved under
    /// "saveCarJson".
    /// </summary>
    public static int GetKuzov(COEM Mode)
    {
        if (Mode == default(COEM))
            return 0;
        return JsonUtility.FromJson<CarKuzov>(PlayerPrefs.GetString("saveCarJson")).id;
    }
    /// <summary>
    /// A brand id, not an array index; it is set by a brand click and used for the Models requests.
    /// </summary>
    public int Brand;

    [NonSerialized]
    public float  procents = 0;
    /// <summary>
    /// Update writes to it only while the loader object exists, because a destroyed Unity object
    /// tests as false.
    /// </summary>
    private Text textProcentLoader;
    

    #region Data for UI
    [Header("Loaded UI Data")]
    public RectTransform BrandsFrame;
    public RectTransform ModelsFrame;
    public RectTransform ClassesFrame;
    public Sprite LoadBrand;
    public BoundsTransform ButtonsMaskFrame;
    public Button BackButton;
    public GameObject BackButtonToClasses;
    public Image BrandImage;
    [Header("Other")]
    public int CurrentBrand = 0;
    public int CurrentClassId = 0;
    /// <summary>
    /// Set by BackToClasses. It makes the next body build show the class frame again without
    /// rebuilding anything, and that build clears it.
    /// </summary>
    public bool dontDestroyClasses = false;
    /// <summary>
    /// True until the user confirms a car. ProceedBundle passes !firstTime as dropValues, and it
    /// resets the razval slider only when this is false.
    /// </summary>
    public bool firstTime = true;
    public SearchPanel FindPanel;
    public MenuButton CachedButton;
    public GameObject CarPanelRoot;
    #endregion All about UICrontols
    /// <summary>
    /// Kept so that a new build can stop one still running; otherwise two coroutines would add
    /// buttons to the same frame.
    /// </summary>
    Coroutine brandsCoroutine;
    Coroutine brandModelsCoroutine;

    /// <summary>
    /// Subscribes to the search panel here and unsubscribes in OnDisable, so enabling the panel
    /// again does not add a second handler. A full garbage collection is forced on every enable.
    /// </summary>
    private void OnEnable()
    {
        System.GC.Collect();
        FindPanel.RequestChanged += FindPanel_RequestChanged;
        DropFilter();
        EnablePanel();
    }

    private void OnDisable()
    {
        DropFilter();
        FindPanel.RequestChanged -= FindPanel_RequestChanged;
    }

    private void DropFilter()
    {
        FindPanel.DropRequest();
    }

    /// <summary>
    /// Sends the request to the filter for the page currently shown.
    /// </summary>
    private void FindPanel_RequestChanged(object sender, SearchEvent e)
    {
        switch (Page)
        {
            case CurrentPage.Brands:
                FilterBrands(e.Request);
                break;
            case CurrentPage.Kuzovs:
                FilterKuzovs(e.Request);
                break;
        }
    }

    /// <summary>
    /// Shows only the brand buttons whose name contains the request, ignoring case, so "bm" keeps
    /// "BMW"; an empty request shows every button. Buttons whose NestedObject is not a CarBrand
    /// keep their current state.
    /// </summary>
    private void FilterBrands(string request)
    {
        //Дропдаун фильтр
        List<CarBrandButton> valuesToFilter = BrandButtonsList;
        bool emptyRequest = string.IsNullOrEmpty(request);
        request = request.ToLower();
        for (int i = 0; i < valuesToFilter.Count; i++)
        {
            var item = valuesToFilter[i];
            if (emptyRequest)
            {
                item.gameObject.SetActive(true);
                continue;
            }
            CarBrand marks = item.NestedObject as CarBrand;
            if (marks == null)
                continue;
            item.gameObject.SetActive(marks.name.ToLower().IndexOf(request) >= 0);
        }
        // Turning the frame off and on, then moving the scroll position by 0.1 and back, makes the
        // layout and scroll view update after children change visibility while leaving the scroll
        // position where it was.
        BrandsFrame.gameObject.SetActive(false);
        BrandsFrame.gameObject.SetActive(true);
        float ratio = BrandsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition;
        BrandsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = ratio + 0.1f;
        BrandsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = ratio;
        //End Дропдаун фильтр
    }

    /// <summary>
    /// Works the same way as FilterBrands, but over body buttons and matching CarKuzov.name.
    /// </summary>
    private void FilterKuzovs(string request, bool filterByClasses = false)
    {
        //Дропдаун фильтр
        List<CarKuzovButton> valuesToFilter =  ModelButtonsList;
        bool emptyRequest = string.IsNullOrEmpty(request);
        request = request.ToLower();
        for (int i = 0; i < valuesToFilter.Count; i++)
        {
            var item = valuesToFilter[i];
            if (emptyRequest)
            {
                item.gameObject.SetActive(true);
                continue;
            }
            var kuzov = item.NestedObject as CarKuzov;
            if (kuzov == null)
                continue;
                item.gameObject.SetActive(kuzov.name.ToLower().IndexOf(request) >= 0);
        }
        ModelsFrame.gameObject.SetActive(false);
        ModelsFrame.gameObject.SetActive(true);
        float ratio = ModelsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition;
        ModelsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = ratio + 0.1f;
        ModelsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = ratio;
        //End Дропдаун фильтр
    }

    /// <summary>
    /// Requests the tunings for a brand and body, waiting only when the answer is not cached, and
    /// loads the first one whose id matches; if none matches, nothing is loaded.
    /// </summary>
    private IEnumerator LoadTuningWithBrandAndId(int brand, int kuzov, int id)
    {
        bool isCached = false;
        var rqBrand = ApiFactory.Tunings(out isCached, brand, kuzov, 0);
        if (!isCached)
            yield return rqBrand.MakeRequest();

        var data = rqBrand.Data;
        if (data == null)
        {
            Debug.LogErrorFormat("Unable to load brand and id tuning {0}, {1}", brand, id);
            yield break;
        }
        foreach (var tuning in data)
        {
            if (tuning.id == id)
            {
                // Загружаем именно этот тюнинг
                RootContainer.RC.Tuning.LoadBundleModelBodyAndAddToScene(tuning);
                break;
            }
        }
    }

    /// <summary>
    /// The order of steps matters. The NeedToLoad keys mark a load from the client and delete the
    /// saved disk; a valid "loadTuning" entry overrides both restores; otherwise the saved car is
    /// restored unless the load is from the client, and the saved disk is restored if it is still
    /// present.
    /// </summary>
    private IEnumerator Start()
    {
        bool fromClient = false;
        if (PlayerPrefs.HasKey("NeedToLoadCarId"))
        {
            fromClient = true;
        }

        if (PlayerPrefs.HasKey("NeedToLoadTuningId"))
        {
            fromClient = true;
        }

        if (PlayerPrefs.HasKey("NeedToLoadCarId"))
        {
            PlayerPrefs.DeleteKey("saveDiskJson");
        }

        if (PlayerPrefs.HasKey("NeedToLoadTuningId"))
        {
            PlayerPrefs.DeleteKey("saveDiskJson");
        }

        bool loadOverride = false;
        if (!PlayerPrefs.HasKey("CurrentCarId"))
        {
            // Writes a default value when the key is missing, so later reads of "CurrentCarId"
            // find something.
            PlayerPrefs.SetInt("CurrentCarId", 116);
            PlayerPrefs.Save();
        }
        else
        {
            CurrentBrand = PlayerPrefs.GetInt("CurrentCarId");
            CurrentBrand = PlayerPrefs.GetInt("BrandId");
        }

        if (PlayerPrefs.HasKey("loadTuning"))
        {
            var storedTuning = PlayerPrefs.GetString("loadTuning");
            Debug.LogErrorFormat("Tuning: {0}", storedTuning);
            // Expects "brand;kuzov;id", for example "12;345;6" gives brand 12, kuzov 345 and id 6;
            // extra parts are ignored. With fewer than three parts or any part that is not an
            // integer, the key is kept and the normal restore below runs.
            var parts = storedTuning.Split(';');
            if (parts.Length >= 3)
            {
                Debug.LogError("Waiting for ints");
                int brand;
                int kuzov;
                int id;
                if (int.TryParse(parts[0], out brand) && int.TryParse(parts[1], out kuzov) && int.TryParse(parts[2], out id))
                {
                    Debug.LogErrorFormat("Removing string {0}, {1}, {2}", brand, kuzov, id);
                    // Waits for the tuning to load before setting the override, and deletes the
                    // key only after the three values parsed.
                    yield return StartCoroutine(LoadTuningWithBrandAndId(brand, kuzov, id));
                    loadOverride = true;
                    PlayerPrefs.DeleteKey("loadTuning");
                }
            }
        }

        if (!loadOverride && PlayerPrefs.HasKey("saveCarJson") && !fromClient)
        {
            // Passing save = false keeps the download callback from writing saveCarJson again;
            // FirstTime = true makes ProceedBundle keep the saved disk instead of installing the
            // OEM one.
            CarKuzov sel = JsonUtility.FromJson<CarKuzov>(PlayerPrefs.GetString("saveCarJson"));
            sel.FirstTime = true;
            firstTime = true;
            LoadBundleModelBodyAndAddToScene(sel, false);
            PlayerPrefs.SetString("saveCarJson", JsonUtility.ToJson(sel));
            Debug.Log("************************* LOAD FROM PP");
        }

        if (!loadOverride && PlayerPrefs.HasKey("saveDiskJson"))
        {
            // Clears the selected disk brand before loading, and skips the install when the stored
            // JSON gives no object.
            apiDisk.CarDisk sel = Util.GetFromPrefs<apiDisk.CarDisk>("saveDiskJson");
            RootContainer.RC.DiskApi.currentSelectBrandDisk = null;
            if(sel != null)
                RootContainer.RC.DiskApi.LoadAndInstallWithUI(sel, null);
        }


        // onBrandsList is static. It is false after a brand or class was clicked, so the brand list is
        // not rebuilt on a later Start.
        if (onBrandsList)
        {
            BackButton.gameObject.SetActive(false);
            StartCoroutine(LoadMarksAndCreateButtons());
        }
    }

    /// <summary>
    /// Updates the loader percentage every frame and, while the class page is open, turns the brand
    /// image's parent back on if anything hid it.
    /// </summary>
    private void Update()
    {
        if (textProcentLoader)
            textProcentLoader.text = Mathf.FloorToInt(procents).ToString() + "%";
        if (ClassesOpen)
        {
            if (!BrandImage.transform.parent.gameObject.activeSelf)
            {
                BrandImage.transform.parent.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Destroys the old brand buttons, which Unity removes at the end of the frame, and then
    /// creates one button per brand, waiting one frame after each so the list fills in gradually.
    /// The button's extra value is the brand's index in brands, which the click handler uses to
    /// look the brand up.
    /// </summary>
    private IEnumerator CreateButtonsMarksAndAddThemToScene()
    {
        foreach (Transform child in BrandsFrame.transform)
        {
            Destroy(child.gameObject);
        }
        ClassesOpen = false;
        BrandButtonsList.Clear();

        for (int i = 0; i < brands.Length; i++)
        {
            var brand = brands[i];
            var button = Instantiate(brandButtonPrefab);
            button.transform.SetParent(BrandsFrame);
            button.name = buttonNamePrefix + i;

            button.SetExtra(i);
            button.bounds = ButtonsMaskFrame;
            button.NestedObject = brand;
            button.SetImage(new ResourceObject(brand.image, brand.udate));
            button.MyRect.localScale = new Vector3(1, 1, 1);

            button.MyText.text = string.Empty;

            // A sprite under Resources/Logos with the brand's name replaces the remote image, and
            // the button's MenuButton is disabled; without such a sprite the remote image is set.
            var newSprite = Resources.Load<Sprite>("Logos/" + brand.name);
            if (newSprite != null)
            {
                button.gameObject.GetComponent<Image>().enabled = true;
                button.gameObject.GetComponent<Image>().sprite = newSprite;
                button.GetComponent<MenuButton>().enabled = false;
            }
            else
            {
                button.SetImage(new ResourceObject(brand.image, brand.udate));
            }


            SetupMarkButtonHandler(button);
            BrandButtonsList.Add(button);
            yield return null;

        }
    }

    /// <summary>
    /// Looks up the brand through the button's index, then finds the first position in brands with
    /// the same id and uses that position's useclass to choose between the class page and the
    /// direct body list.
    /// </summary>
    private void SetupMarkButtonHandler(CarBrandButton button)
    {
        button.SetClickHandler(() =>
        {
            onBrandsList = false;
            var brandId = int.Parse(brands[(int)button.MyExtra].id);
            var BrandArrayPos = 0;
            for (int i = 0; i < brands.Length; i++)
            {
                if (brands[i].id == brandId.ToString())
                {
                    BrandArrayPos = i;
                    break;
                }
            }
            Brand = brandId;
            if (brands[BrandArrayPos].useclass != "0")
            {
                StartCoroutine(LoadModelBodiesWithoutModelIdAndCreateButtons(brandId, brands[BrandArrayPos].useclass));
            }
            else
            {
                StartCoroutine(LoadModelBodiesWithoutModelIdAndCreateButtons(brandId));
            }
            
        });
    }

    /// <summary>
    /// Has three paths: with dontDestroyClasses set it only shows the class frame again; with
    /// drawClasses it builds class buttons from the Models answer; otherwise it builds body buttons
    /// from Models when id &gt; 0, or from modelBodies when it is not.
    /// </summary>
    private IEnumerator CreateButtonsAllModelBodiesAndAddThemToScene(bool drawClasses = false, int id = 0)
    {
        foreach (RectTransform child in ModelsFrame.transform)
        {
            Destroy(child.gameObject);
        }
        BrandImage.transform.parent.gameObject.SetActive(true);
        ModelButtonsList.Clear();
        if (dontDestroyClasses)
        {
            ClassesOpen = true;
            Page = CurrentPage.Kuzovs;
            BackButton.gameObject.SetActive(true);
            BackButtonToClasses.SetActive(false);
            ModelsFrame.gameObject.SetActive(false);
            BrandsFrame.gameObject.SetActive(false);
            ClassesFrame.gameObject.SetActive(true);
            dontDestroyClasses = false;
            yield break;

        }
            // Class buttons are destroyed only when the class page is not open, so opening a
            // class's body list and going back keeps them.
            if (!ClassesOpen)
            {
                foreach (RectTransform child in ClassesFrame.transform)
                {
                    Destroy(child.gameObject);
                }
            }
        if (drawClasses)
        {
            
            ClassesOpen = true;
            Page = CurrentPage.Kuzovs;
            BackButton.gameObject.SetActive(true);
            BackButtonToClasses.SetActive(false);
            // When modelBodies is empty it stops here, before the class frame is shown.
            if (modelBodies.Length == 0)
                yield break;
            ModelsFrame.gameObject.SetActive(false);
            BrandsFrame.gameObject.SetActive(false);
            ClassesFrame.gameObject.SetActive(true);
            bool isCached = false;
            var modelsRequest = ApiFactory.Models(Brand, out isCached);
            if (!isCached)
                yield return modelsRequest.MakeRequest();

            if (modelsRequest.Data == null)
                yield break;

            var CarModels = modelsRequest.Data;
            AllClasses.Clear();
            // Creates one button per distinct name. For models named "A", "A", "B", two buttons
            // are made, with FirstIndex 1 and 2 and SecondIndex 2 and 3.
            foreach (CarModel aClass in CarModels)
            {
                bool have = false;
                foreach (string cClass in AllClasses)
                {
                    if(aClass.name == cClass)
                    {
                        have = true;
                    }
                }
                if (!have)
                {
                    AllClasses.Add(aClass.name);
                    var button = Instantiate(classButtonPrefab);
                    button.transform.SetParent(ClassesFrame);
                    button.name = buttonNamePrefix + AllClasses.Count;

                    button.FirstIndex = AllClasses.Count;
                    button.SecondIndex = AllClasses.Count + 1;
                    button.bounds = ButtonsMaskFrame;
                    button.xMin = 300;
                    button.MyRect.localScale = new Vector3(1, 1, 1);

                    button.MyText.text = aClass.name;
                    button.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                    button.gameObject.AddComponent<Image>();
                    button.GetComponent<Image>().color = new Color32(69, 71, 74, 218);
                    // The click handler gets the id of brands[CurrentBrand], so CurrentBrand must
                    // already be set, which LoadModelBodiesWithoutModelIdAndCreateButtons does
                    // first.
                    SetupClassButtonHandler(button, Convert.ToInt32(brands[CurrentBrand].id), Convert.ToInt32(aClass.id));
                    ClassButtonsList.Add(button);

                    
                    yield return null;
                }
            }
            
        }
        else
        {
            bool isCached = false;
            var bodiesRequest = ApiFactory.GensByMarkListAndModel(Brand, CurrentClassId, out isCached);
            if (!isCached)
                yield return bodiesRequest.MakeRequest();

            if (bodiesRequest.Data == null)
                yield break;

            Models = bodiesRequest.Data;
            Page = CurrentPage.Kuzovs;
            // A class's body list goes back to the class page, and a brand's body list goes back
            // to the brands page.
            if (ClassesOpen)
            {
                BackButton.gameObject.SetActive(false);
                BackButtonToClasses.SetActive(true);
            }
            else
            {
                BackButton.gameObject.SetActive(true);
            }
            // This check reads modelBodies in both branches below; when it is empty the body frame
            // is not shown.
            if (modelBodies.Length == 0)
                yield break;

            ModelsFrame.gameObject.SetActive(true);
            BrandsFrame.gameObject.SetActive(false);
            ClassesFrame.gameObject.SetActive(false);
            yield return null;
            // A positive id means the list belongs to a class, so its buttons index into Models
            // and use SetupKuzovButtonHandler2; without one, they index into modelBodies.
            if (id>0)
            {
                yield return null;
                for (int i = 0; i < Models.Length; i++)
                {
                    int j = -1;
                    foreach (CarKuzov kuzov in Models[i].kuzovs)
                    {
                        // j counts bodies that are skipped as well, so SecondIndex stays the
                        // body's real position in kuzovs: for kuzovs [A with no bundle, B], B gets
                        // SecondIndex 1.
                        j++;
                        if (string.IsNullOrEmpty(kuzov.GetBundle()))
                            continue;
                        var button = Instantiate(kuzovButtonPrefab);
                        button.transform.SetParent(ModelsFrame);
                        button.name = buttonNamePrefix + i + "|0";

                        button.FirstIndex = i;
                        button.SecondIndex = j;
                        button.bounds = ButtonsMaskFrame;
                        button.NestedObject = kuzov;
                        button.SetImage(new ResourceObject(kuzov.image, kuzov.udate));
                        button.MyRect.localScale = new Vector3(1, 1, 1);

                        button.MyText.text = kuzov.name;
                        SetupKuzovButtonHandler2(button);
                        ModelButtonsList.Add(button);
                        yield return null;
                    }
                }
            }
            else
            {
                for (int i = 0; i < modelBodies.Length; i++)
                {
                    int j = -1;
                    foreach (CarKuzov kuzov in modelBodies[i].kuzovs)
                    {
                        j++;
                        if (string.IsNullOrEmpty(kuzov.GetBundle()))
                            continue;
                        var button = Instantiate(kuzovButtonPrefab);
                        button.transform.SetParent(ModelsFrame);
                        button.name = buttonNamePrefix + i + "|0";

                        button.FirstIndex = i;
                        button.SecondIndex = j;
                        button.bounds = ButtonsMaskFrame;
                        button.NestedObject = kuzov;
                        button.SetImage(new ResourceObject(kuzov.image, kuzov.udate));
                        button.MyRect.localScale = new Vector3(1, 1, 1);

                        button.MyText.text = kuzov.name;
                        SetupKuzovButtonHandler(button);
                        ModelButtonsList.Add(button);
                        yield return null;
                    }
                }

            }
            
        }
    }
    /// <summary>
    /// Goes back from a class's body list to the class page by running the brand load again with
    /// the brand's useclass; with dontDestroyClasses set, the builder shows the existing class
    /// frame and does not rebuild it.
    /// </summary>
    public void BackToClasses()
    {
        BrandImage.transform.parent.gameObject.SetActive(true);
        // The flag is set before the coroutine starts: with every request cached it reads the flag
        // without yielding first.
        dontDestroyClasses = true;
        StartCoroutine(LoadModelBodiesWithoutModelIdAndCreateButtons(Brand, brands[CurrentBrand].useclass));
    }
    /// <summary>
    /// Ignores clicks while a car is loading, reads the body through the button's indices into
    /// modelBodies, stores the id and parketnik in the statics, and opens the confirm box. The
    /// confirm button is shown and the choice kept only when the body has a bundle for this
    /// platform.
    /// </summary>
    private void SetupKuzovButtonHandler(CarKuzovButton button)
    {
        button.SetClickHandler(() =>
        {
            if (loadingImg != null)
                return;
            var selectedModel = modelBodies[button.FirstIndex].kuzovs[button.SecondIndex];
            modelId = selectedModel.id;
            parketnik = selectedModel.parketnik;
            messageBox.SetActive(true);
            GameObject ButtonYes = messageBox.transform.Find(buttonNameMBPositiveRootObj).transform.Find(buttonNameMBPositive).gameObject;
            if(selectedModel.GetBundle().Length > 0)
            {
                savedKuzovForPositiveUserChoice = selectedModel;
                savedTransformOfButtonForLoader = button.transform;
                ButtonYes.SetActive(true);
            }
            else
            {
                savedKuzovForPositiveUserChoice = null;
                savedTransformOfButtonForLoader = null;
                ButtonYes.SetActive(false);
            }
            RootContainer.RC.DiskApi.makeDiskRequest();
        });
    }
    /// <summary>
    /// Does the same as SetupKuzovButtonHandler, but indexes into Models, the array a class's body
    /// list is built from.
    /// </summary>
    private void SetupKuzovButtonHandler2(CarKuzovButton button)
    {
        button.SetClickHandler(() =>
        {
            if (loadingImg != null)
                return;
            var selectedModel = Models[button.FirstIndex].kuzovs[button.SecondIndex];
            modelId = selectedModel.id;
            parketnik = selectedModel.parketnik;
            messageBox.SetActive(true);
            GameObject ButtonYes = messageBox.transform.Find(buttonNameMBPositiveRootObj).transform.Find(buttonNameMBPositive).gameObject;
            if (selectedModel.GetBundle().Length > 0)
            {
                savedKuzovForPositiveUserChoice = selectedModel;
                savedTransformOfButtonForLoader = button.transform;
                ButtonYes.SetActive(true);
            }
            else
            {
                savedKuzovForPositiveUserChoice = null;
                savedTransformOfButtonForLoader = null;
                ButtonYes.SetActive(false);
            }
            RootContainer.RC.DiskApi.makeDiskRequest();
        });
    }
    /// <summary>
    /// Stores the class id and loads the brand with useclass "0" and that id, which leads to the
    /// body list built from Models.
    /// </summary>
    private void SetupClassButtonHandler(ClassButton button, int mark, int id)
    {
        button.SetClickHandler(() =>
        {
            onBrandsList = false;
            for (int i = 0; i < brands.Length; i++)
            {
                if (brands[i].id == mark.ToString())
                {
                    break;
                }
            }
            CurrentClassId = id;
            StartCoroutine(LoadModelBodiesWithoutModelIdAndCreateButtons(mark, "0", id));
        });
    }

    /// <summary>
    /// Needs a stored choice, which exists only when the confirm button was shown. It creates the
    /// loader on the clicked button, starts the download, then fetches the body's brand id and
    /// clears the stored choice.
    /// </summary>
    public void OnPositiveMBClick()
    {

        loadingImg = Instantiate(loader);
            PlayerPrefs.SetInt("CurrentCarId", CurrentBrand);
        // The video call runs on every confirmation. The counter keeps rising until, in Release
        // mode with ads on, it equals AdsInterval and goes back to 0: with an interval of 3 the
        // fourth confirmation resets it.
        AdSDK.getInstance().video(transform.name);
        if (ApiConfig.Instance.CurrentApiMode == ApiConfig.ApiMode.Release && RootContainer.RC.showAds && RootContainer.RC.SecondAd == RootContainer.RC.AdsInterval)
        {
            Debug.Log(">> SHOW ADS");
            RootContainer.RC.SecondAd = 0;
        }
        else
        {
            RootContainer.RC.SecondAd++;
            Debug.Log(">> NO ADS");
        }

        PlayerPrefs.DeleteKey("Brakes");
        PlayerPrefs.DeleteKey("BrakesColor");
        textProcentLoader = loadingImg.GetComponent<Text>();
        textProcentLoader.enabled = false;
        // The loader becomes a child of the clicked button and sits at its centre; its percentage
        // text starts disabled.
        loadingImg.transform.parent = savedTransformOfButtonForLoader;
        loadingImg.transform.localPosition = new Vector3(0.0f, 0.0f, 0);
        messageBox.SetActive(false);
        firstTime = false;
        if (PlayerPrefs.HasKey("Brakes"))
        {
            PlayerPrefs.DeleteKey("Brakes");
        }
        LoadBundleModelBodyAndAddToScene(savedKuzovForPositiveUserChoice);
        // Runs while the bundle downloads; its result is stored under "BrandId", which Start reads
        // into CurrentBrand.
        StartCoroutine(GetKuzovs(savedKuzovForPositiveUserChoice.id.ToString()));
        savedKuzovForPositiveUserChoice = null;
        savedTransformOfButtonForLoader = null;
    }
    //CarsData.kuzovs
    public IEnumerator GetKuzovs(string id)
    {
        bool isCached = false;
        ApiRequest<CarKuzovClient> request = ApiFactory.GetKuzov(out isCached, id);
        yield return request.MakeRequest();
        Debug.Log("8888888888888888888888888888888888888888 " + JsonUtility.ToJson(request.Answer));
        PlayerPrefs.SetInt("BrandId", request.Answer.items[0].kuzov.marks_id);
        yield return null;
    }

    /// <summary>
    /// Starts with an empty delegate, so raising it with no subscribers does not throw.
    /// </summary>
    public EventHandler<CarEventArgs> CarInstalled = delegate { };

    /// <summary>
    /// Does something only while the car panel is shown: it hides and resets the brand image, hides
    /// both back buttons, and reloads the brand list.
    /// </summary>
    public void ReturnToMarksList()
    {
        if (CarPanelRoot.activeSelf)
        {
            
            BrandImage.transform.parent.gameObject.SetActive(false);
            BrandImage.color = Color.clear;

            BrandImage.sprite = LoadBrand;
            BackButton.gameObject.SetActive(false);
            BackButtonToClasses.SetActive(false);
            StartCoroutine(LoadMarksAndCreateButtons());
            onBrandsList = true;
        }

    }
    /// <summary>
    /// When the brand request returns no data, nothing changes and the current page stays on
    /// screen. Otherwise it switches to the brands page and rebuilds the buttons only if the list
    /// changed.
    /// </summary>
    private IEnumerator LoadMarksAndCreateButtons()
    {
        bool isCached = false;
        var request = ApiFactory.Marks(out isCached);
        if (!isCached) yield return request.MakeRequest();

        if (request.Data == null)
            yield break;
        ClassesOpen = false;
        Page = CurrentPage.Brands;
        BackButton.gameObject.SetActive(false);
        BackButtonToClasses.SetActive(false);
        ModelsFrame.gameObject.SetActive(false);
        BrandsFrame.gameObject.SetActive(true);
        ClassesFrame.gameObject.SetActive(false);
        BrandImage.transform.parent.gameObject.SetActive(false);
        BrandImage.color = Color.clear;

        BrandImage.sprite = LoadBrand;

        // Если загруженные марки не отличаются от тех что уже хранятся ничего не делаем
        bool needRecreate = false;
        // brands - Старые марки
        // requtest.Data - Новые марки которые мы загрузили
        // если их нет или количество отличается то пересоздаём
        if (brands == null || brands.Length != request.Data.Length)
        {
            needRecreate = true;
        }
        else
        {
            // А если длинна совпала то проверяем все заголовки на совпадение с кешем
            for (int i = 0; i < brands.Length; ++i)
            {
                if (brands[i].udate != request.Data[i].udate || brands[i].id != request.Data[i].id)
                {
                    needRecreate = true;
                    break;
                }
            }
        }

        // Записываем новые марки
        brands = request.Data;

        // И если нужно то пересоздаём
        if(needRecreate)
        {
            // Stops a build still in progress so that it does not keep adding buttons after a new
            // build clears the frame.
            if (brandsCoroutine != null)
            {
                StopCoroutine(brandsCoroutine);
            }

            // Waits for the whole build to finish, so the handle is cleared only once every button
            // exists.
            yield return brandsCoroutine = StartCoroutine(CreateButtonsMarksAndAddThemToScene());
            brandsCoroutine = null;
        }
    }
    /// <summary>
    /// Stores the mark's model bodies and sets CurrentBrand to the index of the brand with that id;
    /// if no brand matches, CurrentBrand keeps its old value.
    /// </summary>
    private IEnumerator GetModelBodies(int markId)
    {
        bool isCached = false;
        var request = ApiFactory.GensByMarkList(markId, out isCached);
        if (!isCached) yield return request.MakeRequest();

        if (request.Data == null)
            yield break;
        modelBodies = request.Data;
        for (int i = 0; i < brands.Length; i++)
        {
            if (brands[i].id == markId.ToString())
            {
                CurrentBrand = i;
                break;
            }
        }
    }

    /// <summary>
    /// Runs GetModelBodies alongside its own identical request, stores the bodies and brand index,
    /// and then loads the model list for Brand. It then builds either the class page (useclass
    /// other than "0") or the body list, and loads the brand logo only after that build has
    /// finished.
    /// </summary>
    private IEnumerator LoadModelBodiesWithoutModelIdAndCreateButtons(int markId, string useclass = "0", int id = 0)
    {
        BrandImage.transform.parent.gameObject.SetActive(true);
        StartCoroutine(GetModelBodies(markId));
        bool isCached = false;
        var request = ApiFactory.GensByMarkList(markId, out isCached);
        if (!isCached)
            yield return request.MakeRequest();

        if (request.Data == null)
            yield break;

            modelBodies = request.Data;
        for (int i = 0; i < brands.Length; i++)
        {
            if(brands[i].id == markId.ToString())
            {
                CurrentBrand = i;
                break;
            }
        }
        bool modelsCached = false;
        var modelsRequest = ApiFactory.Models(Brand, out modelsCached);
        if (!modelsCached)
            yield return modelsRequest.MakeRequest();

        // When the model list fails to load, this coroutine restarts itself a second later with the
        // same arguments, and it retries for as long as the request keeps returning no data.
        if (modelsRequest.Data == null)
        {
            yield return new WaitForSeconds(1);
            StartCoroutine(LoadModelBodiesWithoutModelIdAndCreateButtons(markId, useclass, id));
            yield break;
        }
        if (brandModelsCoroutine != null)
        {
            StopCoroutine(brandModelsCoroutine);
        }

        if (useclass == "0")
        {
            yield return brandModelsCoroutine = StartCoroutine(CreateButtonsAllModelBodiesAndAddThemToScene(false, id));
        }
        else
        {

            yield return brandModelsCoroutine = StartCoroutine(CreateButtonsAllModelBodiesAndAddThemToScene(true));
        }

        StartCoroutine(LoadBrandLogo(brands[CurrentBrand].image, brands[CurrentBrand].udate));
        brandModelsCoroutine = null;
    }

    /// <summary>
    /// Makes the image visible again after being cleared, waits for the cached image to load, and
    /// shows its parent only if the body page is still open, so a logo that finishes after the user
    /// went back to the brands page stays hidden.
    /// </summary>
    private IEnumerator LoadBrandLogo(string image, ulong udate)
    {
        BrandImage.color = Color.white;
        BrandImage.GetComponent<ImageCachable>().SetImage(new ResourceObject(image, udate));
        yield return StartCoroutine(BrandImage.GetComponent<ImageCachable>().LoadImage());
        if (page == CurrentPage.Kuzovs)
        {
            BrandImage.transform.parent.gameObject.SetActive(true);
        }

        yield return null;
    }
    public static bool onBrandsList = true;

    public static bool _builder = false;

    /// <summary>
    /// Setting _builder first makes ProceedBundle call carBuilder.BuildOther and keeps InstallCar
    /// from dropping disk values for this load.
    /// </summary>
    public void CarLoad(CarKuzov Kuzov)
    {
        _builder = true;
        LoadBundleModelBodyAndAddToScene(Kuzov);
    }

    /// <summary>
    /// Stores the body's id and parketnik, then starts the bundle download with a callback that
    /// copies progress into procents. Any other event destroys the loader; on Completed it also
    /// saves the body when save is true and reports it to the logic. A null body returns before
    /// doing anything.
    /// </summary>
    public void LoadBundleModelBodyAndAddToScene(CarKuzov kuzov, bool save = true, bool saveCarId = true)
    {
        if (kuzov == null)
            return;
        parketnik = kuzov.parketnik;
        modelId = kuzov.id;
        string url = kuzov.GetBundle();
        var resource = new ResourceObject(url, kuzov.udate);
        bool downloading = BundleDownloader.Single.Download(resource, kuzov, (args) =>
        {
            if (args.Action == BundleDownloadingArgs.EventType.Progress)
            {
                procents = args.Progress;
            }
            else
            {
                Destroy(loadingImg);
                loadingImg = null;
                if (args.Action == BundleDownloadingArgs.EventType.Error)
                    Debug.LogErrorFormat("Unable to load car bundle {0}", args.Error);
                else if (args.Action == BundleDownloadingArgs.EventType.Completed)
                {
                    if (save) PlayerPrefs.SetString("saveCarJson", JsonUtility.ToJson(kuzov));
                    RootContainer.RC.logic.CarKuzovInstalled(kuzov);
                }
            }
        }, this);
        // "ModelId" is written right away, before the download has finished.
        if (saveCarId)
        {
            PlayerPrefs.SetInt("ModelId", modelId);
            PlayerPrefs.Save();
        }
        // When no download starts, the loader is removed at once, since no callback will run to
        // remove it.
        if (!downloading)
        {
            Destroy(loadingImg);
            loadingImg = null;
        }
    }

    /// <summary>
    /// Hands the car to the container. With dropValues set it also resets the disk values (unless a
    /// builder load is running) and sets the part controls' flags; it then loads the brakes stored
    /// under "Brakes" when they parse, and it returns true in every case.
    /// </summary>
    public static bool InstallCar(GameObject carObject, AssetBundle bundle, bool dropValues = false)
    {
        RootContainer.RC.carContainer.InstallCar(carObject, bundle, dropValues);
        if (dropValues)
        {
            if (!_builder)
                RootContainer.RC.instalDisks.DropCarValues();

            RootContainer.RC.spoilerControl.flag = true;
            RootContainer.RC.doorsControl.flag = true;
            RootContainer.RC.allControl.flag = true;
            RootContainer.RC.hoodControl.flag = true;
        }
        if (PlayerPrefs.HasKey("Brakes"))
        {
            if (JsonUtility.FromJson<GarageApiAnswers.TuningBrakes>(PlayerPrefs.GetString("Brakes")) != null)
                RootContainer.RC.BrakesPanel.LoadBundleModelBodyAndAddToScene(JsonUtility.FromJson<GarageApiAnswers.TuningBrakes>(PlayerPrefs.GetString("Brakes")), true);
        }
        return true;
    }

    /// <summary>
    /// The key is joined to persistentDataPath with no separator, so "/car.txt" lands inside the
    /// folder while "car.txt" is added to the folder name. CreateText overwrites any existing file,
    /// and WriteLine adds a line ending after the text.
    /// </summary>
    public static void Save(string key, string text)
    {
        StreamWriter sw = File.CreateText(Application.persistentDataPath + key);  
        sw.WriteLine("" + text);
        sw.Close();
    }

    /// <summary>
    /// File.ReadAllText throws when the file is missing, so check with Has first.
    /// </summary>
    public static string Get(string key)
    {
        return File.ReadAllText(Application.persistentDataPath + key);
    }



    public static bool Has(string key)
    { 
        return File.Exists(Application.persistentDataPath + key);
    }

    /// <summary>
    /// File.Delete does not throw when the file does not exist.
    /// </summary>
    public static void Delete(string key)
    {
        File.Delete(Application.persistentDataPath + key);
    }
    
    /// <summary>
    /// Ignores every event except Completed. It loads the asset named after the bundle
    /// asynchronously, installs it with dropValues = !firstTime, and raises CarInstalled even when
    /// the extra object is not a CarKuzov.
    /// </summary>
    public IEnumerator ProceedBundle(BundleDownloadingArgs args)
    {
        if (args.Action != BundleDownloadingArgs.EventType.Completed)
        {
            yield break;
        }
        var bundle = args.Bundle;
        var bundleName = args.BundleName;
        if(bundle == null)
        {
            Debug.LogErrorFormat("Null bundle");
            args = null;
            yield break;
        }

        var carAsset = bundle.LoadAssetAsync(bundleName, typeof(GameObject));
        yield return carAsset;

        GameObject carObject = carAsset.asset as GameObject;

        InstallCar(carObject, bundle, !firstTime);
        CarKuzov kuzov = args.Extra as CarKuzov;
        CarInstalled(this, new CarEventArgs() { MyKuzov = kuzov });

        if (kuzov != null)
        {
            var oemWheelData = kuzov.OEMWheel;
            // Installs the body's OEM wheel only for a car the user chose; a car restored at start
            // (FirstTime) keeps the saved disk.
            if (oemWheelData != null && oemWheelData.isValid() && !kuzov.FirstTime)
            {
                apiDisk.CarDisk OEM = new apiDisk.CarDisk();
                OEM.id = oemWheelData.OEM_wheel_id;
                OEM.bundle = oemWheelData.bundleOEM;
                OEM.bundleAndr = oemWheelData.bundleOEMAndr;
                OEM.udate = oemWheelData.GetOEMWheelUdate();
                OEM.minD = oemWheelData.OEM_wheel_minD;
                OEM.maxD = oemWheelData.OEM_wheel_maxD;
                OEM.isFake = true;
                OEM.NoSize = kuzov.FirstTime;
                OEM.mader_name = "none";
                PlayerPrefs.SetString("saveDiskJson", JsonUtility.ToJson(OEM));
                // The size is the diameter midpoint minus 15: minD 16 and maxD 20 give 18 - 15 =
                // 3; integer division drops any fraction, so 16 and 19 also give 2.
                int size = (OEM.maxD + OEM.minD) / 2 - 15;
                PlayerPrefs.SetInt("intKeyDisk", size);
                RootContainer.RC.DiskApi.LoadAndInstallOEM(OEM);
            }
            else
            {
                apiDisk.CarDisk disk = null;
                if (PlayerPrefs.HasKey("saveDiskJson"))
                {
                    disk = JsonUtility.FromJson<apiDisk.CarDisk>(PlayerPrefs.GetString("saveDiskJson"));
                }
                // Only the "intKeyDisk" size is written from this branch; the changed disk object
                // stays local.
                if (disk != null) {
                    disk.bundle = oemWheelData.bundleOEM;
                    disk.bundleAndr = oemWheelData.bundleOEMAndr;
                    disk.udate = oemWheelData.GetOEMWheelUdate();
                    disk.minD = oemWheelData.OEM_wheel_minD;
                    disk.maxD = oemWheelData.OEM_wheel_maxD;
                    disk.isFake = true;
                    disk.NoSize = kuzov.FirstTime;

                    int size = (disk.maxD + disk.minD) / 2 - 15;
                    PlayerPrefs.SetInt("intKeyDisk", size);
                }
            }
            PlayerPrefs.Save();
        }
        else
        {
            Debug.LogErrorFormat("Bad kuzov for OEM");
        }
        carAsset = null;
        bundle = null;
        bundleName = null;
        args = null;

        PlayerPrefs.SetInt("ModelId", modelId);
        PlayerPrefs.Save();

        // _builder is set only by CarLoad. It picks whether the builder rebuilds the rest of the
        // car or, for a car the user chose (not one restored at start), the camber is reset to 0;
        // it is always cleared at the end of this method.
        if (_builder)
        {
            // The empty catch makes sure an exception in BuildOther does not skip the reset of
            // _builder below.
            try
            {
                carBuilder.BuildOther();
            }
            catch { }
        }
        else if (!firstTime)
        {
            RootContainer.RC.instalDisks.razval.value = 0;
            PlayerPrefs.SetFloat("saveRazval", 0);
        }

        _builder = false;
    }
    
    public StatedButton stButton;
    public UnityEvent stButtonEvent;
    /// <summary>
    /// Invokes the event only while the stated button's CurrentState is true.
    /// </summary>
    public void BackToTheRoots()
    {
        if (stButton.CurrentState)
            stButtonEvent.Invoke();
    }

    private void EnablePanel()
    {

    }

}
