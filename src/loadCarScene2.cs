/*
 * Installs the car at scene start and manages related saved state: default car and disk records in
 * PlayerPrefs, disk paint and size, loading a disk by brand and id, and an info camera. Start
 * installs either the test prefab or the named resource through RootContainer.RC.carContainer. It
 * writes defaults only when no car record or pending tuning id is saved, and finally allows the
 * info camera to be shown.
 */
using System;
using Assets.Scripts;
using UnityEngine;
using System.Collections;

public class loadCarScene2 : MonoBehaviour
{
	public string CarResourceName;
	public GameObject ForTestCarPrefab;
	private int carIndex;
	private bool canShowInfoCam = false;
	public GameObject InfoCam;
	private GameObject infoCamInstance;
	private float adoptedScale;
	public int DefaultDiskDiam = 19;

	protected GameObject CarResource;

	/// <summary>
	/// Unloads the held asset, then any other unreferenced assets, and clears the field; with
	/// nothing held it returns at once.
	/// </summary>
	public void FreeCarResource()
	{
		if (CarResource == null)
			return;

		Resources.UnloadAsset(CarResource);
		Resources.UnloadUnusedAssets();
		CarResource = null;
	}

	void Start()
	{
		bool usedSD = false;

		carIndex = instalCar.carIndex;

		// A test prefab set in the inspector takes precedence and returns early, skipping the
		// resource load and the PlayerPrefs defaults.
		if (ForTestCarPrefab != null)
		{
			var prefab= ForTestCarPrefab;
			if (prefab == null)
				throw new ArgumentNullException("CarResorceName");

			RootContainer.RC.carContainer.InstallCar(prefab, null, false, true);
			canShowInfoCam = true;
			return;
		}

		// A missing or non-GameObject resource stops Start with an exception, leaving
		// canShowInfoCam false so the info camera can't be shown.
		GameObject carPrefab = Resources.Load(CarResourceName) as GameObject;
		if (carPrefab == null)
			throw new ArgumentNullException("CarResorceName");
        RootContainer.RC.carContainer.InstallCar(carPrefab, null, false, true);

		if (!PlayerPrefs.HasKey("saveCarJson") || String.IsNullOrEmpty(PlayerPrefs.GetString("saveCarJson")))
		{
			if (!PlayerPrefs.HasKey("NeedToLoadTuningId"))
			{
				SetDefaultPP();
			}
		}
		
		canShowInfoCam = true;
		return;
	}


    void SetDefaultPP()
	{
		// Stores a fixed default car record under the key Start checks; any existing disk record
		// is replaced too.
		string defaultCarJson = "{\"marks_id\":25671,\"id\":25671,\"name\":\"Regera I'15\",\"bundle\":\"https://api.velvevo.example/storage/bundles/25671\",\"bundleAndr\":\"https://api.velvevo.example/storage/bundlesAndr/25671\",\"OEMWheel\":{\"OEM_wheel_id\":9848,\"OEM_wheel_minD\":20,\"OEM_wheel_maxD\":20,\"bundleOEM\":\"https://api.velvevo.example/storage/disks/9848\",\"udateOEM\":1502449450,\"bundleOEMAndr\":\"https://api.velvevo.example/storage/disksAndr/9848\",\"udateOEMAndr\":1502952832},\"Salon\":{\"bundleIOS\":\"\",\"udateIOS\":\"1506683711\",\"bundleAndr\":\"\",\"udateAndr\":\"1506683711\"},\"size_len\":0.0,\"size_width\":0.0,\"size_height\":0.0,\"front_os\":\"0\",\"rear_os\":\"0\",\"front_indent\":\"0\",\"front2rear\":\"0\",\"image\":\"https://api.velvevo.example/storage/images/thumbs/cxy/57/25671/610208-300-150.png\",\"udate\":\"1506683711\",\"parketnik\":false,\"interior\":true,\"tuningId\":0,\"isTuning\":false}";        PlayerPrefs.SetString("saveCarJson", defaultCarJson);

		string defaultDiskJson = "{\"id\":9848,\"mader_id\":1683,\"mader_name\":\"OEM\",\"bundle\":\"https://api.velvevo.example/storage/disks/9848\",\"bundleAndr\":\"https://api.velvevo.example/storage/disksAndr/9848\",\"iscustom\":false,\"metod\":\"ALLOY\",\"forged\":\"1\",\"model\":\"KOENIGSEGG REGERA 2016\",\"colname\":\"\",\"colname2\":\"\",\"isconf\":true,\"udate\":1506686415,\"minD\":20,\"maxD\":20,\"minW\":0,\"maxW\":0,\"image\":{\"id\":\"1858609\",\"src\":\"https://api.velvevo.example/storage/images/thumbs/cxy/44/9848/1858609-150-150.png\",\"title\":\"\",\"width\":\"150\",\"height\":\"150\",\"udate\":\"1502454779\"}}";
		PlayerPrefs.SetString("saveDiskJson", defaultDiskJson);
		scaleDiskAction.toyN = 5;
    }   

    void RestoreDiskInfo()
	{
		Debug.Log(PlayerPrefs.GetString("savedDiskPaint"));
		// When the helper returns null the method ends here and scaleDisks is skipped; the painter
		// itself is optional.
		DiskPaintInfo paintInfo = Util.GetFromPrefs<DiskPaintInfo>("savedDiskPaint");
		if (paintInfo == null) return;
	    if (RootContainer.RC.painterController != null)
	    {
	        RootContainer.RC.painterController.SetPaintParts(paintInfo);
	    }
		scaleDisks();
	}

    public IEnumerator LoadDiskWithBrandAndId(int brand, int id)
    {
        bool isCached = false;
        // A cached request already holds its data, so the request is made and awaited only when
        // isCached is false.
        var rqBrand = ApiFactory.DiskRequest(0, brand, 0, out isCached);
        if (!isCached) yield return rqBrand.MakeRequest();


        var fullData = rqBrand.Data;
        if (fullData == null)
        {
            UnityEngine.Debug.LogErrorFormat("Unable to load brand and id wheel {0}, {1}", brand, id);
            yield break;
        }

        // То, что выбрал пользователь. Min/max могут быть 0
        
        foreach (var element in fullData)
        {
            // Only the first element whose id matches is installed; if none matches, the coroutine
            // ends without installing anything.
            if (element.id != id) continue;

            RootContainer.RC.DiskApi.LoadAndInstallWithUI(element, () =>
            {
                int sizeApply = element.minD;

                // A minD of 0 falls back to 19; with minD 20 the log reads "Selecting size... 20
                // (4)".
                if (sizeApply == 0) sizeApply = 19;
                Debug.LogFormat("Selecting size... {0} ({1})", sizeApply, sizeApply - 16);
            });
            break;
        }
    }

    public void scaleDisks()
    {
        // The saved int is used only while a disk record also exists; otherwise DefaultDiskDiam,
        // 19 unless set in the inspector, is converted to a scale and applied.
        if (PlayerPrefs.HasKey("intKeyDisk") && PlayerPrefs.HasKey("saveDiskJson"))
        {
            scaleDiskAction.toyN = PlayerPrefs.GetInt("intKeyDisk");

            return;
        }

        UnityEngine.Debug.LogFormat("Setting diam: {0}", DefaultDiskDiam);
        scaleDiskAction.SetDiameter(scaleDiskAction.ScaleForDiameter(DefaultDiskDiam));
    }

	public void instInfoCam()
	{
		// canShowInfoCam guards against creating the camera twice or destroying it twice.
		if (canShowInfoCam)
		{
			infoCamInstance = Instantiate(InfoCam);
			canShowInfoCam = false;
		}
	}

	public void destroyInfoCam()
	{
		if (!canShowInfoCam)
		{
			Destroy(infoCamInstance);
			canShowInfoCam = true;
		}
	}

}
