/*
 * Applies car parts whose ids were left in PlayerPrefs under keys such as NeedToLoadCarId. It
 * fetches catalogues of disks, tunings, brakes and car bodies through ApiFactory requests and
 * hands each matching item to panels reached through RootContainer.RC. Start begins downloading
 * the disk and tuning catalogues, and Update polls each stored key once and routes its id to the
 * matching Load method. Lookups serialise the chosen item with JsonUtility and write it to
 * PlayerPrefs keys such as saveCarJson, saveDiskJson and intKeyDisk. Several coroutines rewrite
 * the same value once per second for a few seconds after a load.
 */
using System;
using System.Collections;
using UnityEngine;

public class CarPartsLoader : Tools.Singleton<CarPartsLoader>
{
    /// <summary>
    /// Starts true, so Update skips the AR check; CanOpenAr clears it, and Update then opens AR
    /// once if NeedToOpenAr is stored and sets the flag back to true.
    /// </summary>
    public bool openAr =true;
    public bool wheelLoaded;
    public bool tuningLoaded;
    public bool brakesLoaded;
    public bool carLoaded;
    public Tools.OnStartActiveControl onStart;

    /// <summary>
    /// Replaced by GetAllBrakes on each fetch that returns data; a failed fetch keeps the previous
    /// array.
    /// </summary>
    private Garage.GarageApiAnswers.TuningBrakes[] AllBrakes;
    /// <summary>
    /// Disk catalogue, replaced by GetAllDisks; it stays null until the first fetch returns data,
    /// which holds back the wheel check in Update.
    /// </summary>
    private apiDisk.CarDisk[] AllDisks;
    /// <summary>
    /// Tuning catalogue, replaced by GetAllTuning; Update waits until it is non-empty before
    /// reading the tuning key.
    /// </summary>
    public  TuningsButtonsPanel.TuningAerodynamics[] TuningAll;
    public  CarsButtonsPanel.CarKuzov[] a;
    private void Start()
    {
        // A cached request fills its field before Start returns, since a coroutine runs
        // synchronously up to its first yield; an uncached one fills it in a later frame.
        StartCoroutine(GetAllDisks());
       
      
          StartCoroutine(GetAllTuning());
    }
  
    /// <summary>
    /// Arms the one-time NeedToOpenAr check for the next Update.
    /// </summary>
    public void CanOpenAr()
    {
        openAr = false;
    }
    /// <summary>
    /// Each stored request is read once and its key deleted before loading, so a part is not loaded
    /// again on a later start. A wheel or tuning is looked up in its catalogue, so its check waits
    /// for that catalogue; the flag is set even when no key exists, so each check runs once unless
    /// the flag is cleared.
    /// </summary>
    private void Update()
    {

        if (!wheelLoaded && AllDisks != null)
        {
           
            if (PlayerPrefs.HasKey("NeedToLoadDisksId"))
            {
                string disksId = PlayerPrefs.GetString("NeedToLoadDisksId");
                PlayerPrefs.DeleteKey("NeedToLoadDisksId");
                LoadWheelsById(disksId);
            }

            wheelLoaded = true;
        }

        if (!tuningLoaded && TuningAll != null && TuningAll.Length > 0)
        {
            
            if (PlayerPrefs.HasKey("NeedToLoadTuningId"))
            {
                string tuningId = PlayerPrefs.GetString("NeedToLoadTuningId");
                PlayerPrefs.DeleteKey("NeedToLoadTuningId");
                LoadTuningById(tuningId);
            }

            tuningLoaded = true;
        }

        // Brakes need no preloaded catalogue because GetAllBrakes fetches its own, so this check
        // can run on the first frame.
        if (!brakesLoaded)
        {
            
            if (PlayerPrefs.HasKey("NeedToLoadBrakesId"))
            {
                string brakesId = PlayerPrefs.GetString("NeedToLoadBrakesId");
                PlayerPrefs.DeleteKey("NeedToLoadBrakesId");
                LoadBrakesById(brakesId);
            }

            brakesLoaded = true;
        }

        if (!carLoaded)
        {
           
            if (PlayerPrefs.HasKey("NeedToLoadCarId"))
            {
                string carId = PlayerPrefs.GetString("NeedToLoadCarId");
                PlayerPrefs.DeleteKey("NeedToLoadCarId");
                LoadCarById(carId);

            }

            carLoaded = true;
        }
        // The key is deleted only after OpenAr returns, so if OpenAr throws, the key and the false
        // flag both remain and the next frame tries again.
        if (!openAr)
        {
            if (PlayerPrefs.HasKey("NeedToOpenAr"))
            {
                OpenAr();
                PlayerPrefs.DeleteKey("NeedToOpenAr");
            }
            openAr = true;
        }
    }

    public void LoadBrakesById(string id)
    {
       
        StartCoroutine(GetAllBrakes(id));
        
    }
    public void OpenAr()
    {
        // Finds EnableAd on the parent of the car container and turns it on only when it is not
        // already enabled.
        var enableAd = RootContainer.RC.carContainer.transform.parent.GetComponent<UnityEngine.XR.iOS.EnableAd>();
        if (!enableAd.isEnabled)
            enableAd.TurnOnAD();
    }

    /// <summary>
    /// Issues the request only when ApiFactory reports it is not cached, then loads every entry
    /// whose id string equals id. With duplicate ids each match is saved to Brakes in turn, so the
    /// last one stays in PlayerPrefs.
    /// </summary>
    public IEnumerator GetAllBrakes(string id)
    {
        var isCached = false;

        var request = ApiFactory.Brakes(out isCached);

        if (!isCached)
        {
            yield return request.MakeRequest();
        }
        // A null answer ends the coroutine without touching AllBrakes or loading anything.
        if (request.Data == null)
        {
            yield break;
        }
        
        AllBrakes = request.Data;
        foreach (var brakes in AllBrakes)
        {
            if(brakes.id.ToString() == id)
            {
                string json = JsonUtility.ToJson(brakes);
                PlayerPrefs.SetString("Brakes", json);
                RootContainer.RC.BrakesPanel.LoadBundleModelBodyAndAddToScene(brakes);

            }
        }
    }

    public void LoadWheelsById(string id)
    {
        Debug.Log("ReceiverFromClient LoadWheel" + id);
        string disk = GetDisk(id);

        // An unknown id or an unloaded catalogue yields an empty string, so nothing is stored or
        // installed.
        if(disk == string.Empty)
        {
            return;
        }
       
        PlayerPrefs.SetString("saveDiskJson", disk);
        var wheel = JsonUtility.FromJson<apiDisk.CarDisk>(disk);
        PlayerPrefs.SetString("logwheel", id);
        Debug.Log("LoadWheel = " + id);
        RootContainer.RC.DiskApi.LoadAndInstall(wheel, null);
        // Mean of the size range minus 15, using integer division: minD 16 and maxD 20 give 18 -
        // 15 = 3, and minD 15 and maxD 18 give 16 - 15 = 1.
        int diam = (wheel.maxD + wheel.minD) / 2 - 15;
        PlayerPrefs.SetInt("intKeyDisk", diam);
        // ChangeDiam reapplies the same value over the next three seconds.
        StartCoroutine(ChangeDiam(diam));
    }

    /// <summary>
    /// Starting GetAllDisks first means a cached request replaces AllDisks before the search, while
    /// an uncached one leaves the search on the old array. When several entries share the id, the
    /// last match wins, and its JSON is also written to saveDiskJson.
    /// </summary>
    public string GetDisk(string id)
    {
        StartCoroutine(GetAllDisks());
        string disk = string.Empty;
        if(AllDisks == null)
        {
            return string.Empty;
        }
        foreach(var carDisk in AllDisks)
        {
            if(id == carDisk.id.ToString())
            { 
                disk = JsonUtility.ToJson(carDisk);
                PlayerPrefs.SetString("saveDiskJson", disk);
            }
        }
        
        return disk;
    }
    /// <summary>
    /// Null data keeps the previous AllDisks, so a failed refresh never clears a catalogue that is
    /// already loaded.
    /// </summary>
    public IEnumerator GetAllDisks()
    {
       
        var isCached = false;

        var request = ApiFactory.DiskRequestByKuzov(0, 0, out isCached);

        if (!isCached)
        {
            yield return request.MakeRequest();
        }
        if (request.Data == null)
        {
            yield break;
        }
        AllDisks = request.Data;
    }
    /// <summary>
    /// Writes diam to scaleDiskAction.toyN one, two and three seconds after the call, and to
    /// intKeyDisk at the last two. Any other value written to these in that window is replaced.
    /// </summary>
    public IEnumerator ChangeDiam(int diam)
    {
        yield return new WaitForSeconds(1);
        scaleDiskAction.toyN = diam;
        yield return new WaitForSeconds(1);
        scaleDiskAction.toyN = diam;
        PlayerPrefs.SetInt("intKeyDisk", diam);
        yield return new WaitForSeconds(1);
        scaleDiskAction.toyN = diam;
        PlayerPrefs.SetInt("intKeyDisk", diam);

        yield return null;
    }

    /// <summary>
    /// The first lookup, with diskDiamSet true, builds a car body from the tuning and also writes
    /// the OEM disk, brand logo, brand id and intKeyDisk as side effects.
    /// </summary>
    public void LoadTuningById(string id)
    {
        
        Debug.Log("ReceiverFromClient LoadTuning" + id);
        string carJson = GetTuningJson(id, true);
       
        // Empty means the id is not in TuningAll or the catalogue is not loaded, so none of the
        // later PlayerPrefs writes happen.
        if(carJson == string.Empty)
        {
            return;
        }
       
        // SaveTuning keeps rewriting saveCarJson with this JSON for four seconds after the load.
        StartCoroutine(SaveTuning(carJson));
        // Second lookup returns the tuning itself rather than the car built from it.
        string tuningJson = GetTuningJson(id, true, true);
        TuningsButtonsPanel.TuningAerodynamics meshAndBundle = JsonUtility.FromJson<TuningsButtonsPanel.TuningAerodynamics>(tuningJson);
        PlayerPrefs.SetString("saveCarJson", carJson);
        var kuzov = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(carJson);
        
        // Every brand whose name occurs in the body name sets CurrentCarId, so the last match
        // wins. With brands A and AB and a body named AB X, the index ends as 1; with no match the
        // previous value stays.
        for (int i = 0; i < RootContainer.RC.Cars.brands.Length; i++)
        {
            if(kuzov.name.Contains(RootContainer.RC.Cars.brands[i].name))
            {
                PlayerPrefs.SetInt("CurrentCarId", i);
                PlayerPrefs.Save();
            }
        }
        Debug.Log("LoadTuning = " + id);
        RootContainer.RC.Tuning.TuningLoad(meshAndBundle);
        PlayerPrefs.SetString("saveCarJson", carJson);
        // A zero marka_id leaves any stored BrandId in place.
        if (meshAndBundle.kuzovs[0].marka_id != 0)
            PlayerPrefs.SetInt("BrandId", meshAndBundle.kuzovs[0].marka_id);
    }

    /// <summary>
    /// Uses the same cache-then-request pattern as GetAllDisks; null data keeps the previous
    /// TuningAll.
    /// </summary>
    public IEnumerator GetAllTuning()
    {
        var isCached = false;

        var request = ApiFactory.TuningAll(out isCached, true);

        if (!isCached)
        {
            yield return request.MakeRequest();
        }
        if (request.Data == null)
        {
            yield break;
        }
        
        TuningAll = request.Data;
    }
    /// <summary>
    /// Returns either the tuning itself when toTuning is set, or a car body built from it; only the
    /// car body path writes PlayerPrefs. Like GetDisk, it starts a refresh first, and the last
    /// entry with a matching id wins.
    /// </summary>
    public string GetTuningJson(string id, bool diskDiamSet = false, bool toTuning = false)
    {
        StartCoroutine(GetAllTuning());
        if (TuningAll == null)
        {
            return string.Empty;
        }
        string tuning = string.Empty;
        foreach (var t in TuningAll)
        {
            if (t.id.ToString() == id)
            {
                if (toTuning)
                {
                    tuning = JsonUtility.ToJson(t);
                }
                else
                {
                    CarsButtonsPanel.CarKuzov car = new CarsButtonsPanel.CarKuzov();
                    car.name = t.title;
                    car.bundle = t.bundle;
                    car.bundleAndr = t.bundleAndr;
                    car.parketnik = t.parketnik;
                    car.udate = t.udate.ToString();
                    car.interior = t.interior;
                    car.Salon = t.Salon;
                    // The body id and, below, the brand id come from the first entry in kuzovs.
                    car.id = t.kuzovs[0].kuzov_id;
                    car.tuningId = t.id;
                    car.isTuning = true;
                    car.OEMWheel = t.OEMWheel;
                    apiDisk.CarDisk disk = new apiDisk.CarDisk();
                    disk.id = t.OEMWheel.OEM_wheel_id;
                    disk.bundle = t.OEMWheel.bundleOEM;
                    disk.bundleAndr = t.OEMWheel.bundleOEMAndr;
                    disk.udate = t.OEMWheel.GetOEMWheelUdate();
                    disk.minD = t.OEMWheel.OEM_wheel_minD;
                    disk.maxD = t.OEMWheel.OEM_wheel_maxD;
                    // Uses the same mean-minus-15 rule as LoadWheelsById. When diskDiamSet is true
                    // the value is replaced by maxD - 16, so minD 16 and maxD 20 store 3 and then
                    // 4.
                    int diam = (disk.maxD + disk.minD) / 2 - 15;
                    PlayerPrefs.SetInt("intKeyDisk",diam);
                    PlayerPrefs.SetString("BrandLogo", t.OEMWheel.brandlogo.src);
                    PlayerPrefs.SetString("BrandUdate", t.OEMWheel.brandlogo.udate.ToString());
                    if(t.kuzovs[0].marka_id != 0)
                        PlayerPrefs.SetInt("BrandId", t.kuzovs[0].marka_id);
                    disk.isFake = true;
                    disk.mader_name = "none";
                    PlayerPrefs.SetString("saveDiskJson", JsonUtility.ToJson(disk));
                    tuning = JsonUtility.ToJson(car);
                    if (diskDiamSet)
                    {

                        PlayerPrefs.SetInt("intKeyDisk", t.OEMWheel.OEM_wheel_maxD -16);
                        PlayerPrefs.Save();
                    }
                }
            }
        }
        
        return tuning;
    }
    public void LoadCarById(string id)
    {
        
        Debug.Log("ReceiverFromClient LoadCar" + id);
        StartCoroutine(LoadCar(id));
       
    }
    /// <summary>
    /// Sends the request whatever isCached reports, then builds a car body from the first answer
    /// item and its wheel.
    /// </summary>
    public IEnumerator LoadCar(string id)
    {
        var isCached = false;

        var request = ApiFactory.GetKuzov(out isCached,id);

        

        yield return request.MakeRequest();

        // A null answer ends the coroutine with nothing saved or loaded.
        if (request.Answer == null)
        {
            yield break;
        }
        Debug.Log(JsonUtility.ToJson(request.Answer));
        CarsButtonsPanel.CarKuzov new_kuzov = new CarsButtonsPanel.CarKuzov();
        new_kuzov.bundle = request.Answer.items[0].kuzov.bundle;
        new_kuzov.bundleAndr = request.Answer.items[0].kuzov.bundleAndr;
        new_kuzov.front2rear = request.Answer.items[0].kuzov.front2rear.ToString();
        new_kuzov.front_indent = request.Answer.items[0].kuzov.front_indent.ToString();
        new_kuzov.front_os = request.Answer.items[0].kuzov.front_os.ToString();
        new_kuzov.id = request.Answer.items[0].kuzov_id;
        new_kuzov.image = request.Answer.items[0].kuzov.image;
        // interior becomes true for any nonzero value, while parketnik below becomes true only for
        // exactly 1, so a value of 2 gives true and false respectively.
        if (request.Answer.items[0].kuzov.interior == 0)
        {
            new_kuzov.interior = false;
        }
        else
        {
            new_kuzov.interior = true;
        }
        new_kuzov.isTuning = false;
        new_kuzov.marks_id = request.Answer.items[0].kuzov.marks_id;
        new_kuzov.name = request.Answer.items[0].kuzov.name;
        if (request.Answer.items[0].kuzov.parketnik == 1)
        {
            new_kuzov.parketnik = true;
        }
        else
        {
            new_kuzov.parketnik = false;
        }
        new_kuzov.rear_os = request.Answer.items[0].kuzov.rear_os.ToString();
        new_kuzov.size_height = request.Answer.items[0].kuzov.size_height;
        new_kuzov.size_len = request.Answer.items[0].kuzov.size_len;
        new_kuzov.size_width = request.Answer.items[0].kuzov.size_width;
        new_kuzov.udate = request.Answer.items[0].kuzov.udate;

        new_kuzov.OEMWheel.bundleOEM = request.Answer.items[0].wheel.bundle;
        new_kuzov.OEMWheel.bundleOEMAndr = request.Answer.items[0].wheel.bundleAndr;
        new_kuzov.OEMWheel.OEM_wheel_id = request.Answer.items[0].wheel_id;
        new_kuzov.OEMWheel.OEM_wheel_maxD = request.Answer.items[0].wheel.maxD;
        new_kuzov.OEMWheel.OEM_wheel_minD = request.Answer.items[0].wheel.minD;
        new_kuzov.OEMWheel.udateOEM = request.Answer.items[0].wheel.udate;
        new_kuzov.OEMWheel.udateOEMAndr = request.Answer.items[0].wheel.udate;
        new_kuzov.OEMWheel.brandlogo.src = request.Answer.items[0].wheel.image.src;
        string kuzov_save = JsonUtility.ToJson(new_kuzov);

        PlayerPrefs.SetString("saveCarJson", kuzov_save);
        // The index is taken as marks_id - 1, so marks_id 3 gives 2; LoadTuningById finds it by
        // matching brand names instead.
        PlayerPrefs.SetInt("CurrentCarId", new_kuzov.marks_id - 1);


        RootContainer.RC.Cars.CarLoad(new_kuzov);
        yield return null;

    }

    /// <summary>
    /// Writes the value five times, at 0, 1, 2, 3 and 4 seconds, so for four seconds after a tuning
    /// load saveCarJson is restored to this JSON if anything else changes it.
    /// </summary>
    public IEnumerator SaveTuning(string tuning)
    {
        PlayerPrefs.SetString("saveCarJson", tuning);
        yield return new WaitForSeconds(1);
        PlayerPrefs.SetString("saveCarJson", tuning);
        yield return new WaitForSeconds(1);
        PlayerPrefs.SetString("saveCarJson", tuning);
        yield return new WaitForSeconds(1);
        PlayerPrefs.SetString("saveCarJson", tuning);
        yield return new WaitForSeconds(1);
        PlayerPrefs.SetString("saveCarJson", tuning);

        
    }
}

/// <summary>
/// Event arguments carrying one car body in MyKuzov.
/// </summary>
public class CarEventArgs : EventArgs
{
    public CarsButtonsPanel.CarKuzov MyKuzov;
}
