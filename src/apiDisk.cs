/*
 * Drives a wheel-rim picker for the car body saved under the "saveCarJson" PlayerPrefs key. It
 * fetches brand and rim lists through ApiFactory, builds MenuButton rows either for brands or for
 * one brand's rims, then downloads the chosen rim's asset bundle and fits it onto the four wheel
 * anchors. Control runs from Start and OnEnable into OnModeChanged, which starts
 * LoadBrandsAndCreateButtons or LoadBrandDisksAndCreateButtons depending on Page. A brand click
 * leads to its rim list; a rim click leads through CreateDiskConfigAndAddItToScene and
 * LoadAndInstallWithUI to BundleDownloader, which gets this object as its IBundleDownloaded
 * target, and ProceedBundle places the models and opens a DiskConfigPanel through ConfigDisks.
 * Shared state includes data, brands, brandDisks, lastBrand, currentMode, restoreButton with
 * currentDiskConfig, and loaderImg, which also blocks rim clicks while a download runs.
 */
using Assets.Scripts.Pelvavik.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UI.Garage;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class apiDisk : MonoBehaviour, IBundleDownloaded
{
	/// <summary>
	/// Rim record as the API returns it, also written to PlayerPrefs "saveDiskJson" with
	/// JsonUtility. The radius filters keep a rim when the wanted diameter lies within minD..maxD
	/// inclusive.
	/// </summary>
	[Serializable]
	public class CarDisk
	{
		public int id;

		public int mader_id;

		public string mader_name;

		public string bundle;

		public string bundleAndr;

		public bool iscustom;

		public string metod;
		public string forged;


		public string model;

		public string colname;

		public string colname2;

		public bool isconf;

		public ulong udate;
		public int minD;
		public int maxD;
		public int minW;
		public int maxW;
		public JsonImage image;
		/// <summary>
		/// Fields marked NonSerialized are skipped by JsonUtility, so saved rim JSON never carries
		/// isFake or NoSize; LoadAndInstallOEM refuses any disk whose isFake is false.
		/// </summary>
		[NonSerialized]
		public bool isFake;
		[NonSerialized]
		public bool NoSize;

		/// <summary>
		/// Android builds read bundleAndr and every other platform reads bundle. An empty result
		/// makes the rim list skip the rim and makes CreateDiskConfigAndAddItToScene do nothing.
		/// </summary>
		public string GetBundle()
		{
			switch (Application.platform)
			{
				default: return bundle;
				case RuntimePlatform.Android: return bundleAndr;
			}
		}
	}

	/// <summary>
	/// Brand record. The id is a string: it is compared against brandId + "" and converted with
	/// Convert.ToInt32, and title is matched against CarDisk.mader_name and used as the "Logos/"
	/// resource name.
	/// </summary>
	[Serializable]
	public class CarDiskBrand
	{
		public string id;
		public string cnt;
		public string title;
		public string udate;
		public JsonImage image;
	}

	/// <summary>
	/// Chooses which list is shown, which button list the search filters, and which reload
	/// OnModeChanged runs.
	/// </summary>
	public enum CurrentPage
	{
		Disks = 0,
		Brands = 1
	}

	public DisksObject disksObject;

	/// <summary>
	/// Set once a brand or rim list has loaded; ReturnToDiskBrands reloads brands only while it is
	/// true.
	/// </summary>
	private bool isBrandDiskShowed;
	public CarBuilder carBuilder;
	public CarDiskBrand[] brands;
	/// <summary>
	/// Rims of lastBrand from the latest LoadBrandDisksAndCreateButtons request; the rim buttons
	/// are built from this array.
	/// </summary>
	private CarDisk[] brandDisks;
	/// <summary>
	/// The rim button hidden while its config panel sits in its slot in DisksFrame; null when no
	/// panel replaces a button.
	/// </summary>
	private MenuButton restoreButton;
	public DiskConfigPanel diskConfig;
	public MenuButton buttonPrefab;
	public HorizontalLayoutGroup DisksLayout;

	public CustomOrOemPanel ModeSwitchPanel;

	public GameObject AllWheelsButton;

	public GameObject OEMButton;

	private Image AllWheelsButtonImg;

	private Image OEMButtonImg;

	public Color32 EnableButtonColor;

	public Color32 DisableButtonColor;

	public Image BrandImage;
	public Sprite LoadBrand;
	/// <summary>
	/// Static, so it keeps its value across instances. It stays true until a brand button is
	/// clicked, and only while true does Start force Custom mode and hide the Back button.
	/// </summary>
	public static bool boolWheels = true;
	/// <summary>
	/// All rims for the body in the current mode, filled by MakeDiskRequest or SetAllDiskData. The
	/// brand filter, FindDisk and GetDisk iterate it, so it must be loaded before they run.
	/// </summary>
	private CarDisk[] data;
	public CarDisk currentSelectBrandDisk;

	private string buttonNamePrefix = "IndexOfButton - ";

	/// <summary>
	/// Order front-left, front-right, back-left, back-right matches the disks array and Wheels
	/// indices 0 to 3 in ProceedBundle.
	/// </summary>
	private string[] diskNames = { "diskFL", "diskFR", "diskBL", "diskBR" };

	private List<MenuButton> DisksButtonList = new List<MenuButton>();

	private List<MenuButton> BrandsButtonList = new List<MenuButton>();

	/// <summary>
	/// The value 15 means no diameter filter in both list builders; any other value shows only
	/// brands or rims whose minD..maxD range contains it.
	/// </summary>
	public int RadiusFilter = 15;

	[NonSerialized]
	public float procents;

	private Text textProcentLoader;

	public GameObject loader;

	private GameObject loaderImg;

	/// <summary>
	/// Static; set to the clicked rim button's transform, and the loader is parented under it.
	/// </summary>
	public static Transform savedPosButton;

	public const string diskConfigName = "DiskConfig";

	public Panel DisksRootPanel;

	public Panel DisksFrame;

	public Panel BrandsFrame;

	public BoundsTransform ButtonsMaskFrame;

	public DiskConfigPanel currentDiskConfig;

	public Button BackButton;

	private CarDiskBrand lastBrand;

	/// <summary>
	/// Starts on Brands, so the first OnModeChanged loads the brand list.
	/// </summary>
	private CurrentPage page = CurrentPage.Brands;

	public CurrentPage Page
	{
		get { return page; }
		// Every page change clears the search request, so text typed for brands is not applied to
		// rims.
		protected set
		{
			page = value;
			DropFilter();
		}
	}

	/// <summary>
	/// Any page other than Brands maps to the rim buttons.
	/// </summary>
	private List<MenuButton> CurrentList
	{
		get
		{
			switch (Page)
			{
				default: return DisksButtonList;
				case CurrentPage.Brands: return BrandsButtonList;
			}
		}
	}

	public SearchPanel FindPanel;

	public UnityEngine.Object[] diskImages;

	public bool firstTime;

	/// <summary>
	/// Cast to int and sent as the mode argument of every rim and brand request.
	/// </summary>
	private COEM currentMode;
	public int toy;
	public Vector3 testScaleToy;
	public float ds;

	public Sprite sss;

	public GameObject noInformation;

	/// <summary>
	/// Tells ProceedBundle to size the rim from DiskDiam instead of from the rim's own diameter
	/// range; ProceedBundle resets it after each install.
	/// </summary>
	public bool _builder = false;
	public int DiskDiam;

	public DiskPainterController painter;

	public CarDisk CurrentDisk { get; private set; }

	/// <summary>
	/// The running rebuild coroutines are kept so a new rebuild can stop one still spawning buttons
	/// before starting again.
	/// </summary>
	private Coroutine brandsCoroutine;

	private Coroutine brandDisksCoroutine;

	public StatedButton stButton;

	public UnityEvent stButtonEvent;

	/// <summary>
	/// Loads the textures under Resources/DiskButtons. Each frame, when activated, sets Page and
	/// reloads its list for the stored mode; setting Page also clears the search.
	/// </summary>
	private void Awake()
	{
		diskImages = Resources.LoadAll("DiskButtons", typeof(Texture2D));
		BrandsFrame.OnActivated.AddListener(delegate
		{
			Page = CurrentPage.Brands;
			OnModeChanged(currentMode);
		});
		DisksFrame.OnActivated.AddListener(delegate
		{
			Page = CurrentPage.Disks;
			OnModeChanged(currentMode);
		});
	}

	/// <summary>
	/// The button Images must be cached here before ChangeMode can recolor them.
	/// </summary>
	private void Start()
	{
		AllWheelsButtonImg = AllWheelsButton.GetComponent<Image>();
		OEMButtonImg = OEMButton.GetComponent<Image>();

		ModeSwitchPanel.EnableCustom.AddListener(delegate (COEM mode)
		{
			OnModeChanged(mode);
		});

		// Only before any brand click: hide Back, drop any hidden button, force Custom mode and
		// highlight the all-wheels button.
		if (boolWheels)
		{
			BackButton.gameObject.SetActive(false);
			restoreButton = null;
			OnModeChanged(COEM.Custom, true);
			AllWheelsButtonImg.color = EnableButtonColor;
			OEMButtonImg.color = DisableButtonColor;
		}
		
		// Runs on every Start, alongside any brand load that OnModeChanged started, so data is
		// filled for the brand filter.
		StartCoroutine(MakeDiskRequest());
	}

	/// <summary>
	/// Reloads the list of the current page; on the brand page DisksRootPanel is also cleared.
	/// </summary>
	public void Reenable()
    {
		OnModeChanged(currentMode);
		switch (Page)
		{
			case CurrentPage.Brands:
				DisksRootPanel.Clear();
				
				break;
			case CurrentPage.Disks:
				break;
		}
	}

	public void EnablePanel()
    {
		Reenable();
    }

    /// <summary>
    /// Subscribes to the search panel for as long as the object is enabled; OnDisable removes the
    /// handler so it is never attached twice.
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
	/// Routes a search request to the filter of the visible page; any other page value ignores it.
	/// </summary>
	private void FindPanel_RequestChanged(object sender, SearchEvent e)
	{
		switch (Page)
		{
			case CurrentPage.Brands:
				FilterBrands(e.Request);
				break;
			case CurrentPage.Disks:
				FilterDisks(e.Request);
				break;
			default:
				return;
		}


	}

	/// <summary>
	/// Case-insensitive substring match on the brand title; an empty request shows every brand. For
	/// example, "bb" keeps a brand titled "BBS".
	/// </summary>
	private void FilterBrands(string request)
	{
		var buttons = BrandsButtonList;
		bool empty = string.IsNullOrEmpty(request);
		// The request must not be null here, because ToLower runs whether or not it was empty.
		request = request.ToLower();


		foreach (var button in buttons)
		{
			if (empty)
			{
				button.gameObject.SetActive(true);
				continue;
			}

			// Buttons without a CarDiskBrand in NestedObject keep their current visibility.
			var brand = button.NestedObject as CarDiskBrand;

			if (brand == null)
				continue;
			button.gameObject.SetActive(brand.title.ToLower().IndexOf(request) >= 0);
		}
		// Turning the frame off and back on gives its components OnDisable and OnEnable after the
		// children changed.
		BrandsFrame.gameObject.SetActive(false);
		BrandsFrame.gameObject.SetActive(true);
	}

	/// <summary>
	/// Matches rims whose model or colname contains the request, ignoring case. An open config
	/// panel is removed first and its hidden button shown again, so every rim button takes part in
	/// the filter.
	/// </summary>
	private void FilterDisks(string request)
	{
		restoreButton = null;
		if (currentDiskConfig != null && currentDiskConfig.RestoreButton != null)
		{
			currentDiskConfig.RestoreButton.SetActive(true);
			Destroy(currentDiskConfig.gameObject);
		}
		var buttons = DisksButtonList;
		bool empty = string.IsNullOrEmpty(request);
		request = request.ToLower();

		for (int i = 0; i < buttons.Count; i++)
		{
			MenuButton button = buttons[i];
			// The config block above closes the open config panel and clears restoreButton, so
			// the button it hid is filtered like the others.
			if (button == restoreButton)
				continue;

			if (empty)
			{
				button.gameObject.SetActive(true);
				continue;
			}

			// Buttons whose NestedObject is not a CarDisk keep their current visibility.
			var disk = button.NestedObject as CarDisk;

			if (disk == null)
				continue;

			bool match = disk.model.ToLower().IndexOf(request) >= 0;
			match |= disk.colname.ToLower().IndexOf(request) >= 0;
			button.gameObject.SetActive(match);
		}
		// Scrolls the rim row back to its start so the first match is visible.
		DisksFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
		DisksFrame.gameObject.SetActive(false);
		DisksFrame.gameObject.SetActive(true);
		if (true)
        {
			DisksFrame.gameObject.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
		}
	}

	/// <summary>
	/// Starts an unfiltered brand load (default radius 15) and returns after one frame without
	/// waiting for that load.
	/// </summary>
	public IEnumerator InitDisk()
	{
		StartCoroutine(LoadBrandsAndCreateButtons());
		yield return null;

	}

	/// <summary>
	/// Stores the mode, then reloads the visible page. On the rim page it reloads lastBrand's rims;
	/// if lastBrand is null or its id does not parse, the exception is caught and logged, and
	/// nothing reloads.
	/// </summary>
	public void OnModeChanged(COEM Mode,bool force = false)
	{
		currentMode = Mode;

		switch (Page)
		{
			case CurrentPage.Brands:
				StartCoroutine(LoadBrandsAndCreateButtons(RadiusFilter));
				break;
			case CurrentPage.Disks:
				try
				{
					var currentBrandId = Convert.ToInt32(lastBrand.id);
					StartCoroutine(LoadBrandDisksAndCreateButtons(currentBrandId));
				}
				catch (Exception err)
				{
					Debug.LogErrorFormat("Unable to switch to {0}.Wheels ({1})", Mode, err);
				}
				break;
		}
	}

	/// <summary>
	/// Rebuilds the brand buttons from the brands and data already held, using id as the diameter
	/// filter, without a new request.
	/// </summary>
	public void UpdateBrands(int id)
    {
		StartCoroutine(CreateButtonsBrandsAndAddThemToScene(id));
    }

	/// <summary>
	/// Switches between Custom and OEM mode and swaps the enable and disable colors of the two mode
	/// buttons.
	/// </summary>
	public void ChangeMode(bool custom)
    {
		if (custom == true)
        {
			OnModeChanged(COEM.Custom, true);
			AllWheelsButtonImg.color = EnableButtonColor;
			OEMButtonImg.color = DisableButtonColor;
		}
		else
        {
			OnModeChanged(COEM.OEM, true);
			
			OEMButtonImg.color = EnableButtonColor;
			AllWheelsButtonImg.color = DisableButtonColor;
		}
    }

    private void Update()
    {
        // The Unity object test skips frames where no loader text exists or it was destroyed.
        if (textProcentLoader)
        {
			textProcentLoader.text = Mathf.FloorToInt(procents).ToString() + "%";
        }
    }

	public void makeDiskRequest()
	{
		StartCoroutine(MakeDiskRequest());
	}

    /// <summary>
    /// Like MakeDiskRequest but always asks with mode 0. It stops early when no car is saved, and
    /// leaves data unchanged when the request returns no data.
    /// </summary>
    public IEnumerator SetAllDiskData()
    {
        int currentKuzov = 0;

        if (PlayerPrefs.HasKey("saveCarJson"))
        {
			CarsButtonsPanel.CarKuzov KuzovData = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson"));
			currentKuzov = KuzovData.id;
        }
		else
        {
			yield break;
        }

		bool isCached = false;
		// A cached request already holds its Data, so the network wait is skipped.
		var request = ApiFactory.DiskRequestByKuzov(currentKuzov, 0, out isCached);
		if (!isCached)
			yield return request.MakeRequest();

		if (request.Data == null)
			yield break;

		data = request.Data;
	}

	/// <summary>
	/// Linear scan that keeps the last match, so duplicate ids resolve to the later rim; returns
	/// null when none matches.
	/// </summary>
	public CarDisk FindDisk(int id)
    {
		CarDisk foundDisk = null;
		foreach (var disk in data)
        {
			if (disk.id == id) foundDisk = disk;
        }
		return foundDisk;
    }

    /// <summary>
    /// Получение дисков через API
    /// </summary>
    /// <returns></returns>
	public IEnumerator MakeDiskRequest()
	{

		// Parses "saveCarJson" without the HasKey check that SetAllDiskData makes.
		int currentKuzov = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson")).id;

		bool isCached = false;
		var request = ApiFactory.DiskRequestByKuzov(currentKuzov, (int)currentMode, out isCached);
		if (!isCached)
			yield return request.MakeRequest();

		// On a failed request data keeps its previous contents.
		if (request.Data == null)
			yield break;

		data = request.Data;
	}
    /// <summary>
	/// Создание и добавление на сцену кнопок брендов производителя дисков
	/// </summary>

	private IEnumerator CreateButtonsBrandsAndAddThemToScene(int radius)
    {
		noInformation.SetActive(false);
		Transform framePanel = BrandsFrame.transform;
        restoreButton = null;
        // An open config panel belongs to the old list, so it is removed and its hidden button
        // shown again.
        if (currentDiskConfig != null && currentDiskConfig.RestoreButton != null)
        {
            currentDiskConfig.RestoreButton.SetActive(true);
            Destroy(currentDiskConfig.gameObject);
        }
        // Destroy takes effect at the end of the frame, but the list is cleared at once, so no
        // stale buttons are filtered or searched.
        foreach (UnityEngine.Transform transformChild in BrandsFrame.transform)
        {
            Destroy(transformChild.gameObject);
        }
		BrandsButtonList.Clear();

		int currentKuzov = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson")).id;
		int mode = CarsButtonsPanel.GetKuzov(currentMode);
		Debug.Log("777");
		for (int i = 0; i < brands.Length; ++i)
		{
			
			var brand = brands[i];
			// After the first matching rim, brandId holds the brand's name, and later rims of that
			// brand fail the "!= brandId" test. For example, with radius 17, a brand with rims
			// 15-18 and 16-19 gets one button from the first rim.
			string brandId = string.Empty;
			
			if (radius != 15)
			{
				foreach (var disk in data)
				{
					if (disk.mader_name == brand.title && disk.mader_name != brandId && disk.maxD >= radius && disk.minD <= radius)
					{
						brandId = disk.mader_name;
						var btn = Instantiate(buttonPrefab);
						btn.transform.SetParent(framePanel);
						btn.bounds = ButtonsMaskFrame;
						btn.NestedObject = brand;



						btn.name = buttonNamePrefix + i;
						btn.SetExtra(brand);

						btn.MyRect.localScale = new Vector3(1, 1, 1);
						btn.gameObject.transform.GetChild(0).gameObject.SetActive(false);

						// A bundled sprite under Resources/Logos named after the title takes
						// precedence and is shown on the button's Image; otherwise the remote
						// brand image is loaded through SetImage.
						var logoImage = Resources.Load<Sprite>("Logos/" + brand.title);
						if (logoImage != null)
						{
							btn.gameObject.GetComponent<Image>().enabled = true;
							btn.gameObject.GetComponent<Image>().sprite = logoImage;
							btn.GetComponent<MenuButton>().enabled = false;
						}
						else
						{
							btn.SetImage(new ResourceObject(brand.image.src, brand.image.udate));
						}

						btn.image = brand.image.src;
						btn.udate = brand.image.udate;

						// Установка обработчика на клик по кнопке

						SetupBrandButtonHandler(btn);
						BrandsButtonList.Add(btn);
					}
				}
			}
			else
				{
				var btn = Instantiate(buttonPrefab);
				btn.transform.SetParent(framePanel);
				btn.bounds = ButtonsMaskFrame;
				btn.NestedObject = brand;



				btn.name = buttonNamePrefix + i;
				btn.SetExtra(brand);

				btn.MyRect.localScale = new Vector3(1, 1, 1);
				btn.gameObject.transform.GetChild(0).gameObject.SetActive(false);

				var logoImage = Resources.Load<Sprite>("Logos/" + brand.title);
				if (logoImage != null) 
				{
						btn.gameObject.GetComponent<Image>().enabled = true;
						btn.gameObject.GetComponent<Image>().sprite = logoImage;
						btn.GetComponent<MenuButton>().enabled = false;
				} 
				else 
				{
						btn.SetImage(new ResourceObject(brand.image.src, brand.image.udate));
				}

				btn.image = brand.image.src;
				btn.udate = brand.image.udate;

				// Установка обработчика на клик по кнопке

				SetupBrandButtonHandler(btn);
				BrandsButtonList.Add(btn);
				
			}
		}
		if (BrandsButtonList.Count == 0 && radius != 15)
        {
			noInformation.SetActive(true);
		}
		yield break;
	}

	/// <summary>
	/// Установка обработчика события клика по кнопке бренда
	/// </summary>
	/// <param name="button"></param>
	private void SetupBrandButtonHandler(MenuButton button)
	{
		button.SetClickHandler(() =>
		{
			boolWheels = false;
			CarDiskBrand extra = button.MyExtra as CarDiskBrand;
			StartCoroutine(LoadBrandDisksAndCreateButtons(Convert.ToInt32(extra.id)));
		});
	}

	/// <summary>
	/// Создание и добавление на сцену кнопок дисков выбранного бренда
	/// </summary>
	private IEnumerator CreateButtonsBrandDisksAndAddThemToScene()
	{
		foreach (UnityEngine.Transform transformChild in DisksFrame.transform)
		{
			Destroy(transformChild.gameObject);
		}
		if (currentDiskConfig != null && currentDiskConfig.RestoreButton != null)
		{
			currentDiskConfig.RestoreButton.SetActive(true);
			Destroy(currentDiskConfig.gameObject);
		}
		DisksButtonList.Clear();

		Transform framePanel = DisksFrame.transform;
		DisksLayout.padding.left = brandDisks.Length > 4 ? 100 : 0;
        int counter = 0;
        int currentCount = 0;

        for (int i = 0; i < brandDisks.Length; i++)
		{
			var brandDisk = brandDisks[i];
			// Rims without a bundle get no button, and the continue skips this iteration's frame
			// wait too.
			if (String.IsNullOrEmpty(brandDisk.GetBundle()))
				continue;

			if (RadiusFilter != 15)
			{
				if (brandDisks[i].maxD >= RadiusFilter && brandDisks[i].minD <= RadiusFilter)
				{
					var button = Instantiate(buttonPrefab);

					button.SetExtra(i.ToString());
					button.NestedObject = brandDisk;

					button.bounds = ButtonsMaskFrame;
					button.transform.SetParent(framePanel);
					button.SetImage(new ResourceObject(brandDisk.image.src, brandDisk.image.udate));
					button.MyRect.localScale = new Vector3(1f, 1f, 1f);
					button.image = brandDisk.image.src;
					button.udate = brandDisk.image.udate;
					button.gameObject.transform.GetChild(0).gameObject.GetComponent<Text>().text = brandDisk.model;
					// The counter counts only created buttons, so names stay consecutive when rims
					// are skipped.
					button.gameObject.name = "IndexOfButton - " + counter;

					SetupDiskButtonHandler(button);
					DisksButtonList.Add(button);
					counter++;
				}
			}
			else
            {
				var button = Instantiate(buttonPrefab);

				button.SetExtra(i.ToString());
				button.NestedObject = brandDisk;

				button.bounds = ButtonsMaskFrame;
				button.transform.SetParent(framePanel);
				button.SetImage(new ResourceObject(brandDisk.image.src, brandDisk.image.udate));
				button.MyRect.localScale = new Vector3(1f, 1f, 1f);
				button.image = brandDisk.image.src;
				button.udate = brandDisk.image.udate;
				button.gameObject.transform.GetChild(0).gameObject.GetComponent<Text>().text = brandDisk.model;
				button.gameObject.name = "IndexOfButton - " + currentCount;

				SetupDiskButtonHandler(button);
				DisksButtonList.Add(button);
				currentCount++;
			}
			// One frame per created or filtered rim spreads the instantiation over several frames.
			yield return null;
		}
		Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Установка обработчика события клика по кнопке диска
    /// </summary>
    /// <param name="button"></param>
    private void SetupDiskButtonHandler(MenuButton button)
    {
        button.MyExtra = null;
        button.SetClickHandler(() =>
        {
            if (loaderImg != null)
                return;

            savedPosButton = button.transform;
            button.name = buttonNamePrefix + button.MyExtra;
            CreateDiskConfigAndAddItToScene(button.NestedObject as CarDisk);
		});
    }


	/// <summary>
	/// Shows a loader under savedPosButton with its percent text hidden and starts the download. If
	/// LoadAndInstall reports no download started, the loader is removed at once and CurrentDisk
	/// stays unchanged; otherwise the end callback removes it and calls onEnd.
	/// </summary>
	public void LoadAndInstallWithUI(CarDisk disk, Action onEnd = null)
	{
		Debug.LogFormat("LoadAndInstallWithUI disk.id {0}", disk.id);
		loaderImg = Instantiate(loader);
		textProcentLoader = loaderImg.GetComponent<Text>();
		textProcentLoader.enabled = false;
		loaderImg.transform.SetParent(savedPosButton);
		loaderImg.transform.localPosition = Vector3.zero;



		bool isDownloading = LoadAndInstall(disk, (args) =>
		{
			Destroy(loaderImg);
			loaderImg = null;
			if (onEnd != null)
				onEnd();
		}, false);

		if (!isDownloading)
		{
			Destroy(loaderImg);
			loaderImg = null;
		}
		else
		{
			CurrentDisk = disk;
		}
	}

	/// <summary>
	/// LoadAndInstall first sets _builder to the false passed here, so setting it to true
	/// afterwards is what makes ProceedBundle size the rim from DiskDiam.
	/// </summary>
	public void LoadWheel(CarDisk _disk, Action<BundleDownloadingArgs> _onEnd)
    {
		LoadAndInstall(_disk, _onEnd, false);
		_builder = true;
	}

	/// <summary>
	/// Builds a ResourceObject from the platform bundle and udate and hands the download to
	/// BundleDownloader with the disk as its extra and this object as target. Progress events are
	/// filtered out, so onEnd sees only the other event types. The return value tells whether a
	/// download started.
	/// </summary>
	public bool LoadAndInstall(CarDisk disk, Action<BundleDownloadingArgs> onEnd, bool builder = false)
	{
		_builder = builder;
		ResourceObject file = new ResourceObject(disk.GetBundle(), disk.udate);

		bool isDownloading = BundleDownloader.Single.Download(file, disk, (args) =>
		{
			if (args.Action == BundleDownloadingArgs.EventType.Progress)
				return;

			if (onEnd != null)
				onEnd(args);
		},
		this, true);

		return isDownloading;
	}

	/// <summary>
	/// Installs only disks flagged isFake. The paint is reset only when the callback's Extra is
	/// that same disk instance.
	/// </summary>
	public void LoadAndInstallOEM(CarDisk fakeDisk)
	{
		if (fakeDisk == null || !fakeDisk.isFake)
		{
			Debug.LogErrorFormat("OEM Disk is not correct");
			return;
		}

		LoadAndInstall(fakeDisk, (args) =>
		{
			if (args.Extra == fakeDisk)
			{
				if (RootContainer.RC.painterController != null)
					RootContainer.RC.painterController.ResetPaint();
			}
			else
				Debug.Log("Non fake disk");

		}, false);
	}
	/// <summary>
	/// Загрузка и установка модели диска
	/// </summary>
	public IEnumerator ProceedBundle(BundleDownloadingArgs args)
	{
		if (args.Action != BundleDownloadingArgs.EventType.Completed)
        {
			carBuilder.GarageLoader.SetActive(false);
			painter.resetBtn.SetActive(false);
			painter.size = -1;
			yield break;
		}
		AssetBundle bundle = args.Bundle;
		string bundleName = args.BundleName;

		GameObject diskObjectFront = null, diskObjectBack = null;

		if (bundle == null)
		{
			painter.resetBtn.SetActive(false);
			painter.size = -1;
			Debug.LogError("Null bundle? o_O");
			carBuilder.GarageLoader.SetActive(false);
			yield break;
		}
		else
		{
			// The do-while(false) lets each successful lookup leave with break. If neither form is
			// found, both objects stay null.
			do
			{
				var requestAll = bundle.LoadAssetAsync("All_" + bundleName, typeof(GameObject));
				yield return requestAll;

				if (requestAll.asset != null)
				{
					diskObjectFront = requestAll.asset as GameObject;
					diskObjectBack = requestAll.asset as GameObject;
					break;
				}

				var requestFront = bundle.LoadAssetAsync("Front_" + bundleName, typeof(GameObject));
				yield return requestFront;

				var requestBack = bundle.LoadAssetAsync("Back_" + bundleName, typeof(GameObject));
				yield return requestBack;

				if (requestFront.asset != null && requestBack.asset != null)
				{
					diskObjectFront = requestFront.asset as GameObject;
					diskObjectBack = requestBack.asset as GameObject;
					break;
				}
			}
			while (false);
		}

		// Installs nothing unless all wheel anchors exist and both models were found.
		if (disksObject.Wheels.Any(x => x == null)
			|| diskObjectBack == null
			|| diskObjectFront == null)
        {
			carBuilder.GarageLoader.SetActive(false);
			yield break;
		}

		// The front model is used twice and the back model twice, in the same FL, FR, BL, BR order
		// as diskNames.
		GameObject instDiskFrontLeft = Instantiate(diskObjectFront);
		GameObject instDiskFrontRight = Instantiate(diskObjectFront);
		GameObject instDiskBackLeft = Instantiate(diskObjectBack);
		GameObject instDiskBackRight = Instantiate(diskObjectBack);

		// Requires a scene object named "Disks" carrying instalDisksScena2; its diskIndex becomes
		// the suffix of the new rim names.
		int diskIndexFromDisksScript = GameObject.Find("Disks").GetComponent<instalDisksScena2>().diskIndex;
		GameObject[] disks = { instDiskFrontLeft, instDiskFrontRight, instDiskBackLeft, instDiskBackRight };
		bool Paintable = false;

		DiskPainterController PainterController = RootContainer.RC.painterController;
		// The painter's list is refilled with one new DiskPainter per instance, and Paintable
		// comes from InstallDisk on the front prefab.
		if (PainterController != null)
		{
			PainterController.Painters.Clear();
			foreach (var diskObject in disks)
			{
				var diskPainter = diskObject.AddComponent<DiskPainter>();
				diskPainter.Init();
				PainterController.Painters.Add(diskPainter);
			}

			Paintable = PainterController.InstallDisk(diskObjectFront, true);
		}
		// AllParts is refilled with every DiskPart currently in the scene.
		var parts = FindObjectsOfType<DiskPart>();
		if (PainterController != null)
		{
			PainterController.AllParts.Clear(); 
			foreach (var part in parts)
			{
				PainterController.AllParts.Add(part);
			}
		}
		Destroy(loaderImg);
		carBuilder.GarageLoader.SetActive(false);
		loaderImg = null;



		var disk = args.Extra as CarDisk;
		// Rims with id 0 are not saved as the current rim.
		if (disk != null && disk.id != 0)
		{
			PlayerPrefs.SetString("saveDiskJson", JsonUtility.ToJson(disk));
		}
		// Finds the rim button whose NestedObject is this same CarDisk instance. When none is
		// found, for example for an OEM disk, btn stays null and ConfigDisks only closes open
		// panels.
		if (loaderImg == null)
		{
			MenuButton btn = null;
			foreach (MenuButton candidate in DisksButtonList)
			{
				if (candidate != null && candidate.NestedObject == disk)
				{
					btn = candidate;
					break;
				}
			}

			ConfigDisks(btn, Paintable);
		}
		scaleDiskAction.DestroyToys();
		scaleDiskAction.DestroyToys();
		// Removes every child of each wheel anchor whose name does not contain "toy", so old rims
		// go and toys stay; Destroy takes effect at frame end.
		for (int i = 0; i < 4; ++i)
        {
			foreach (Transform child in disksObject.Wheels[i].transform)
            {
				if (!child.name.Contains("toy"))
					Destroy(child.gameObject);
            }
			
        }
		// Each instance is parented to its anchor with unit local scale and the anchor's world
		// position and rotation; with diskIndex 3 the names are "diskFL3" through "diskBR3".
		for (int i = 0; i < 4; ++i)
		{
			disks[i].name = diskNames[i] + diskIndexFromDisksScript;
			disks[i].transform.parent = disksObject.Wheels[i].transform;
			disks[i].transform.localScale = new Vector3(1, 1, 1);
			disks[i].transform.position = disksObject.Wheels[i].transform.position;
			disks[i].transform.rotation = disksObject.Wheels[i].transform.rotation;
		}

		// Outside the builder path, toyN comes from painter.size if one was set, else from the
		// rim's middle diameter minus minDiskDiameter. For example, minD 16 and maxD 19 give (16 +
		// 19) / 2 = 17 by integer division, and a minDiskDiameter of 14 would give toyN 3.
		if (!_builder)
		{
			int diskRadius = (disk.minD + disk.maxD) / 2;

			if (painter.size == -1)
			{
				scaleDiskAction.toyN = diskRadius - scaleDiskAction.minDiskDiameter;
			}
			else
			{
				scaleDiskAction.toyN = painter.size;
			}

			carBuilder.isProcessing = 5;
			carBuilder.tryToPaint2 = 0;
		}
		else
        {
			scaleDiskAction.toyN = DiskDiam;
			carBuilder.tryToPaint2 = 25;
		}
		// Resets the builder flag and painter size so the next install starts from the defaults.
		_builder = false;
		painter.resetBtn.SetActive(false);
		painter.size = -1;
		RootContainer.RC.instalDisks.FreeDisksResources();
    }

    /// <summary>
    /// Создание и добавление на сцену конфигурации для выбранного диска
    /// </summary>
    public void CreateDiskConfigAndAddItToScene(CarDisk disk)
	{
		currentSelectBrandDisk = disk;
		if (!String.IsNullOrEmpty(currentSelectBrandDisk.GetBundle()))
		{
			RootContainer.RC.painterController.ResetPaint();

			LoadAndInstallWithUI(currentSelectBrandDisk, null);

			if (disk.id != 0)
			{
				string jsonDisk = JsonUtility.ToJson(disk);
				PlayerPrefs.SetString("saveDiskJson", jsonDisk);
			}
		}
		
	}

	/// <summary>
	/// Closes the current config panel and shows again the restore buttons of every child config
	/// panel. With a button, it puts a new panel at the button's sibling index and hides the
	/// button, so the panel takes its slot in the row.
	/// </summary>
	public void ConfigDisks(MenuButton button = null, bool paintable = false)
	{
		if (currentDiskConfig != null && currentDiskConfig.RestoreButton != null)
		{
			currentDiskConfig.RestoreButton.SetActive(true);
			Destroy(currentDiskConfig.gameObject);
		}

		var panels = GetComponentsInChildren<DiskConfigPanel>();
		foreach (var MyPanel in panels)
		{
			if (MyPanel.RestoreButton != null)
			{
				MyPanel.RestoreButton.gameObject.SetActive(true);
			}
		}

		if (button == null)
		{
			return;
		}

		DiskConfigPanel configPanel = Instantiate(diskConfig);

		configPanel.RestoreButton = button.gameObject;

		this.currentDiskConfig = configPanel;
		
		restoreButton = button;
		int savedIndex = button.transform.GetSiblingIndex();
		configPanel.transform.SetParent(DisksFrame.transform);
		configPanel.transform.SetSiblingIndex(savedIndex);
		// A panel at the front of the row gets the same 100 left padding as long lists.
		if (savedIndex == 0)
		{
			DisksLayout.padding.left = 100;
		}
		else if (savedIndex == configPanel.transform.childCount)
        {
			Debug.Log("Last child...");
        }
		button.gameObject.SetActive(false);
		configPanel.name = diskConfigName;
		var oldScale = disksObject.Wheels[0].transform.localScale;
		int maxD = currentSelectBrandDisk.maxD;
		int minD = currentSelectBrandDisk.minD;
		// The range is put in order before use, so a reversed record still scales correctly.
		if (maxD < minD) { int swap = maxD; maxD = minD; minD = swap; }
		float scale = 1;
		// A single-size rim uses its own diameter; a range uses one below its maximum, so 16-18
		// scales for 17.
		if (maxD == minD)
        {
			scale = scaleDiskAction.ScaleForDiameter(maxD);
		}
		else
        {
			scale = scaleDiskAction.ScaleForDiameter(maxD - 1);
		}
		// The scale and the toyN that SetDiameter leaves are stored in PlayerPrefs "floatKeyDisk"
		// and "intKeyDisk".
		PlayerPrefs.SetFloat("floatKeyDisk", scale);
		scaleDiskAction.SetDiameter(scale);
		PlayerPrefs.SetInt("intKeyDisk", scaleDiskAction.toyN);
		configPanel.TitleText.text = currentSelectBrandDisk.colname;
		configPanel.BodyText.text = currentSelectBrandDisk.model;
		
		configPanel.SetupWhereToBuy(currentSelectBrandDisk.mader_id);
		// For this one brand id the where-to-buy control is hidden.
		if (lastBrand.id == "1683")
		{
			configPanel.WhereToBuy.gameObject.SetActive(false);
		}
		configPanel.SetCanPaint(paintable);

		configPanel.Image.SetImage(button.ImageResource);
		StartCoroutine(configPanel.Image.LoadImage());

		configPanel.MyRect.localScale = new Vector3(1, 1, 1);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Hides Back and, when a list was already shown, reactivates this object and reloads brands
	/// with the current RadiusFilter.
	/// </summary>
	public void ReturnToDiskBrands(int id)
    {
		BackButton.gameObject.SetActive(false);
		if (isBrandDiskShowed)
        {
			gameObject.SetActive(true);
			StartCoroutine(LoadBrandsAndCreateButtons(RadiusFilter));
		}
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Resets the brand header to the placeholder sprite made fully transparent, shows the brand
	/// frame and waits one frame before requesting brands for the body and mode. Page and the
	/// visible frame are switched even when the request returns no data.
	/// </summary>
	public IEnumerator LoadBrandsAndCreateButtons(int radius = 15)
	{
		this.AllWheelsButton.SetActive(true);
		this.OEMButton.SetActive(true);
		BrandImage.transform.parent.gameObject.SetActive(false);
		BrandImage.sprite = LoadBrand;
		BrandImage.color = Color.clear;

		int kuzov = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson")).id;

		this.BrandsFrame.gameObject.SetActive(true);
		this.BackButton.gameObject.SetActive(false);
		yield return null;
		bool isCached = false;

		var request = ApiFactory.WheelBrandsRequestByDiameter(out isCached, kuzov, (int)currentMode, scaleDiskAction.minDiskDiameter, 24);
		if (!isCached)
			yield return request.MakeRequest();

		Debug.Log("888");
		Page = CurrentPage.Brands;
		DisksRootPanel.EnablePanel(BrandsFrame);
		

		if (request.Data == null)
			yield break;

		// Rebuilds when the count differs or any position has a different id or udate, so the same
		// brands in a new order also cause a rebuild; otherwise the existing buttons stay and no
		// rims are fetched.
		bool needRecreate = false;
		if (brands == null || brands.Length != request.Data.Length)
			needRecreate = true;
		else
			for (int i = 0; i < brands.Length; i++)
				if (brands[i].udate != request.Data[i].udate || brands[i].id != request.Data[i].id)
				{
					needRecreate = true;
					break;
				}

		brands = request.Data;
		isBrandDiskShowed = true;

		if (needRecreate)
		{
			// The maker filter reads the rims of the current mode, so they are loaded first.
			yield return MakeDiskRequest();
			if (brandsCoroutine != null)
				StopCoroutine(brandsCoroutine);

			// Yielding the Coroutine waits for the rebuild to finish before the handle is cleared.
			yield return brandsCoroutine = StartCoroutine(CreateButtonsBrandsAndAddThemToScene(radius));
			brandsCoroutine = null;
		}
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Matches by the id's string form, saves each match as the current rim, and returns the last
	/// match's JSON or an empty string when none matches.
	/// </summary>
	public string GetDisk(string id)
    {
		string diskResult = string.Empty;

		foreach (var disk in data)
		{
			if (id == disk.id.ToString())
			{
				diskResult = JsonUtility.ToJson(disk);
				PlayerPrefs.SetString("saveDiskJson", diskResult);
			}
		}
		return diskResult;
	}

	/// <summary>
	/// Hides the mode buttons, shows the brand header and requests the brand's rims for the body
	/// and mode. A null answer is logged and leaves the rim list as it was.
	/// </summary>
	public IEnumerator LoadBrandDisksAndCreateButtons(int brandId)
	{
		AllWheelsButton.SetActive(false);
		OEMButton.SetActive(false);
		BrandImage.transform.parent.gameObject.SetActive(true);
		int kuzov = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson")).id;

		bool isCached = false;
		var request = ApiFactory.DiskRequest(kuzov, brandId, (int)currentMode, out isCached);
		if (!isCached)
			yield return request.MakeRequest();
		Debug.Log("999");
		if (request.Data == null)
		{
			Debug.LogErrorFormat("request.Data == null {0}", JsonUtility.ToJson(request.Answer));
			yield break;
		}

		// SingleOrDefault gives null when no brand has this id and throws when more than one does;
		// the logo load on the next line reads lastBrand.
		lastBrand = brands.Where(x => x.id == brandId + "").SingleOrDefault();
		StartCoroutine(LoadBrandLogo(lastBrand.image.src, lastBrand.udate));
		BackButton.gameObject.SetActive(true);
		Page = CurrentPage.Disks;
		DisksRootPanel.EnablePanel(DisksFrame);

		bool needRecreate = false;
		if (brandDisks == null || brandDisks.Length != request.Data.Length)
			needRecreate = true;
		else
			for (int i = 0; i < brandDisks.Length; i++)
				if (brandDisks[i].udate != request.Data[i].udate || brandDisks[i].id != request.Data[i].id)
				{
					needRecreate = true;
					break;
				}
		needRecreate = true;
		brandDisks = request.Data;
		isBrandDiskShowed = true;

		if (needRecreate)
		{
			if (brandDisksCoroutine != null)
				StopCoroutine(brandDisksCoroutine);

			yield return brandDisksCoroutine = StartCoroutine(CreateButtonsBrandDisksAndAddThemToScene());
			brandDisksCoroutine = null;
		}
		else
		{
			ReshowConfig();
		}
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Starts loading the brand logo and makes the header opaque white, undoing the transparent
	/// color set for the brand page.
	/// </summary>
	private IEnumerator LoadBrandLogo(string image, string udate)
    {
		BrandImage.GetComponent<ImageCachable>().SetImage(new ResourceObject(image, udate));
		StartCoroutine(BrandImage.GetComponent<ImageCachable>().LoadImage());
		BrandImage.color = new Color32(255, 255, 255, 255);
		yield return null;
	}

	/// <summary>
	/// Puts an open config panel back in place of its button; if the panel is gone, the button is
	/// shown again instead.
	/// </summary>
	protected void ReshowConfig()
	{
		if (restoreButton != null)
		{
			Debug.Log("Hiding restore button");
			restoreButton.gameObject.SetActive(false);

			if (currentDiskConfig != null)
				currentDiskConfig.gameObject.SetActive(true);
			else
				restoreButton.gameObject.SetActive(true);

		}
	}

	/// <summary>
	/// Caches downloaded images as PNG files named by ApiFactory.UrlToFilename under
	/// persistentDataPath/images, and loads from that file when it exists.
	/// </summary>
	IEnumerator LoadImage(string url, Image img, string width, string height)
	{
		string imageCachePath = Application.persistentDataPath + "/images/";
		string newUrl = ApiFactory.UrlToFilename(url);
		Sprite newSprite = null;
		int imgWidth = 0;
		int imgHeight = 0;

		int.TryParse(width, out imgWidth);
		int.TryParse(height, out imgHeight);

		if (!File.Exists(imageCachePath + newUrl + ".png"))
		{
			WWW www = new WWW(url);

			while (!www.isDone)
			{
				yield return null;
			}

			File.WriteAllBytes((imageCachePath + newUrl + ".png"), www.bytes);
			// The sprite rect comes from the width and height strings. Values that fail to parse give 0,
			// which makes the rect empty.
			newSprite = Sprite.Create(www.texture, new Rect(0, 0, imgWidth, imgHeight), new Vector2(0.5f, 0.5f), 100.0f);
			Debug.Log("SAVE TO CACHE####################");

		}
		else
		{
			byte[] bytes = File.ReadAllBytes(imageCachePath + newUrl + ".png");
			Texture2D texture = new Texture2D(imgWidth, imgHeight);
			// Texture2D.LoadImage resizes the texture to the file's image size, so the constructor
			// size does not decide the texture size; the sprite rect still uses the parsed values.
			texture.LoadImage(bytes);
			newSprite = Sprite.Create(texture, new Rect(0, 0, imgWidth, imgHeight), new Vector2(0.5f, 0.5f), 100.0f);

			Debug.Log("FROM CACHE!!!!!!!!!!!!!!!!!!!!");
		}

		img.sprite = newSprite;
		ColorBlock cb = img.gameObject.GetComponent<Button>().colors;
		cb.normalColor = new Color(255f, 255f, 255f, 255f);
		img.gameObject.GetComponent<Button>().colors = cb;

		yield return cb;
	}

	/// <summary>
	/// Fires stButtonEvent only while stButton reports its current state as true.
	/// </summary>
	public void BackToTheRoots()
    {
		if (stButton.CurrentState)
        {
			stButtonEvent.Invoke();
        }
    }
}
