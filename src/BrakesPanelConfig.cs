/*
 * Builds the one brakes card in the brakes frame each time the panel is enabled, destroying the
 * previous card first. The content comes from PlayerPrefs. Saved "Brakes" JSON gives the title,
 * the image and working Buy and Paint buttons. Without it, an "OEM Brakes" card is made with those
 * buttons hidden, using a fixed image for one car id or otherwise the image of the brand matching
 * the stored "BrandId".
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using UnityEngine;
using UnityEngine.UI;
using Tools;
using UnityEngine.Networking;
using static Garage.GarageApiAnswers;


public class BrakesPanelConfig : MonoBehaviour
{
	public RectTransform BrandsFrame;
	public RectTransform BrakesFrame;

	public GameObject buttonBrakes;
	public GameObject buttonBrakesConfig;
	public GameObject buttonBrands;
	public GameObject buttonBuy;

	public UnityEngine.UI.Button BackButtonToConfig;
	public UnityEngine.UI.Button BackButtonToBrands;

	public GameObject BrandLogo;
	public GameObject BrakesLogo;

	public bool configEnable;

	public GameObject restoreButton;
	public int index;
	public GameObject config;

	public bool isLoading;

	void OnEnable()
	{
		if (config != null)
		{
			Destroy(config);
		}
		// CreateBrakesBrands does not yield until its end, so the card is built here, before the
		// visibility lines below run.
		StartCoroutine(CreateBrakesBrands());
		BrandLogo.SetActive(false);
		BrakesLogo.SetActive(true);
		// This runs after the coroutine body has already set configEnable to true, so the panel
		// ends up enabled with it false.
		configEnable = false;
		BrandsFrame.gameObject.SetActive(false);
		BrakesFrame.gameObject.SetActive(true);
		BackButtonToBrands.gameObject.SetActive(false);
		BackButtonToConfig.gameObject.SetActive(true);


	}

	public IEnumerator CreateBrakesBrands()
	{
        var savedBrakes = JsonUtility.FromJson<TuningBrakes>(PlayerPrefs.GetString("Brakes"));
        configEnable = true;
		// A null result, meaning no usable saved brakes, selects the OEM card.
		if (savedBrakes == null)
		{
            // Reads the saved car JSON; the one hard-coded id gets a fixed image instead of a
            // brand image.
            int carId = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson")).id;
            if (carId == 25671)
            {
                config = Instantiate(buttonBrakesConfig);
                // Assigning parent keeps the world transform, so the next line forces the local
                // scale back to 1.
                config.transform.parent = BrakesFrame.transform;
                config.transform.localScale = new Vector3(1f, 1f, 1f);
                // Relies on child 1 of the prefab holding the title Text.
                config.transform.GetChild(1).GetComponent<Text>().text = "OEM Brakes";

                config.GetComponent<ImageCachable>().SetImage(new ResourceObject("https://images.example/storage/images/oem-brakes.png", 1479477169));
                StartCoroutine(config.GetComponent<ImageCachable>().LoadImage());

                config.transform.Find("ButtonPaint").gameObject.SetActive(false);
                config.transform.Find("ButtonBuy").gameObject.SetActive(false);
            }
            else
            {
                config = Instantiate(buttonBrakesConfig);
                config.transform.parent = BrakesFrame.transform;
                config.transform.localScale = new Vector3(1f, 1f, 1f);
                config.transform.GetChild(1).GetComponent<Text>().text = "OEM Brakes";
                bool isTuning = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson")).isTuning;
                // Either way the image comes from a brand whose id equals the stored BrandId as a
                // string; if none matches, no image is set before LoadImage runs.
                if (isTuning)
                {
                    foreach (var brand in RootContainer.RC.Cars.brands)
                    {
                        if (brand.id == PlayerPrefs.GetInt("BrandId").ToString())
                        {
                            config.GetComponent<ImageCachable>().SetImage(new ResourceObject(brand.image, brand.udate));
                        }
                    }

                }
                else
                {
                    foreach (var brand in RootContainer.RC.Cars.brands)
                    {
                        if (brand.id == PlayerPrefs.GetInt("BrandId").ToString())
                        {
                            config.GetComponent<ImageCachable>().SetImage(new ResourceObject(brand.image, brand.udate));
                        }
                    }
                }

                StartCoroutine(config.GetComponent<ImageCachable>().LoadImage());
                config.transform.Find("ButtonPaint").gameObject.SetActive(false);
                config.transform.Find("ButtonBuy").gameObject.SetActive(false);
            }

		}
		else
		{
			config = Instantiate(buttonBrakesConfig);
			config.transform.parent = BrakesFrame.transform;
			config.transform.localScale = new Vector3(1f, 1f, 1f);
			config.transform.GetChild(1).GetComponent<Text>().text = savedBrakes.title;
			config.GetComponent<ImageCachable>().SetImage(new ResourceObject(savedBrakes.image.src, savedBrakes.image.udate));
			StartCoroutine(config.GetComponent<ImageCachable>().LoadImage());

			// The lambdas capture savedBrakes, so Buy opens tunings on the map for that saved
			// brand id and Paint turns on the brakes painter.
			config.transform.Find("ButtonBuy").GetComponent<Button>().onClick.AddListener(() => { TransmitterToClient.Instance.OpenTuningsOnMap(savedBrakes.brand_id); Debug.Log("Setup Button Buy"); });
			config.transform.Find("ButtonPaint").GetComponent<Button>().onClick.AddListener(() => {
                RootContainer.RC.BrakesPainterSwitcher.EnablePainter(true);
			});

		}
		yield return null;
	}

}
