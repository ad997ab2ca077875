using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using static Garage.GarageApiAnswers;
using UnityEngine.Events;
using Tools;

public class BrakesPanel : MonoBehaviour, IBundleDownloaded {

	public RectTransform BrandsFrame;
	public RectTransform BrakesFrame;
	public GameObject buttonBrakes;
	public GameObject buttonBrakesConfig;
	public GameObject buttonBrands;
	public GameObject buttonBuy; 
	public Button BackButtonToConfig;
	public Button BackButtonToBrands;
	public GameObject BrandLogo;
	public GameObject BrakesLogo;
	public bool configEnable;
	public GameObject restoreButton;
	public int index;
	public GameObject config;
	public BrandBrakes[] brands;
	public TuningBrakes[] brakes;
	public BrandBrakes CurrentBrand;
	public TuningBrakes CurrentBrakes;
	public bool loadC;

	void Start () {
		StartCoroutine (CreateBrakesBrands ());
	}
	void OnEnable () {
	}

	// Загружаем с сервера марки тормозов
	public IEnumerator CreateBrakesBrands () {
		ShowBrandsFrame();

		bool isCached = false;
		var request = ApiFactory.BrakesBrands(out isCached,0,0);
		// A cached request already holds its data, so the network call is made only on a cache
		// miss.
		if (!isCached)
			yield return request.MakeRequest ();
		// A missing answer is logged and leaves the brands list empty.
		if (request.Data == null)
		{
			Debug.LogErrorFormat("request.Data == null {0}", JsonUtility.ToJson(request.Answer));
			yield break;
		}
		brands = request.Data;

		foreach (var brand in request.Data) {
			GameObject button = Instantiate (buttonBrands);
			button.transform.parent = BrandsFrame.transform;
			button.transform.localScale = new Vector3 (1, 1, 1);
			button.gameObject.GetComponent<ImageCachable> ().SetImage (new ResourceObject (brand.image.src, brand.image.udate));
			StartCoroutine (button.gameObject.GetComponent<ImageCachable> ().LoadImage ());
			// Each button captures its own brand, so a click loads the models of that brand.
			button.GetComponent<Button> ().onClick.AddListener (delegate {
				CurrentBrand = brand;
				StartCoroutine (CreateBrakes (brand.id));
			});
		}
	}

	// Загружаем тормоз с выбранного бренда
	public IEnumerator CreateBrakes(int brand_id){

		bool isCached = false;
		var request = ApiFactory.Brakes(out isCached,brand_id,0);
		if (!isCached)
			yield return request.MakeRequest ();
		if (request.Data == null)
		{
			Debug.LogErrorFormat("request.Data == null {0}", JsonUtility.ToJson(request.Answer));
			yield break;
		}
		brakes = request.Data;

		// Чистим все карточки с тормозами
		foreach (Transform child in BrakesFrame.GetComponentInChildren<Transform>(true)) {
			Destroy (child.gameObject);
		}
		// показываем ui для просмотра тормозов
		BrandsFrame.gameObject.SetActive (false);
		BrakesFrame.gameObject.SetActive (true);
		BackButtonToBrands.gameObject.SetActive (true);
		BackButtonToConfig.gameObject.SetActive (false);
		BrandLogo.SetActive (true);
		BrakesLogo.SetActive (false);

		// CurrentBrand is set by the brand button just before this coroutine starts, so the logo
		// matches the chosen brand.
		StartCoroutine(LoadBrandLogo(CurrentBrand.image.src, CurrentBrand.image.udate));
		yield return null;
		
		foreach (TuningBrakes brake in request.Data) {
			GameObject bttn = Instantiate (buttonBrakes);
			bttn.transform.parent = BrakesFrame.transform;
			bttn.transform.localScale = new Vector3 (1, 1, 1);
			// название
			bttn.transform.GetChild(0).gameObject.GetComponent<Text>().text = brake.title;
			// картинка
			bttn.GetComponent<ImageCachable> ().SetImage (new ResourceObject (brake.image.src, brake.image.udate));
			StartCoroutine (bttn.GetComponent<ImageCachable> ().LoadImage ());
			// Назначаем прослушку кнопке
			bttn.GetComponent<Button> ().onClick.AddListener (delegate {

				// Installing starts first, and the download callback later writes the same brake
				// to PlayerPrefs again when it completes.
				LoadBundleModelBodyAndAddToScene(brake);

				// Выбираем тормоз
				PlayerPrefs.SetString ("Brakes", JsonUtility.ToJson (brake));
				PlayerPrefs.Save ();
				// Показываем карточку тормоза с выбором цвета
				index = bttn.transform.GetSiblingIndex ();
				bttn.gameObject.SetActive (false);
				if (config != null)
					Destroy (config);
				// The previously hidden card is shown again before the new one is hidden, so at
				// most one card is replaced at a time.
				if (restoreButton != null)
					restoreButton.SetActive (true);
				restoreButton = bttn.gameObject;
				StartCoroutine (ShowConfig (brake));
			});
		}
		yield return null;
	}

	public IEnumerator ShowConfig(TuningBrakes brake){
		configEnable = true;
		// показуем
		config = Instantiate (buttonBrakesConfig);
		config.transform.parent = BrakesFrame.transform;
		// This relies on index having been set by the card click just before.
		config.transform.SetSiblingIndex (index);
		config.transform.localScale = new Vector3 (1, 1, 1);
		config.transform.GetChild (1).GetComponent<Text> ().text = brake.title;
		config.GetComponent<ImageCachable> ().SetImage(new ResourceObject (brake.image.src,brake.image.udate));
		StartCoroutine (config.GetComponent<ImageCachable> ().LoadImage ());

		// назначаем прослушки на кнопки
		config.transform.Find ("ButtonBuy").GetComponent<Button> ().onClick.AddListener (delegate {
			Singleton<Client.TransmitterToClient>.Instance.OpenTuningsOnMap(brake.brand_id);
			Debug.Log ("Setup Button Buy");});
		config.transform.Find ("ButtonPaint").GetComponent<Button> ().onClick.AddListener (delegate {
			RootContainer.RC.BrakesPainterSwitcher.EnablePainter (true);});

		// Показываем и скрываем чисто для релиза
		config.transform.Find ("ButtonPaint").gameObject.SetActive (false);
		yield return null; 
	}
	// ui для показа ui с марками тормозов
	public void ShowBrandsFrame(){
		// Nothing is changed while this panel is inactive.
		if (gameObject.activeSelf) {
			BrandLogo.SetActive (false);
			BrakesLogo.SetActive (false);
			configEnable = false;
			BrandsFrame.gameObject.SetActive (true);
			BrakesFrame.gameObject.SetActive (false);
			BackButtonToBrands.gameObject.SetActive (false);
			BackButtonToConfig.gameObject.SetActive (true);
		}
	}
	// загружаем логотип выбранного бренда
	private IEnumerator LoadBrandLogo (string image, string udate) {
		var brandLogo = BrandLogo.transform.GetChild (0).GetComponent<Image> ();
		brandLogo.GetComponent<ImageCachable> ().SetImage (new ResourceObject (image, udate));
		StartCoroutine (brandLogo.GetComponent<ImageCachable> ().LoadImage ());
		brandLogo.color = Color.white;
		yield return null;
	}
	/// <summary>
	/// Only completed downloads of the brakes asked for last are used; the rear-left and front-left
	/// groups are loaded one after another and passed to the installer.
	/// </summary>
	public IEnumerator ProceedBundle(BundleDownloadingArgs args)
	{
		if (args.Action != BundleDownloadingArgs.EventType.Completed || ((TuningBrakes)args.Extra).id != CurrentBrakes.id)
			yield break;

		var bundle = args.Bundle;
		var bundleName = args.BundleName;

		if (bundle == null)
		{
			Debug.LogError("Null bundle? o_O");
			yield break;
		}

		var bundleRequestBl = bundle.LoadAssetAsync("group_bl", typeof(GameObject));
		yield return bundleRequestBl;
		var bundleRequestFl = bundle.LoadAssetAsync("group_fl", typeof(GameObject));
		yield return bundleRequestFl;
		var brakes_bl = bundleRequestBl.asset as GameObject;
		var brakes_fl = bundleRequestFl.asset  as GameObject;

		Brakes.InstalBrakes (brakes_fl, brakes_bl, loadC);
	}

	//функция загрузки тормозов в игру 
	public void LoadBundleModelBodyAndAddToScene (TuningBrakes brakes, bool loadColors = false){
		// The colour flag and the brakes are stored in fields because ProceedBundle reads them later
		// when the bundle arrives; a download that ends after a later choice is then left unused.
		loadC = loadColors;
		CurrentBrakes = brakes;


		ResourceObject resource = new ResourceObject (brakes.bundleAndr, brakes.udate);


		bool isOk = BundleDownloader.Single.Download(resource, brakes, args =>
		{
		// Progress and Default events are ignored; only completion of the last choice reveals
		// painting on its card, if one is shown, and saves the selection.
		if (args.Action == BundleDownloadingArgs.EventType.Progress)
			return;

		if (args.Action == BundleDownloadingArgs.EventType.Unknown)
			return;

		if (args.Action == BundleDownloadingArgs.EventType.Completed && brakes.id == CurrentBrakes.id)
		{
			if (config != null)
				config.transform.Find ("ButtonPaint").gameObject.SetActive (true);
			PlayerPrefs.SetString ("Brakes", JsonUtility.ToJson (brakes));
			PlayerPrefs.Save ();
		}
                },  this, true);
	}
}
