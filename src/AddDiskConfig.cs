/*
 * Fills the disk configuration panel from the car and disk JSON saved in PlayerPrefs, and runs
 * again each time the object wakes or is re-enabled. For one fixed car id with no saved disk,
 * SetConfig hides the navigation and where-to-buy controls, clears both texts and shows a fixed
 * logo. Otherwise it clears the image and asks the painter controller whether the front-left disk
 * can be painted. When a disk is saved, it then fills the texts from it and picks a logo: the
 * disk's own image when a maker name is set, or else the brand logo of the saved car.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static CarsButtonsPanel;
using static apiDisk;

public class AddDiskConfig : MonoBehaviour
{
    /// <summary>
    /// LoadLogo runs its load coroutine on this object's ImageCachable, so it must be assigned and
    /// carry that component.
    /// </summary>
    public GameObject test;

    DiskConfigPanel ConfigPanel;
    Image DiskImage;
    void Awake()
    {
        ConfigPanel = GetComponent<DiskConfigPanel>();
        // DiskImage is the Image on the first child of the DiskConfigPanel, which Awake requires
        // on the same GameObject.
        DiskImage = ConfigPanel.transform.GetChild(0).gameObject.GetComponent<Image>();
        // Unity calls OnEnable straight after Awake on an active object, so the first activation
        // runs SetConfig twice.
        SetConfig();
    }

    void OnEnable()
    {
        SetConfig();
    }

    public void SetConfig()
    {
        // PlayerPrefs.GetInt returns 0 when the key is missing. This index is only used below when
        // the saved car has no positive marks_id.
        int brandIndex = PlayerPrefs.GetInt("CurrentCarId");
        int carId = JsonUtility.FromJson<CarKuzov>(PlayerPrefs.GetString("saveCarJson")).id;

        // This branch is taken only for this one car id and only while no disk JSON exists. Once a
        // disk is saved, the general path below runs for this car as well.
        if (carId == 25671 && !PlayerPrefs.HasKey("saveDiskJson"))
        {
            ConfigPanel.NextButton.SetActive(false);
            ConfigPanel.PrevButton.SetActive(false);
            ConfigPanel.WhereToBuy.gameObject.SetActive(false);
            ConfigPanel.TitleText.text = string.Empty;
            ConfigPanel.BodyText.text = string.Empty;
            StartCoroutine(LoadLogo("https://test.cars.example/storage/images/56/116/92166ada0192aac6be048fdcd0fbbeb7koenigsegg.png", 1479477169));
        }
        else
        {
            var info = JsonUtility.FromJson<apiDisk.CarDisk>(PlayerPrefs.GetString("saveDiskJson"));
            // The old logo is cleared and made fully transparent so it cannot show for the new
            // disk. LoadLogo sets the colour back to white.
            DiskImage.sprite = null;
            DiskImage.color = Color.clear;
            // Painter availability is updated before the null check below, so it is refreshed even
            // when no disk is saved.
            bool paintable = RootContainer.RC.painterController.InstallDisk(RootContainer.RC.instalDisks.FL, false);
            ConfigPanel.SetCanPaint(paintable);
            // No disk saved yet for this car: there is nothing more to show.
            if (info == null)
                return;
            // A mader_id of 0 counts as no maker, so there is nowhere to buy and the button stays
            // hidden.
            if (info.mader_id == 0)
            { ConfigPanel.WhereToBuy.gameObject.SetActive(false); }
            else
            {
                ConfigPanel.WhereToBuy.gameObject.SetActive(true);
                ConfigPanel.SetupWhereToBuy(info.mader_id);
            }

            // This must run after the block above: for this one maker id it hides the button that
            // was just shown and bound.
            if(info.mader_id == 1683)
                ConfigPanel.WhereToBuy.gameObject.SetActive(false);

            ConfigPanel.TitleText.text = info.colname;
            ConfigPanel.BodyText.text = info.model;

            // A real maker name loads the disk's own image. An empty name and "none" both fall
            // back to the car's brand logo in the two branches below, and those branches use the
            // same logic.
            if (info.mader_name != "none" && info.mader_name != string.Empty)
            {
                StartCoroutine(LoadLogo( info.image.src, info.udate));
            }
            else if (info.mader_name == string.Empty)
            {
                var carInfo = JsonUtility.FromJson<CarKuzov>(PlayerPrefs.GetString("saveCarJson"));
                int brandId = carInfo.marks_id;

                // Tuning cars get no brand logo here. For "none" they get the BrandLogo preference
                // at the end instead.
                if (!carInfo.isTuning)
                {
                    if (brandId > 0)
                    {
                        // Brands are matched by comparing marks_id, as text, with item.id. A load
                        // is started for every brand that matches.
                        foreach (CarsButtonsPanel.CarBrand item in RootContainer.RC.Cars.brands)
                        {
                            if(brandId.ToString() == item.id)
                            {
                                StartCoroutine(LoadLogo(item.image, item.udate));
                            }
                        }
                    }
                    else if (brandIndex >= 0 && brandIndex < RootContainer.RC.Cars.brands.Length)
                    {
                        StartCoroutine(LoadLogo(RootContainer.RC.Cars.brands[brandIndex].image, RootContainer.RC.Cars.brands[brandIndex].udate));
                    }
                }
            }
            else
            {
                var brandInfo = JsonUtility.FromJson<CarKuzov>(PlayerPrefs.GetString("saveCarJson"));
                int markId = brandInfo.marks_id;

                if (!brandInfo.isTuning)
                {
                    if (markId > 0)
                    {
                        foreach (CarsButtonsPanel.CarBrand item in RootContainer.RC.Cars.brands)
                        {
                            if (markId.ToString() == item.id)
                                StartCoroutine(LoadLogo(item.image, item.udate));
                        }
                    }
                    else if (brandIndex >= 0 && brandIndex < RootContainer.RC.Cars.brands.Length)
                    {
                        StartCoroutine(LoadLogo(RootContainer.RC.Cars.brands[brandIndex].image, RootContainer.RC.Cars.brands[brandIndex].udate));
                    }
                }
            }

            var savedCar = JsonUtility.FromJson<CarKuzov>(PlayerPrefs.GetString("saveCarJson"));
            // For a tuning car whose disk maker is "none", this is the only logo that loads. It
            // uses an empty udate through the string overload.
            if (savedCar.isTuning && info.mader_name == "none")
            {
                var brandLogo = PlayerPrefs.GetString("BrandLogo");
                StartCoroutine(LoadLogo(brandLogo, string.Empty));
            }
        }
    }

    /// <summary>
    /// The overloads differ only in the udate type that ResourceObject accepts. Each sets the
    /// resource on DiskImage's ImageCachable, starts LoadImage on test's ImageCachable, makes the
    /// image opaque white, and then yields one frame.
    /// </summary>
    private IEnumerator LoadLogo(string image, ulong udate)
    {
        DiskImage.gameObject.GetComponent<ImageCachable>().SetImage(new ResourceObject(image, udate));
        StartCoroutine(test.GetComponent<ImageCachable>().LoadImage());
        DiskImage.color = Color.white;
        yield return null;
    }

    private IEnumerator LoadLogo(string image, string udate)
    {
        DiskImage.gameObject.GetComponent<ImageCachable>().SetImage(new ResourceObject(image, udate));
        StartCoroutine(test.GetComponent<ImageCachable>().LoadImage());
        DiskImage.color = Color.white;
        yield return null;
    }
}
