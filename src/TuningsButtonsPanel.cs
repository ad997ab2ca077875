/*
 * Builds and drives the body-kit picker: it fetches all kits and maker lists through ApiFactory,
 * shows brand buttons, then maker or kit buttons in TuningModelsFrame, and filters whichever list
 * is shown as the search text changes. Clicking a kit replaces its button with a config panel and
 * opens a message box. Confirming downloads the kit's asset bundle with BundleDownloader, writes
 * the chosen car and wheel to PlayerPrefs and installs the car through CarsButtonsPanel. The
 * coroutines share state: brands, brandTunings, TuningAll, lastBrand, SelectedBrand,
 * newSelectedBrand, isAllTuning and TuningPage. GetAllTuning must fill TuningAll before any kit
 * lookup or saved-car list, and CreateTuningConfigAndAddItToScene must run before
 * OnPositiveMBClick.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using static apiDisk;
using UnityEngine.Events;
using System.Collections.Generic;
using Assets.Scripts.Pelvavik.UI;
using DG.Tweening;
using UI.Garage;

/// <summary>
/// Implements IBundleDownloaded and passes itself to BundleDownloader.Single.Download, so
/// ProceedBundle receives the download results as BundleDownloadingArgs.
/// </summary>
public class TuningsButtonsPanel : MonoBehaviour, IBundleDownloaded
{
    public CarBuilder carBuilder;
    /// <summary>
    /// Tells FindPanel_RequestChanged which filter to run: 0 brand buttons in Page1, 1 kits for the
    /// saved body, 2 maker buttons in Page2, 3 one maker's kits. Each list builder sets it when it
    /// runs.
    /// </summary>
    public int TuningPage;
    public GameObject backButtonToBrands;
    public GameObject backButton;
    /// <summary>
    /// Non-null while a bundle download is running. Kit and maker click handlers return early while
    /// it is set, so a second download cannot start until the callback or a failed start destroys
    /// it.
    /// </summary>
    private GameObject loadingImg;
    public Panel TuningRootPanel;
    public Panel TuningBrandsFrame;
    public Panel TuningModelsFrame;
    public Panel TuningBrandsMiddle;
    /// <summary>
    /// The kit button hidden while a config panel stands in its place. FilterTunings skips it, so a
    /// search cannot bring it back beside its own config panel.
    /// </summary>
    [NonSerialized] public TuningButton restoreTuning;

    /// <summary>
    /// Last kit array returned by ApiFactory.Tunings in LoadBrandTuningsAndCreateButtons2. The
    /// saved-car maker list reads it, so it must be set before listMode 0 runs with isAllTuning
    /// false.
    /// </summary>
    private TuningAerodynamics[] brandTunings;
    /// <summary>
    /// Brand list behind the brand buttons. SetupBrandListener reads brands[i] when a button is
    /// clicked, so button order must match array order.
    /// </summary>
    private TuningBrand[] brands;
    /// <summary>
    /// Brand buttons built by CreateButtonsBrandsAndAddThemToScene and searched by FilterBrands2.
    /// </summary>
    public List<TuningBrandButton> Page1 = new List<TuningBrandButton>();
    /// <summary>
    /// Maker buttons from listMode 0. They are TuningButtons that carry a TuningBrand2 in
    /// NestedObject, and FilterBrands searches them.
    /// </summary>
    public List<TuningButton> Page2 = new List<TuningButton>();

    /// <summary>
    /// One kit record, serialised with JsonUtility. The rest of the panel treats kuzovs[0] as the
    /// kit's own body, so every kit used here needs at least one Kuzov.
    /// </summary>
    [Serializable]
    public class TuningAerodynamics
    {
        public int id;
        public int topic_id;
        public int brand_id;
        public string brand_name;
        public string artikul;
        public string title;
        public string description;
        public string bundle;
        public string bundleAndr;
        public bool parketnik;
        public bool interior;
        public ulong udate;
        public List<Kuzov> kuzovs;
        public JsonImage image;
        public OemWheelStruct OEMWheel;
        public SalonData Salon;

        /// <summary>
        /// Picks the bundle path for the running platform: bundleAndr on Android, bundle on every
        /// other platform. Both the download resource and the null check before showing the message
        /// box use this value.
        /// </summary>
        public string GetBundle()
        {
            RuntimePlatform runtimePlatform = Application.platform;
            switch (runtimePlatform)
            {
                case RuntimePlatform.Android:
                    return bundleAndr;
                default:
                    return bundle;
            }
        }
    }

    [Serializable]
    public class Kuzov
    {
        public int marka_id;
        public int model_id;
        public int kuzov_id;
    }

    /// <summary>
    /// Brand record from ApiFactory.TuningBrands. LoadBrandsAndCreateButtons compares id and udate
    /// by position to decide whether to rebuild the buttons.
    /// </summary>
    [Serializable]
    public class TuningBrand
    {
        public string id;
        public string name;
        public string image;
        public string udate;
        public string useclass;
        public string title;
        public JsonImage Image;
        public string cnt;
    }

    /// <summary>
    /// Maker record from TuningBrands2 and BrandsForMarkaId. Unlike TuningBrand, its image is a
    /// JsonImage with its own src and udate.
    /// </summary>
    [Serializable]
    public class TuningBrand2
    {
        public string id;
        public string name;
        public string udate;
        public string useclass;
        public string title;
        public JsonImage image;
        public string cnt;
    }

    public CurrentPage Page
    {
        get { return page; }
        // Changing the page also clears the search request, so each page switch starts unfiltered.
        protected set
        {
            page = value;
            DropFilter();
        }
    }

    private CurrentPage page = CurrentPage.Brands;
    /// <summary>
    /// Kit buttons now in TuningModelsFrame. It is cleared together with the frame's children
    /// before each rebuild, so FilterTunings only sees live buttons.
    /// </summary>
    private List<TuningButton> TuningButtons = new List<TuningButton>();
    private List<TuningBrandButton> BrandButtons = new List<TuningBrandButton>();
    public bool isAllTuning = true;
    /// <summary>
    /// Maker ids already listed by the all-kits maker list, used to skip duplicates. It starts with
    /// 30 slots.
    /// </summary>
    public String[] lastBrand2 = new string[30];
    /// <summary>
    /// Same duplicate guard for the saved-car maker list. That list fills it from slot 0.
    /// </summary>
    public String[] lastBrand3 = new string[30];
    /// <summary>
    /// Image source of the last clicked maker, shown as the logo on that maker's kit list.
    /// </summary>
    private string brandImage = String.Empty;
    private string brandImageUdate = String.Empty;
    /// <summary>
    /// Maker id string stored by a maker click. listMode 2 parses it with TryParse, so text that is
    /// not a number becomes maker 0.
    /// </summary>
    public string newSelectedBrand = String.Empty;

    /// <summary>
    /// Starts the kit fetch at once. Activating either frame sets Page to match it and reapplies
    /// the current mode, which on the brands page reloads the brand list.
    /// </summary>
    private void Awake()
    {
        StartCoroutine(GetAllTuning());
        TuningBrandsFrame.OnActivated.AddListener(() =>
        {
            Page = CurrentPage.Brands;
            this.OnModeChanged(currentMode, false);
        });
        TuningModelsFrame.OnActivated.AddListener(() =>
        {
            Page = CurrentPage.Tunings;
            this.OnModeChanged(currentMode, false);
        });
    }

    public void GetTuning()
    {
        StartCoroutine(GetAllTuning());
    }

    /// <summary>
    /// Fetches the full kit list, then the TuningBrands2 list for id 0, and waits on a request only
    /// when ApiFactory reports no cached copy. If either answer is null it starts a fresh copy of
    /// itself, so it keeps retrying until both answers arrive.
    /// </summary>
    public IEnumerator GetAllTuning()
    {
        bool isCached = false;
        var request = ApiFactory.TuningAll(out isCached);
        if (!isCached)
        {
            yield return request.MakeRequest();
        }

        TuningAll = request.Data;
        // Both fields are set to the same array reference.
        TuningAll2 = request.Data;
        ApiRequest<TuningBrand2> request2 = ApiFactory.TuningBrands2(0, out isCached);
        if (!isCached)
        {
            yield return request2.MakeRequest();
        }

        BrandsAll = request2.Data;
        // A null answer means that request failed. The retry starts in a new coroutine and this
        // one ends after one more frame.
        if (request.Answer == null || request2.Answer == null)
        {
            StartCoroutine(GetAllTuning());
            yield return null;
        }
    }

    /// <summary>
    /// Full kit list, null until the first GetAllTuning finishes. OnEnable restarts the fetch while
    /// it is still null, and GetTuningJson and the saved-body kit list scan it.
    /// </summary>
    public TuningAerodynamics[] TuningAll;
    public TuningBrand2[] BrandsAll;
    /// <summary>
    /// Brand id chosen on the brands page, reset to 0 by ViewAllTuning. The maker and kit requests
    /// pass it to ApiFactory.
    /// </summary>
    public int SelectedBrand = 0;
    public TuningAerodynamics[] TuningAll2;

    /// <summary>
    /// Caches the two mode buttons' Image components, which ViewAllTuning, ViewCurrentTuning and
    /// ChangeMode recolour. The static boolBodyKit is true until a brand is clicked; while it is,
    /// startup switches to Custom mode with the all-cars button highlighted.
    /// </summary>
    private void Start()
    {
        AllCarsButtonImg = AllCarsButton.GetComponent<Image>();
        SelectedCarsButtonImg = SelectedCarsButton.GetComponent<Image>();
        ModeSwitchPanel.EnableCustom.AddListener(Mode => this.OnModeChanged(Mode, false));
        if (boolBodyKit)
        {
            restoreTuning = null;
            this.OnModeChanged(COEM.Custom);
            AllCarsButtonImg.color = EnableButtonColor;
            SelectedCarsButtonImg.color = DisableButtonColor;
        }
    }

    /// <summary>
    /// Reapplies the stored mode first. Then the brands page clears the root panel, the kits page
    /// is left as it is, and the None page loads the brands.
    /// </summary>
    public void EnablePanel()
    {
        this.OnModeChanged(currentMode, false);
        switch (Page)
        {
            case CurrentPage.Brands:
                TuningRootPanel.Clear();
                break;
            case CurrentPage.Tunings:
                break;
            default:
                StartCoroutine(LoadBrandsAndCreateButtons());
                break;
        }
    }

    /// <summary>
    /// Forces a full garbage collection on every enable. It then fetches kits if they are missing,
    /// subscribes to search changes, clears any old request and refreshes the panel. OnDisable
    /// undoes the subscription, so a hidden panel does not react to searches.
    /// </summary>
    private void OnEnable()
    {
        GC.Collect();
        if (TuningAll == null)
        {
            StartCoroutine(GetAllTuning());
        }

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

    private void FindPanel_RequestChanged(object sender, SearchEvent e)
    {
        // Maps the list now shown to its filter. Kit lists (1 and 3) share FilterTunings, while
        // brand and maker lists each use their own filter.
        switch (TuningPage)
        {
            case 0:
                FilterBrands2(e.Request);
                break;
            case 1:
                FilterTunings(e.Request);
                break;
            case 2:
                FilterBrands(e.Request);
                break;
            case 3:
                FilterTunings(e.Request);
                break;
        }
    }

    /// <summary>
    /// Shows only maker buttons whose title contains the request, ignoring case; an empty request
    /// shows them all. Buttons that do not carry a TuningBrand2 keep their current visibility.
    /// </summary>
    private void FilterBrands(string request)
    {
        bool isEmptyRequest = string.IsNullOrEmpty(request);
        request = request.ToLower();
        foreach (var button in Page2)
        {

            if (isEmptyRequest)
            {
                button.gameObject.SetActive(true);
                continue;
            }

            var maker = button.NestedObject as TuningBrand2;
            if (maker == null) continue;
            button.gameObject.SetActive(maker.title.ToLower().IndexOf(request) >= 0);
        }

        // Turns the frame off and on, then moves the horizontal scroll position by 0.1 and back.
        // For example, 0.4 goes to 0.5 and back to 0.4. The final position is unchanged, but the
        // ScrollRect receives new assignments after its children changed.
        TuningModelsFrame.gameObject.SetActive(false);
        TuningModelsFrame.gameObject.SetActive(true);
        var x = TuningModelsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition;
        TuningModelsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = x + 0.1f;
        TuningModelsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = x;
    }

    /// <summary>
    /// Same filter as FilterBrands, but over the brand buttons in Page1, matching on the brand's
    /// name instead of a title.
    /// </summary>
    private void FilterBrands2(string request)
    {
        bool isEmptyRequest = string.IsNullOrEmpty(request);
        request = request.ToLower();
        foreach (var button in Page1)
        {

            if (isEmptyRequest)
            {
                button.gameObject.SetActive(true);
                continue;
            }

            var brand = button.NestedObject as TuningBrand;
            if (brand == null) continue;
            button.gameObject.SetActive(brand.name.ToLower().IndexOf(request) >= 0);
        }

        TuningBrandsFrame.gameObject.SetActive(false);
        TuningBrandsFrame.gameObject.SetActive(true);
        var x = TuningBrandsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition;
        TuningBrandsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = x + 0.1f;
        TuningBrandsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = x;
    }

    /// <summary>
    /// Matches kit titles the same way as FilterBrands, always leaving restoreTuning hidden.
    /// </summary>
    private void FilterTunings(string request)
    {
        request = request.ToLower();

        bool isEmptyRequest = string.IsNullOrEmpty(request);

        for (int i = 0; i < TuningButtons.Count; i++)
        {
            TuningButton button = TuningButtons[i];

            if (button == restoreTuning)
            {
                continue;
            }

            if (isEmptyRequest)
            {
                button.gameObject.SetActive(true);
                continue;
            }

            TuningAerodynamics tuning = button.NestedObject as TuningAerodynamics;
            if (tuning == null) continue;
            button.gameObject.SetActive(tuning.title.ToLower().IndexOf(request) >= 0);
        }

        TuningModelsFrame.gameObject.SetActive(false);
        TuningModelsFrame.gameObject.SetActive(true);
        var x = TuningModelsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition;
        TuningModelsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = x + 0.1f;
        TuningModelsFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = x;
    }

    /// <summary>
    /// Stores the mode that CarsButtonsPanel.GetKuzov uses for later brand requests. On the brands
    /// page it also reloads the brand list and shows the brands frame.
    /// </summary>
    public void OnModeChanged(COEM Mode, bool force = false)
    {
        currentMode = Mode;
        switch (Page)
        {
            case CurrentPage.Brands:
                StartCoroutine(LoadBrandsAndCreateButtons());
                TuningBrandsFrame.gameObject.SetActive(true);
                break;

            case CurrentPage.Tunings:
                try
                {
                    int id = Convert.ToInt32(lastBrand.id);
                }
                catch (Exception e)
                {
                }

                break;
        }
    }

    /// <summary>
    /// Works only while MainPanel is active. It destroys the kit buttons, returns to the all-kits
    /// state with no selected brand, reloads the brands and switches to Custom mode. If Page is
    /// already Brands, OnModeChanged starts a second brand load as well.
    /// </summary>
    public void ViewAllTuning()
    {
        if (MainPanel.activeSelf)
        {
            foreach (Transform child in TuningModelsFrame.transform)
            {
                Destroy(child.gameObject);
            }

            TuningButtons.Clear();
            isAllTuning = true;
            SelectedBrand = 0;
            TuningPage = 0;
            StartCoroutine(LoadBrandsAndCreateButtons());
            this.OnModeChanged(COEM.Custom, true);
            AllCarsButtonImg.color = EnableButtonColor;
            SelectedCarsButtonImg.color = DisableButtonColor;
            TuningBrandsFrame.gameObject.SetActive(true);
            TuningModelsFrame.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows only makers with kits for the saved car. isAllTuning is cleared before the load so
    /// listMode 0 takes its saved-car branch, and the brandId of -2 selects listMode 0.
    /// </summary>
    public void ViewCurrentTuning()
    {
        isAllTuning = false;
        StartCoroutine(LoadBrandTuningsAndCreateButtons2(-2, false));
        this.OnModeChanged(COEM.OEM, true);
        SelectedCarsButtonImg.color = EnableButtonColor;
        AllCarsButtonImg.color = DisableButtonColor;
        TuningBrandsFrame.gameObject.SetActive(false);
        TuningModelsFrame.gameObject.SetActive(true);
    }

    /// <summary>
    /// true selects Custom mode with the all-cars button highlighted, false selects OEM with the
    /// selected-cars button highlighted.
    /// </summary>
    public void ChangeMode(bool Mode)
    {
        if (Mode)
        {
            this.OnModeChanged(COEM.Custom, true);
            AllCarsButtonImg.color = EnableButtonColor;
            SelectedCarsButtonImg.color = DisableButtonColor;
        }
        else
        {
            this.OnModeChanged(COEM.OEM, true);
            SelectedCarsButtonImg.color = EnableButtonColor;
            AllCarsButtonImg.color = DisableButtonColor;
        }
    }

    /// <summary>
    /// Ignores events without a body. Otherwise it stores the body id under "Current" and enables
    /// the tint slider only for bodies with an interior: slider value 0 when enabled, 1 when not.
    /// </summary>
    public void CarInstalled(object caller, CarEventArgs args)
    {
        if (args == null || args.MyKuzov == null)
        {
            return;
        }

        PlayerPrefs.SetInt("Current", args.MyKuzov.id);

        bool tonirovka = (args.MyKuzov.interior);
        var tintSlider = RootContainer.RC.carContainer.sliderTonirovo4ka;
        if (tintSlider != null)
        {
            tintSlider.interactable = tonirovka;
            tintSlider.value = tonirovka ? 0 : 1;
        }
    }

    /// <summary>
    /// Shows download progress as a whole percentage, so 57.8 shows "57%". The text only exists
    /// after OnPositiveMBClick creates the loader, and it reads as false once the loader is
    /// destroyed.
    /// </summary>
    private void Update()
    {
        if (textProcentLoader)
        {
            textProcentLoader.text = Mathf.FloorToInt(procents).ToString() + "%";
        }
    }

    /// <summary>
    /// Written by the download progress callback.
    /// </summary>
    public float procents = 0.0f;

    private Text textProcentLoader;

    /// <summary>
    /// Brand page loader: it shows the mode buttons, hides the brand logo and requests the brands
    /// for the body of the current mode. On a null result it logs and stops, with the brands frame
    /// already shown and the buttons left as they were.
    /// </summary>
    private IEnumerator LoadBrandsAndCreateButtons(int loadBrands = 0)
    {
        TuningPage = 0;
        AllCarsButton.SetActive(true);
        SelectedCarsButton.SetActive(true);
        BrandImage.transform.parent.gameObject.SetActive(false);
        BrandImage.sprite = LoadBrand;
        BrandImage.color = Color.clear;
        var kuzov = CarsButtonsPanel.GetKuzov(currentMode);

        TuningBrandsFrame.gameObject.SetActive(true);
        TuningModelsFrame.gameObject.SetActive(false);
        bool isCached = false;
        var request = ApiFactory.TuningBrands(kuzov, out isCached);
        if (!isCached)
        {
            yield return request.MakeRequest();
        }

        if (request.Data == null)
        {
            Debug.LogErrorFormat("Unable to get tuning brands for {0}",
                CarsButtonsPanel.modelId);
            yield break;
        }

        Page = CurrentPage.Brands;
        TuningRootPanel.EnablePanel(TuningBrandsFrame);

        bool needRecreate = false;

        // A rebuild is needed when the length differs or when any entry's id or udate differs at
        // the same index. For example, old [A,B] and new [B,A] rebuild even though the set is the
        // same.
        if (brands == null || brands.Length != request.Data.Length)
        {
            needRecreate = true;
        }
        else
        {
            for (int i = 0; i < brands.Length; i++)
            {
                if (brands[i].udate != request.Data[i].udate ||
                    brands[i].id != request.Data[i].id)
                {
                    needRecreate = true;
                    break;
                }
            }
        }

        // The new array is stored even without a rebuild. Equal ids at every index keep each
        // button's index pointing at the right brand.
        brands = request.Data;

        if (needRecreate)
        {
            // A build still running is stopped first so two builds do not add buttons to the same
            // frame. The loader waits for the new build and then drops its handle.
            if (brandsCoroutine != null)
            {
                StopCoroutine(brandsCoroutine);
            }

            yield return brandsCoroutine = StartCoroutine(CreateButtonsBrandsAndAddThemToScene());
            brandsCoroutine = null;
        }
    }

    private IEnumerator LoadBrandsAndCreateButtons2(int brandid = 0)
    {
        AllCarsButton.SetActive(false);
        SelectedCarsButton.SetActive(false);
        BrandImage.transform.parent.gameObject.SetActive(true);
        BrandImage.sprite = LoadBrand;
        BrandImage.color = Color.clear;
        backButton.SetActive(true);
        var kuzov = CarsButtonsPanel.GetKuzov(currentMode);

        TuningBrandsFrame.gameObject.SetActive(true);
        TuningModelsFrame.gameObject.SetActive(false);
        TuningBrandsMiddle.gameObject.SetActive(false);
        bool isCached = false;
        var request = ApiFactory.TuningBrands2(0, out isCached);
        if (!isCached)
        {
            yield return request.MakeRequest();
        }

        if (request.Data == null)
        {
            Debug.LogErrorFormat("Unable to get tuning brands for {0}",
                CarsButtonsPanel.modelId);
            yield break;
        }

        Page = CurrentPage.Brands;
        TuningRootPanel.EnablePanel(TuningBrandsFrame);

        bool needRecreate = false;

        if (brands == null || brands.Length != request.Data.Length)
        {
            needRecreate = true;
        }
        else
        {
            for (int i = 0; i < brands.Length; i++)
            {
                if (brands[i].udate != request.Data[i].udate ||
                    brands[i].id != request.Data[i].id)
                {
                    needRecreate = true;
                    break;
                }
            }
        }

        if (needRecreate)
        {
            if (brandsCoroutine2 != null)
            {
                StopCoroutine(brandsCoroutine2);
            }

            yield return null;
            yield return brandsCoroutine2 = StartCoroutine(CreateButtonsBrandsAndAddThemToScene2());
            brandsCoroutine2 = null;
        }
    }

    /// <summary>
    /// Handle of the running brand-button build, kept so a later rebuild can stop it.
    /// </summary>
    private Coroutine brandsCoroutine;
    private Coroutine brandsCoroutine2;

    private IEnumerator CreateButtonsBrandsAndAddThemToScene2()
    {
        restoreTuning = null;
        foreach (Transform child in TuningBrandsFrame.transform)
        {
            Destroy(child.gameObject);
        }

        BrandButtons.Clear();

        Transform framePanel = TuningBrandsFrame.transform;

        for (int i = 0; i < brands.Length; i++)
        {
            TuningBrand brand = brands[i];

            TuningBrandButton button = Instantiate(tuningBrandButtonPrefab);

            button.NestedObject = brand;

            button.transform.SetParent(framePanel);
            button.name = buttonNamePrefix + i;
            button.MyRect.localScale = new Vector3(1, 1, 1);
            button.image = brand.image;
            button.udate = brand.udate;
            button.bounds = ButtonsMaskFrame;
            button.SetImage(new ResourceObject(brand.image, brand.udate));
            StartCoroutine(button.LoadImage());
            SetupBrandListener(button, i);
            BrandButtons.Add(button);
            yield return null;
        }
    }

    /// <summary>
    /// Replaces the brand buttons, creating one per frame. A Resources sprite at
    /// "Logos/&lt;name&gt;" is shown directly with MenuButton disabled; otherwise the button loads
    /// the brand's cached remote image.
    /// </summary>
    private IEnumerator CreateButtonsBrandsAndAddThemToScene()
    {
        // The old kit config and its hidden button belong to a list that is being discarded, so
        // restoreTuning is cleared.
        restoreTuning = null;
        foreach (Transform child in TuningBrandsFrame.transform)
        {
            Destroy(child.gameObject);
        }

        Debug.Log("888888888888888");
        Page1.Clear();

        Transform framePanel = TuningBrandsFrame.transform;

        for (int i = 0; i < brands.Length; i++)
        {
            TuningBrand brand = brands[i];

            TuningBrandButton button = Instantiate(tuningBrandButtonPrefab);

            button.NestedObject = brand;

            button.transform.SetParent(framePanel);
            button.name = buttonNamePrefix + i;
            button.MyRect.localScale = new Vector3(1, 1, 1);
            button.bounds = ButtonsMaskFrame;
            button.image = brand.image;
            button.udate = brand.udate;
            Sprite newSprite = Resources.Load<Sprite>("Logos/" + brand.name);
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

            SetupBrandListener(button, i);
            Page1.Add(button);
            yield return null;
        }
    }

    /// <summary>
    /// The click reads brands[i] at click time, not at build time. It clears boolBodyKit so Start
    /// no longer forces Custom mode, copies the clicked logo to the object named
    /// ImageTuningBrandLogo when present, and loads that brand's makers.
    /// </summary>
    private void SetupBrandListener(TuningBrandButton button, int i)
    {
        button.SetClickHandler(() =>
        {
            boolBodyKit = false;
            backButton.SetActive(true);

            GameObject imageLogoBrand = GameObject.Find(imageLogoBrandName);
            if (imageLogoBrand != null)
            {
                Image imageLogoBrandImage =
                    imageLogoBrand.GetComponentInChildren<UnityEngine.UI.Image>();
                if (imageLogoBrandImage != null)
                {
                    imageLogoBrandImage.sprite = button.GetComponentInChildren<UnityEngine.UI.Image>().sprite;
                }
            }

            StartCoroutine(LoadBrandTuningsAndCreateButtons(Convert.ToInt32(brands[i].id)));
        });
    }

    /// <summary>
    /// Finds the kit whose id, as text, equals the given id, and returns "" when none matches. If
    /// several match, the last one decides. toTuning returns the raw kit JSON. Otherwise it builds
    /// a saved-car JSON and writes the kit's OEM wheel settings to PlayerPrefs, which needs
    /// OEMWheel, its brandlogo and kuzovs[0] to be present.
    /// </summary>
    public String GetTuningJson(string id, bool diskDiamSet = false, bool toTuning = false)
    {
        string Json = String.Empty;
        foreach (TuningAerodynamics tuningAll in TuningAll)
        {
            if (tuningAll.id.ToString() == id)
            {
                if (toTuning)
                {
                    Json = JsonUtility.ToJson(tuningAll);
                }
                else
                {
                    CarsButtonsPanel.CarKuzov saveCar = new CarsButtonsPanel.CarKuzov();
                    saveCar.name = tuningAll.title;
                    saveCar.bundle = tuningAll.bundle;
                    saveCar.bundleAndr = tuningAll.bundleAndr;
                    saveCar.parketnik = tuningAll.parketnik;
                    saveCar.udate = tuningAll.udate.ToString();
                    saveCar.interior = tuningAll.interior;
                    saveCar.Salon = tuningAll.Salon;
                    saveCar.id = tuningAll.kuzovs[0].kuzov_id;
                    saveCar.tuningId = tuningAll.id;
                    saveCar.isTuning = true;
                    saveCar.OEMWheel = tuningAll.OEMWheel;
                    CarDisk saveDisk = new CarDisk();
                    saveDisk.id = tuningAll.OEMWheel.OEM_wheel_id;
                    saveDisk.bundle = tuningAll.OEMWheel.bundleOEM;
                    saveDisk.bundleAndr = tuningAll.OEMWheel.bundleOEMAndr;
                    saveDisk.udate = tuningAll.OEMWheel.GetOEMWheelUdate();
                    saveDisk.minD = tuningAll.OEMWheel.OEM_wheel_minD;
                    saveDisk.maxD = tuningAll.OEMWheel.OEM_wheel_maxD;
                    // Stores the middle rim size minus 15, using integer division. For minD 17 and
                    // maxD 20: 37 / 2 = 18, and 18 - 15 = 3.
                    int savedMiddleDisk = (saveDisk.maxD + saveDisk.minD) / 2 - 15;
                    PlayerPrefs.SetInt("intKeyDisk", savedMiddleDisk);
                    PlayerPrefs.SetString("BrandLogo", tuningAll.OEMWheel.brandlogo.src);
                    PlayerPrefs.SetString("BrandUdate", tuningAll.OEMWheel.brandlogo.udate.ToString());
                    saveDisk.isFake = true;
                    saveDisk.mader_name = "none";
                    PlayerPrefs.SetString("saveDiskJson", JsonUtility.ToJson(saveDisk));
                    Json = JsonUtility.ToJson(saveCar);
                    // Replaces the value above with maxD minus 16, so maxD 20 gives 4.
                    // PlayerPrefs.Save is called only on this path.
                    if (diskDiamSet)
                    {
                        PlayerPrefs.SetInt("intKeyDisk", tuningAll.OEMWheel.OEM_wheel_maxD - 16);
                        PlayerPrefs.Save();
                    }
                }
            }
        }

        return Json;
    }

    /// <summary>
    /// Stores the brand before starting the maker list, because listMode 0 passes SelectedBrand to
    /// BrandsForMarkaId. The list build is not awaited and its handle is cleared at once, so it
    /// cannot be stopped later. lastBrand keeps its old value when no brand id matches.
    /// </summary>
    public IEnumerator LoadBrandTuningsAndCreateButtons(int brandId)
    {
        SelectedBrand = brandId;
        backButton.SetActive(true);
        AllCarsButton.SetActive(false);
        SelectedCarsButton.SetActive(false);
        BrandImage.transform.parent.gameObject.SetActive(true);

        brandTuningsCoroutine = StartCoroutine(CreateButtonsBrandTuningsAndAddThemToScene());
        brandTuningsCoroutine = null;
        foreach (TuningBrand brand in brands)
        {
            if (brand.id == brandId.ToString())
            {
                lastBrand = brand;
            }
        }

        StartCoroutine(LoadBrandLogo(lastBrand.image, lastBrand.udate));
        yield return null;
    }


    /// <summary>
    /// back only rebuilds the maker list. Otherwise it waits a frame and requests kits for the
    /// current mode's body. The request uses SelectedBrand as it stands, and brandId is stored only
    /// after the request returns.
    /// </summary>
    public IEnumerator LoadBrandTuningsAndCreateButtons2(int brandId, bool back = false)
    {
        if (back)
        {
            AllCarsButton.SetActive(false);
            SelectedCarsButton.SetActive(false);
            BrandImage.transform.parent.gameObject.SetActive(true);
            backButton.SetActive(true);
            StartCoroutine(CreateButtonsBrandTuningsAndAddThemToScene());
        }
        else
        {
            yield return null;
            var kuzov = CarsButtonsPanel.GetKuzov(currentMode);

            bool isCached = false;

            var request = ApiFactory.Tunings(out isCached, SelectedBrand, kuzov, 0);
            if (!isCached)
            {
                yield return request.MakeRequest();
            }

            SelectedBrand = brandId;
            if (request.Data == null)
            {
                Debug.LogErrorFormat("Unable to load brand tunings for [BrandId={0}, ModelId={1}]",
                    brandId,
                    CarsButtonsPanel.modelId);
                yield break;
            }

            bool needRecreate = false;

            if (brandTunings == null || brandTunings.Length != request.Data.Length)
            {
                needRecreate = true;
            }
            else
            {
                for (int i = 0; i < brandTunings.Length; i++)
                {
                    if (brandTunings[i].udate != request.Data[i].udate ||
                        brandTunings[i].id != request.Data[i].id)
                    {
                        needRecreate = true;
                        break;
                    }
                }
            }

            // SingleOrDefault gives null when no brand has this id, and throws if more than one
            // does.
            lastBrand = brands.Where(x => x.id == brandId.ToString()).SingleOrDefault();
            brandTunings = request.Data;
            needRecreate = true;
            if (needRecreate)
            {
                if (brandTuningsCoroutine2 != null)
                {
                    StopCoroutine(brandTuningsCoroutine2);
                }

                // -1 shows the kits of the saved body (listMode 1). -2 and every real brand id
                // show the maker list (listMode 0).
                if (brandId == -1)
                {
                    yield return brandTuningsCoroutine2 =
                        StartCoroutine(CreateButtonsBrandTuningsAndAddThemToScene(1));
                }
                else if (brandId == -2)
                {
                    yield return brandTuningsCoroutine2 =
                        StartCoroutine(CreateButtonsBrandTuningsAndAddThemToScene(0));
                }
                else
                {
                    yield return brandTuningsCoroutine2 =
                        StartCoroutine(CreateButtonsBrandTuningsAndAddThemToScene(0));
                }

                brandTuningsCoroutine2 = null;
            }
            else
            {
                TuningRootPanel.EnablePanel(TuningModelsFrame);
            }
        }
    }

    /// <summary>
    /// Points BrandImage at the given image and starts its load, then turns its colour from the
    /// clear value used while loading to white.
    /// </summary>
    private IEnumerator LoadBrandLogo(string image, string udate)
    {
        this.BrandImage.GetComponent<ImageCachable>().SetImage(new ResourceObject(image, udate));
        StartCoroutine(this.BrandImage.GetComponent<ImageCachable>().LoadImage());
        BrandImage.color = Color.white;
        yield return null;
    }


    /// <summary>
    /// Rebuilds the kit list. listMode 1 shows the kits of the saved body, 0 shows makers (all,
    /// or only those with kits for the saved car), and 2 shows one maker's kits. TuningPage records
    /// which list is shown so search runs the matching filter.
    /// </summary>
    private IEnumerator CreateButtonsBrandTuningsAndAddThemToScene(int listMode = 0)
    {
        // Destroyed children stay until the end of the frame, but TuningButtons is cleared at
        // once, so filters only see the new buttons.
        foreach (Transform child in TuningModelsFrame.transform)
        {
            Destroy(child.gameObject);
        }

        TuningButtons.Clear();

        // Slot 0 of lastBrand2 stays empty because the counter is increased before each write; the
        // array grows when a maker does not fit.
        for (int s = 0; s < lastBrand2.Length; s++)
        {
            lastBrand2[s] = string.Empty;
        }

        lastBrand2Index = 0;

        // Lists every kit whose first body matches the body id in the saved car JSON. The button
        // name uses the index into TuningAll.
        if (listMode == 1)
        {
            TuningPage = 1;
            CarsButtonsPanel.CarKuzov kuzov = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson"));
            for (int i = 0; i < TuningAll.Length; i++)
            {
                if (kuzov.id == TuningAll[i].kuzovs[0].kuzov_id)
                {
                    TuningAerodynamics brandTuning = TuningAll[i];

                    TuningButton button = Instantiate(tuningButtonPrefab);

                    button.NestedObject = brandTuning;

                    button.transform.SetParent(TuningModelsFrame.transform);
                    button.name = buttonNamePrefix + i;
                    button.MyRect.localScale = new Vector3(1, 1, 1);
                    button.bounds = ButtonsMaskFrame;
                    button.SetImage(new ResourceObject(brandTuning.image.src, brandTuning.udate));
                    button.image = brandTuning.image.src;
                    button.udate = brandTuning.udate.ToString();
                    SetupTuningListener(button, i);
                    TuningButtons.Add(button);
                    yield return null;
                }
            }
        }
        else if (listMode == 0)
        {
            // Maker list for the selected brand, with duplicate makers dropped through lastBrand2.
            if (isAllTuning)
            {
                Page2.Clear();
                TuningPage = 2;
                bool isCached = false;
                var request = ApiFactory.BrandsForMarkaId(out isCached, SelectedBrand);

                if (!isCached)
                {
                    yield return request.MakeRequest();
                }

                backButton.gameObject.SetActive(true);

                backButtonToBrands.gameObject.SetActive(false);
                // A failed request lists no makers, and the panel is still shown below.
                for (int i = 0; request.Data != null && i < request.Data.Length; i++)
                {
                    bool passBrand = true;
                    foreach (var svBrand in lastBrand2)
                    {
                        if (svBrand != null)
                        {
                            if (svBrand == request.Data[i].id)
                            {
                                passBrand = false;
                            }
                        }
                    }

                    if (passBrand)
                    {
                        // Example: the first new maker raises the counter to 1 and goes in slot 1.
                        // The 29th fills slot 29. The 30th makes the counter 30, which is not
                        // below the length of 30, so the array is resized to 31 first.
                        lastBrand2Index++;
                        if (lastBrand2Index >= lastBrand2.Length) Array.Resize(ref lastBrand2, lastBrand2Index + 1);
                        lastBrand2[lastBrand2Index] = request.Data[i].id;
                        TuningBrand2 brandTuning = request.Data[i];

                        TuningButton button = Instantiate(tuningButtonPrefab);

                        button.NestedObject = brandTuning;

                        button.transform.SetParent(TuningModelsFrame.transform);
                        button.name = buttonNamePrefix + i;
                        button.MyRect.localScale = new Vector3(1, 1, 1);
                        button.bounds = ButtonsMaskFrame;
                        button.SetImage(new ResourceObject(brandTuning.image.src,
                            brandTuning.udate));
                        // Maker buttons hide their first child. Kit buttons in listMode 2 put the
                        // kit title in that child's Text instead.
                        button.transform.GetChild(0).gameObject.SetActive(false);
                        button.image = brandTuning.image.src;
                        button.udate = brandTuning.udate;
                        // Passes the maker id and image so a click opens that maker's kits in
                        // listMode 2.
                        SetupTuningBrandListener2(button, i, request.Data[i].id, brandTuning.image.src);
                        Page2.Add(button);
                        yield return null;
                    }
                }

                // Any exception here, such as lastBrand being null, is ignored and the logo keeps
                // its previous image.
                try
                {
                    StartCoroutine(LoadBrandLogo(lastBrand.image, lastBrand.udate));
                }
                catch
                {
                }
            }
            else
            {
                for (int s = 0; s < lastBrand3.Length; s++)
                {
                    lastBrand3[s] = string.Empty;
                }

                Page2.Clear();
                CarsButtonsPanel.CarKuzov kuzov = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson"));
                TuningPage = 2;
                bool isCached = false;
                var request = ApiFactory.BrandsForMarkaId(out isCached, kuzov.marks_id);

                if (!isCached)
                {
                    yield return request.MakeRequest();
                }

                backButton.gameObject.SetActive(true);

                backButtonToBrands.gameObject.SetActive(false);

                int selBrand = 0;
                foreach (TuningAerodynamics tuningAll in TuningAll)
                {
                    if (kuzov.tuningId == tuningAll.id)
                    {
                        selBrand = tuningAll.brand_id;
                    }
                }

                int last = 0;
                // Walks kits in order and adds each maker the first time one of its kits is seen.
                // For example, kits with brand_id 7, 7, 9 list makers 7 and 9, and last ends at 2.
                // A null request lists nothing.
                for (int i = 0; request.Data != null && i < brandTunings.Length; i++)
                {
                    foreach (var itm in request.Data)
                    {
                        if (itm.id == brandTunings[i].brand_id.ToString())
                        {
                            bool alreadyListed = false;
                            for (int j = 0; j < last; j++)
                            {
                                if (lastBrand3[j] == brandTunings[i].brand_id.ToString())
                                {
                                    alreadyListed = true;
                                }
                            }

                            if (!alreadyListed)
                            {
                                // Grows the array by one when every slot is in use, so a 31st
                                // distinct maker still fits.
                                if (last >= lastBrand3.Length) Array.Resize(ref lastBrand3, last + 1);
                                lastBrand3[last] = brandTunings[i].brand_id.ToString();
                                last++;
                                TuningBrand2 brandTuning = itm;

                                TuningButton button = Instantiate(tuningButtonPrefab);

                                button.NestedObject = brandTuning;

                                button.transform.SetParent(TuningModelsFrame.transform);
                                button.name = buttonNamePrefix + i;
                                button.MyRect.localScale = new Vector3(1, 1, 1);
                                button.bounds = ButtonsMaskFrame;
                                // Uses the maker image's own udate, where the all-kits branch uses
                                // the maker's udate.
                                button.SetImage(new ResourceObject(itm.image.src,
                                    itm.image.udate));
                                button.transform.GetChild(0).gameObject.SetActive(false);
                                button.image = itm.image.src;
                                button.udate = itm.image.udate;
                                SetupTuningBrandListener2(button, i, itm.id, itm.image.src);
                                Page2.Add(button);
                                yield return null;
                            }
                        }
                    }
                }
            }
        }
        else if (listMode == 2)
        {
            Debug.Log("22222222222");
            TuningPage = 3;
            if (isAllTuning)
            {
                backButtonToBrands.GetComponent<Button>().onClick.RemoveAllListeners();
                backButtonToBrands.GetComponent<Button>().onClick.AddListener(() =>
                    StartCoroutine(CreateButtonsBrandTuningsAndAddThemToScene()));
                backButton.gameObject.SetActive(false);
                backButtonToBrands.gameObject.SetActive(true);
                int makerId = 0;
                int.TryParse(newSelectedBrand, out makerId);
                bool isCached = false;
                // Requests the clicked maker's kits for the selected brand, with 0 in the body
                // slot.
                var request = ApiFactory.Tunings(out isCached, makerId, 0, SelectedBrand);
                if (!isCached)
                {
                    yield return request.MakeRequest();
                }

                for (int i = 0; i < request.Data.Length; i++)
                {
                    TuningAerodynamics brandTuning = request.Data[i];

                    TuningButton button = Instantiate(tuningButtonPrefab);

                    button.NestedObject = brandTuning;

                    button.transform.SetParent(TuningModelsFrame.transform);
                    button.name = buttonNamePrefix + i;
                    button.MyRect.localScale = new Vector3(1, 1, 1);
                    button.bounds = ButtonsMaskFrame;
                    button.SetImage(new ResourceObject(brandTuning.image.src, brandTuning.udate));
                    button.image = brandTuning.image.src;
                    button.udate = brandTuning.udate.ToString();
                    button.transform.GetChild(0).gameObject.GetComponent<Text>().text = brandTuning.title;
                    SetupTuningListener(button, i);
                    TuningButtons.Add(button);
                    yield return null;
                }

                // Shows the clicked maker's image as the panel logo.
                StartCoroutine(LoadBrandLogo(brandImage, "11111111"));
            }
            else
            {
                AllCarsButton.SetActive(false);
                SelectedCarsButton.SetActive(false);
                BrandImage.transform.parent.gameObject.SetActive(true);
                backButton.gameObject.SetActive(false);
                backButtonToBrands.gameObject.SetActive(true);
                backButtonToBrands.GetComponent<Button>().onClick.RemoveAllListeners();
                backButtonToBrands.GetComponent<Button>().onClick.AddListener(() =>
                {
                    isAllTuning = false;
                    StartCoroutine(LoadBrandTuningsAndCreateButtons2(-2, false));
                    this.OnModeChanged(COEM.OEM, true);
                    SelectedCarsButtonImg.color = EnableButtonColor;
                    AllCarsButtonImg.color = DisableButtonColor;
                    TuningBrandsFrame.gameObject.SetActive(false);
                    TuningModelsFrame.gameObject.SetActive(true);

                    AllCarsButton.SetActive(true);
                    SelectedCarsButton.SetActive(true);
                    BrandImage.transform.parent.gameObject.SetActive(false);
                });
                int makerId = 0;
                int.TryParse(newSelectedBrand, out makerId);
                bool isCached = false;
                var request = ApiFactory.Tunings(out isCached, makerId, 0, SelectedBrand);
                if (!isCached)
                {
                    yield return request.MakeRequest();
                }

                CarsButtonsPanel.CarKuzov kuzov = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson"));
                for (int i = 0; i < request.Data.Length; i++)
                {
                    // Unlike listMode 1, this checks every body of the kit, not just the first,
                    // against the saved body id.
                    for (int j = 0; j < request.Data[i].kuzovs.Count; j++)
                    {
                        if (kuzov.id == request.Data[i].kuzovs[j].kuzov_id)
                        {
                            TuningAerodynamics brandTuning = request.Data[i];

                            TuningButton button = Instantiate(tuningButtonPrefab);

                            button.NestedObject = brandTuning;

                            button.transform.SetParent(TuningModelsFrame.transform);
                            button.name = buttonNamePrefix + i;
                            button.MyRect.localScale = new Vector3(1, 1, 1);
                            button.bounds = ButtonsMaskFrame;
                            button.SetImage(new ResourceObject(brandTuning.image.src, brandTuning.udate));
                            button.image = brandTuning.image.src;
                            button.udate = brandTuning.udate.ToString();
                            button.transform.GetChild(0).gameObject.GetComponent<Text>().text =
                                brandTuning.title;
                            SetupTuningListener(button, i);
                            TuningButtons.Add(button);
                            yield return null;
                        }
                    }

                    // Yields once per kit, so a long request result spreads over frames even when
                    // few kits match.
                    yield return null;
                }

                StartCoroutine(LoadBrandLogo(brandImage, "11111111"));
            }
        }

        // Every list mode ends by showing the kits frame, including when a request listed nothing.
        TuningRootPanel.EnablePanel(TuningModelsFrame);
    }

    private IEnumerator CreateButtonsBrandTuningsAndAddThemToScene2(bool selectedCar = false)
    {
        foreach (Transform child in TuningModelsFrame.transform)
        {
            Destroy(child.gameObject);
        }

        TuningButtons.Clear();

        TuningModelsGroup.padding.right = brandTunings.Length > 3 ? 100 : 0;
        CarsButtonsPanel.CarKuzov kuzov = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson"));
        for (int i = 0; i < TuningAll.Length; i++)
        {
            if (kuzov.id == TuningAll[i].kuzovs[0].kuzov_id)
            {
                TuningAerodynamics brandTuning = TuningAll[i];

                TuningButton button = Instantiate(tuningButtonPrefab);

                button.NestedObject = brandTuning;

                button.transform.SetParent(TuningModelsFrame.transform);
                button.name = buttonNamePrefix + i;
                button.MyRect.localScale = new Vector3(1, 1, 1);
                button.bounds = ButtonsMaskFrame;
                button.SetImage(new ResourceObject(brandTuning.image.src, brandTuning.udate));
                button.image = brandTuning.image.src;
                button.udate = brandTuning.udate.ToString();
                SetupTuningListener(button, i);
                TuningButtons.Add(button);
                yield return null;
            }
        }

        TuningRootPanel.EnablePanel(TuningModelsFrame);
    }

    /// <summary>
    /// Ignores clicks while a download's loader exists. Otherwise it opens this kit's config panel.
    /// </summary>
    private void SetupTuningListener(TuningButton button, int i)
    {
        button.SetClickHandler(() =>
        {
            if (loadingImg != null)
            {
                return;
            }

            StartCoroutine(CreateTuningConfigAndAddItToScene(button));
        });
    }

    /// <summary>
    /// Stores the maker's id and image for listMode 2 before rebuilding the list as that maker's
    /// kits.
    /// </summary>
    private void SetupTuningBrandListener2(TuningButton button, int i, string brand, string image)
    {
        button.SetClickHandler(() =>
        {
            if (loadingImg != null)
            {
                return;
            }

            newSelectedBrand = brand;
            brandImage = image;
            StartCoroutine(CreateButtonsBrandTuningsAndAddThemToScene(2));
        });
    }

    private void SetupTuningBrandListener3(TuningBrandButton button, int i, string brand, string image)
    {
        button.SetClickHandler(() =>
        {
            if (loadingImg != null)
            {
                return;
            }

            newSelectedBrand = brand;
            brandImage = image;
            StartCoroutine(CreateButtonsBrandTuningsAndAddThemToScene(2));
        });
    }

    /// <summary>
    /// Declining the message box removes any child whose name contains "Conf", which includes the
    /// config panel name. It then reactivates every inactive child, including the kit button the
    /// panel replaced and any button hidden by the search.
    /// </summary>
    public void OnNegativeMBClick()
    {
        foreach (Transform child in TuningModelsFrame.transform)
        {
            if (child.gameObject.name.Contains("Conf"))
            {
                Destroy(child.gameObject);
            }

            if (!child.gameObject.activeSelf)
            {
                child.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Clears the saved brake choices and calls the ad SDK's video method on every confirm. The
    /// counter check only decides the log line and resets SecondAd. For example, with AdsInterval
    /// 3, SecondAd counts 0, 1, 2, 3 and then resets to 0.
    /// </summary>
    public void OnPositiveMBClick()
    {
        PlayerPrefs.DeleteKey("Brakes");
        PlayerPrefs.DeleteKey("BrakesColor");

        com.brirevio.ad.AdSDK.getInstance().video(transform.name);
        if (ApiConfig.Instance.CurrentApiMode == ApiConfig.ApiMode.Release &&
            RootContainer.RC.showAds &&
            RootContainer.RC.SecondAd == RootContainer.RC.AdsInterval)
        {
            Debug.Log(">> SHOW ADS");
            RootContainer.RC.SecondAd = 0;
        }
        else
        {
            RootContainer.RC.SecondAd++;
            Debug.Log(">> NO ADS");
        }

        // The loader goes under the config panel that CreateTuningConfigAndAddItToScene recorded,
        // and its percent text starts disabled. Both saved fields are cleared after the download
        // starts, so each confirm needs a fresh config panel first.
        loadingImg = Instantiate(loader);
        textProcentLoader = loadingImg.GetComponent<Text>();
        textProcentLoader.enabled = false;
        loadingImg.transform.SetParent(savedTransformOfButtonForLoader);
        loadingImg.transform.localPosition = new Vector3(0, 0, 0);
        messageBox.SetActive(false);

        LoadBundleModelBodyAndAddToScene(savedTuningForPositiveUserChoice);
        savedTuningForPositiveUserChoice = null;
        savedTransformOfButtonForLoader = null;
    }
    
    /// <summary>
    /// Sets the static _builder flag before downloading. ProceedBundle then calls the scene
    /// CarBuilder's BuildOther and skips the wheel logo prefs. No loader is created on this path.
    /// </summary>
    public void TuningLoad(TuningAerodynamics tuning)
    {
        _builder = true;
        LoadBundleModelBodyAndAddToScene(tuning);
    }

    /// <summary>
    /// Progress events only update procents. Every other event stores the kit's first body id under
    /// two keys and removes the loader. An error is then logged, and a completion stores the
    /// saved-car JSON and reports the kit to RootContainer.RC.logic.
    /// </summary>
    public void LoadBundleModelBodyAndAddToScene(TuningAerodynamics tuning)
    {
        ResourceObject resourceObject =
            new ResourceObject(tuning.GetBundle(), tuning.udate);
        bool isDownloadStarted = BundleDownloader.Single.Download(resourceObject,
            tuning,
            (BundleDownloadingArgs args) =>
            {
                if (args.Action == BundleDownloadingArgs.EventType.Progress)
                {
                    procents = args.Progress;
                    return;
                }

                PlayerPrefs.SetInt("test", tuning.kuzovs[0].kuzov_id);
                PlayerPrefs.SetInt("ModelId", tuning.kuzovs[0].kuzov_id);
                PlayerPrefs.Save();
                Destroy(loadingImg);
                loadingImg = null;

                if (args.Action == BundleDownloadingArgs.EventType.Error)
                {
                    Debug.LogErrorFormat("Error happened while downloading bundle {0}", args.Error);
                    return;
                }

                int currentSelectedKuzovId = tuning.kuzovs[0].kuzov_id;

                if (args.Action == BundleDownloadingArgs.EventType.Completed)
                {
                    Debug.Log("Loaded " + JsonUtility.ToJson(tuning));
                    CarsButtonsPanel.CarKuzov saveCar = new CarsButtonsPanel.CarKuzov()
                    {
                        bundle = tuning.bundle,
                        bundleAndr = tuning.bundleAndr,
                        parketnik = tuning.parketnik,
                        udate = tuning.udate.ToString(),
                        interior = tuning.interior,
                        Salon = tuning.Salon,
                        id = tuning.kuzovs[0].kuzov_id,
                        tuningId = tuning.id,
                        isTuning = true
                    };
                    PlayerPrefs.SetString("saveCarJson", JsonUtility.ToJson(saveCar));
                    CarsButtonsPanel.parketnik = tuning.parketnik;
                    RootContainer.RC.logic.TuningInstalled(tuning);
                }
            },
            this, true);

        // When Download reports it did not start, the loader is removed here so kit clicks are no
        // longer blocked.
        if (!isDownloadStarted)
        {
            Destroy(loadingImg);
            loadingImg = null;
        }
    }

    /// <summary>
    /// Handles only completed downloads. It loads the asset named after the bundle and installs it
    /// as the car. For a kit with a valid OEM wheel, it installs that wheel and stores its
    /// settings, then records the kit and body in the saved-car JSON.
    /// </summary>
    public IEnumerator ProceedBundle(BundleDownloadingArgs args)
    {
        if (args.Action != BundleDownloadingArgs.EventType.Completed)
        {
            yield break;
        }

        AssetBundle bundle = args.Bundle;
        string bundleName = args.BundleName;

        AssetBundleRequest carAsset = bundle.LoadAssetAsync(bundleName, typeof(GameObject));

        yield return carAsset;

        GameObject carObject = carAsset.asset as GameObject;

        CarsButtonsPanel.InstallCar(carObject, bundle, true);
        TuningAerodynamics tuning = args.Extra as TuningAerodynamics;
        if (tuning != null)
        {
            OemWheelStruct oemWheel = tuning.OEMWheel;
            if (oemWheel != null && oemWheel.isValid())
            {
                PlayerPrefs.DeleteKey("savedDiskPaint");
                CarDisk saveDisk = new CarDisk();
                saveDisk.id = oemWheel.OEM_wheel_id;
                saveDisk.bundle = oemWheel.bundleOEM;
                saveDisk.bundleAndr = oemWheel.bundleOEMAndr;
                saveDisk.udate = oemWheel.GetOEMWheelUdate();
                saveDisk.minD = oemWheel.OEM_wheel_minD;
                saveDisk.maxD = oemWheel.OEM_wheel_maxD;
                // Same middle-size rule as GetTuningJson: minD 16 and maxD 20 give 18 - 15 = 3.
                int savedMiddleDisk = (saveDisk.maxD + saveDisk.minD) / 2 - 15;
                PlayerPrefs.SetInt("intKeyDisk", savedMiddleDisk);
                if (!_builder)
                {
                    PlayerPrefs.SetString("BrandLogo", oemWheel.brandlogo.src);
                    PlayerPrefs.SetString("BrandUdate", oemWheel.brandlogo.udate.ToString());
                }

                saveDisk.isFake = true;
                RootContainer.RC.DiskApi.LoadAndInstallOEM(saveDisk);
                saveDisk.mader_name = "none";
                PlayerPrefs.SetString("saveDiskJson", JsonUtility.ToJson(saveDisk));
                PlayerPrefs.Save();
            }
            CarsButtonsPanel.CarKuzov savedCar =
                JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson"));
            if (savedCar != null)
            {
                savedCar.tuningId = tuning.id;
                savedCar.id = tuning.kuzovs[0].kuzov_id;
                PlayerPrefs.SetString("saveCarJson", JsonUtility.ToJson(savedCar));
            }
        }
        else
        {
            Debug.LogErrorFormat("Bad tuning for OEM");
        }

        // A marka_id of 0 leaves the stored BrandId unchanged.
        if (tuning.kuzovs[0].marka_id != 0)
        {
            PlayerPrefs.SetInt("BrandId", tuning.kuzovs[0].marka_id);
        }

        CarBuilder sceneCarBuilder = GameObject.Find("CarBuilder").GetComponent<CarBuilder>();
        carAsset = null;
        bundle = null;
        args = null;
        // A failing BuildOther marks the scene builder as not loading. _builder is then cleared so
        // the next confirmed download runs without it.
        try
        {
            if (_builder)
            {
                sceneCarBuilder.BuildOther();
            }
        }
        catch
        {
            sceneCarBuilder.isLoad = false;
        }

        _builder = false;
    }

    /// <summary>
    /// Undoes any earlier selection first: it reshows the hidden button and destroys the current
    /// config panel and any active config panels under this object. A null button stops after this
    /// cleanup. Otherwise the new panel takes the button's sibling index, and if the kit has a
    /// bundle the message box opens with the kit and panel stored for OnPositiveMBClick.
    /// </summary>
    public IEnumerator CreateTuningConfigAndAddItToScene(TuningButton tuningButton, bool deleteCfg = false)
    {
        if (restoreTuning != null)
        {
            restoreTuning.gameObject.SetActive(true);
            restoreTuning = null;
        }

        if (currentTuningConfig != null && currentTuningConfig.RestoreButton != null)
        {
            currentTuningConfig.RestoreButton.SetActive(true);
            Destroy(currentTuningConfig.gameObject);
        }

        // GetComponentsInChildren without arguments returns only active panels.
        foreach (var config in transform.GetComponentsInChildren<TuningConfigPanel>())
        {
            Debug.Log("Found additional config..");
            if (config.RestoreButton != null)
            {
                config.RestoreButton.gameObject.SetActive(true);
            }

            Destroy(config.gameObject);
        }


        if (tuningButton == null)
        {
            Debug.Log("Null button");
            yield break;
        }

        TuningConfigPanel configPanel = Instantiate(tuningConfig);
        configPanel.RestoreButton = tuningButton.gameObject;
        currentTuningConfig = configPanel;
        Transform framePanel = TuningModelsFrame.transform;

        TuningAerodynamics brandTuning = tuningButton.NestedObject as TuningAerodynamics;
        configPanel.MyTuningAerodynamics = brandTuning;
        Vector2 savedButtonAnchors = tuningButton.MyRect.anchoredPosition;
        restoreTuning = tuningButton;
        int savedIndex = tuningButton.transform.GetSiblingIndex();

        tuningButton.gameObject.SetActive(false);

        // A panel at the front of the list gets a left padding of 100. This method never sets the
        // padding back.
        if (savedIndex == 0)
        {
            TuningModelsGroup.padding.left = 100;
        }

        configPanel.Image.SetImage(tuningButton.ImageResource);
        StartCoroutine(configPanel.Image.LoadImage());
        configPanel.transform.SetParent(framePanel);
        configPanel.transform.SetSiblingIndex(savedIndex);

        configPanel.name = tuningConfigName;
        GameObject title = configPanel.transform.Find(tuningConfigTitleName).gameObject;
        title.GetComponentInChildren<Text>().text = brandTuning.title;

        RectTransform rectTunings =
            configPanel.GetComponentInChildren<RectTransform>();
        rectTunings.localScale = new Vector3(1, 1, 1);

        if (brandTuning.GetBundle() != null)
        {
            messageBox.SetActive(true);

            GameObject positiveButton =
                messageBox.transform.Find(buttonNameMBPositiveRootObj).transform
                    .Find(buttonNameMBPositive).gameObject;

            savedTuningForPositiveUserChoice = brandTuning;
            savedTransformOfButtonForLoader = configPanel.transform;
            positiveButton.SetActive(true);
        }
        else
        {
            Debug.LogWarningFormat("Bundle = null for {0}", brandTuning.title);
        }
    }

    /// <summary>
    /// Always reloads the brand list, without checking any condition.
    /// </summary>
    public void ReturnToTuningsBrandsIfNeeded()
    {
        StartCoroutine(LoadBrandsAndCreateButtons());
    }

    /// <summary>
    /// Static, so every instance shares it. It is true at startup and cleared by a brand click.
    /// </summary>
    public static bool boolBodyKit = true;

    public CustomOrOemPanel ModeSwitchPanel;
    public SearchPanel FindPanel;

    public GameObject AllCarsButton;
    public GameObject SelectedCarsButton;

    private Image AllCarsButtonImg;
    private Image SelectedCarsButtonImg;

    public Color32 EnableButtonColor;
    public Color32 DisableButtonColor;

    /// <summary>
    /// Set when a config panel opens and consumed by OnPositiveMBClick, which clears it again.
    /// </summary>
    private TuningAerodynamics savedTuningForPositiveUserChoice;
    private Transform savedTransformOfButtonForLoader;
    public Image BrandImage;
    public Sprite LoadBrand;
    /// <summary>
    /// Child object names used with Transform.Find. A renamed prefab object makes the lookup fail.
    /// </summary>
    private string buttonNameMBPositive = "ButtonYes";
    private string buttonNameMBPositiveRootObj = "Panel";
    private string buttonNamePrefix = "IndexOfButton - ";

    public enum CurrentPage
    {
        None,
        Brands,
        Tunings
    }

    /// <summary>
    /// Brand whose logo the panel shows. It is set by a brand click and by
    /// LoadBrandTuningsAndCreateButtons2, and can be null when no brand id matched.
    /// </summary>
    private TuningBrand lastBrand;
    /// <summary>
    /// Passed to CarsButtonsPanel.GetKuzov to choose the body for brand and kit requests.
    /// </summary>
    private COEM currentMode;

    public DiskConfigPanel currentDiskConfig;
    public DiskConfigPanel diskConfig;
    public GameObject MainPanel;
    public GameObject loader;
    public GameObject messageBox;
    public TuningConfigPanel tuningConfig;
    public TuningButton tuningButtonPrefab;
    public TuningBrandButton tuningButtonPrefab2;
    public TuningBrandButton tuningBrandButtonPrefab;

    private Coroutine brandTuningsCoroutine;
    private Coroutine brandTuningsCoroutine2;

    public const string tuningConfigImageName = "Image";
    public const string tuningConfigTitleName = "NameText";
    protected TuningConfigPanel currentTuningConfig;
    public const string imageLogoBrandName = "ImageTuningBrandLogo";

    /// <summary>
    /// Contains "Conf", which is the substring OnNegativeMBClick uses to find config panels.
    /// </summary>
    public const string tuningConfigName = "PrefPanelBodykitConfig";
    private int lastBrand2Index;
    /// <summary>
    /// Static flag set by TuningLoad and cleared at the end of ProceedBundle.
    /// </summary>
    public static bool _builder;

    public Assets.Scripts.Pelvavik.UI.BoundsTransform ButtonsMaskFrame;
    public HorizontalLayoutGroup TuningModelsGroup;

    public StatedButton stButton;
    public UnityEvent stButtonEvent = null;

    /// <summary>
    /// Raises stButtonEvent only while stButton reports CurrentState as true.
    /// </summary>
    public void BackToTheRoots()
    {
        if (stButton.CurrentState)
        {
            stButtonEvent.Invoke();
        }
    }
}
