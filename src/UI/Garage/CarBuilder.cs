/*
 * Rebuilds a car in the garage scene from a saved server record, in stages. BuildCar stores the
 * record, starts loading the body or tuning package and writes the body snapshot to PlayerPrefs.
 * BuildOther then applies paint, texture, sliders, wheel and brakes from the stored record, and
 * PaintDisk restores per-part disk colours on the disk objects in the scene. The stages share
 * saveParams and the PlayerPrefs keys that GarageApiRequestArgsMaker reads back when saving, so
 * BuildCar must run first. isProcessing counts the bundle downloads reported by Downloader.
 */
using Garage;
using Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UI.Garage
{
    public class CarBuilder : Singleton<Purchaser>
    {

        /// <summary>
        /// Filled by BuildCar from Resources/Textures and searched by name in BuildOther; null
        /// until a build starts.
        /// </summary>
        Object[] allTexture ;



        /// <summary>
        /// Record of the build in progress; BuildOther and PaintDisk read it, so they need a prior
        /// BuildCar.
        /// </summary>
        public GarageApiAnswers.GetUCarsAnswer saveParams;

        public DiskPainterController DiskPainterController;

        public GameObject GarageLoader;

        /// <summary>
        /// Set by BuildCar and cleared by BuildOther; while true, further BuildCar calls are
        /// ignored.
        /// </summary>
        public bool isLoad = false;
        /// <summary>
        /// BuildCar sets it to 1, and each completed bundle download adds one until it reaches 3.
        /// The next completion resets it to 0, giving 1 → 2 → 3 → 0.
        /// </summary>
        public int isProcessing = 0;
        /// <summary>
        /// Set to 1 by BuildCar and back to 0 alongside isProcessing's reset.
        /// </summary>
        public int zzz = 0;
        public DiskPart[] parts;
        public int tryToPaint = 0;
        /// <summary>
        /// Pending PaintDisk runs; Update performs one per call and decrements it.
        /// </summary>
        public int tryToPaint2 = 0;

        public BundleDownloader Downloader;



        public void BuildCar(GarageApiAnswers.GetUCarsAnswer buildParams)
        {
            // A build already under way wins; the new record is dropped, not queued.
            if (isLoad) return;

            zzz = 1;

            Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            isProcessing = 1;
            GarageLoader.SetActive(true);
            isLoad = true;


            PlayerPrefs.SetInt("ModelId", buildParams.kuzov_id);

            PlayerPrefs.Save();
            // All textures are loaded once here, so BuildOther can match saveParams.texture by
            // name.
            allTexture = Resources.LoadAll("Textures", typeof(Texture2D));


            saveParams = buildParams;

            // The previous brakes snapshot is dropped so it is not saved with this car; BuildOther
            // writes a new one when the record has brakes.
            if (PlayerPrefs.HasKey("Brakes")) PlayerPrefs.DeleteKey("Brakes");




            // The tuning path needs tuning_id to be positive and equal to the nested package's id.
            // A mismatch, for example tuning_id 12 with a package id of 0, takes the plain body
            // path.
            if (buildParams.tuning_id > 0 && buildParams.tuning_id == buildParams.tuning_aerodynamics.id)
            {





                // The saved wheel is copied into the package's OEMWheel fields before TuningLoad
                // receives the package.
                buildParams.tuning_aerodynamics.OEMWheel.bundleOEM = buildParams.wheel.bundle;
                buildParams.tuning_aerodynamics.OEMWheel.bundleOEMAndr = buildParams.wheel.bundleAndr;
                buildParams.tuning_aerodynamics.OEMWheel.OEM_wheel_id = buildParams.wheel.id;
                buildParams.tuning_aerodynamics.OEMWheel.OEM_wheel_maxD = buildParams.wheel.maxD;
                buildParams.tuning_aerodynamics.OEMWheel.OEM_wheel_minD = buildParams.wheel.minD;
                buildParams.tuning_aerodynamics.OEMWheel.udateOEM = buildParams.wheel.udate;

                buildParams.kuzov.isTuning = true;

                RootContainer.RC.Tuning.TuningLoad(buildParams.tuning_aerodynamics);



                // The snapshot takes the package's bundles, interior and date. id is first set to
                // the package id, then overwritten with the first listed body's kuzov_id, so
                // kuzovs must be non-empty; tuningId keeps the package id.
                CarsButtonsPanel.CarKuzov tempKuzov = buildParams.kuzov;

                tempKuzov.id = buildParams.tuning_aerodynamics.id;
                tempKuzov.bundle = buildParams.tuning_aerodynamics.bundle;
                tempKuzov.bundleAndr = buildParams.tuning_aerodynamics.bundleAndr;
                tempKuzov.parketnik = buildParams.tuning_aerodynamics.parketnik;
                tempKuzov.udate = buildParams.tuning_aerodynamics.udate.ToString();
                tempKuzov.interior = buildParams.tuning_aerodynamics.interior;
                tempKuzov.Salon = buildParams.tuning_aerodynamics.Salon;
                tempKuzov.id = buildParams.tuning_aerodynamics.kuzovs[0].kuzov_id;
                tempKuzov.tuningId = buildParams.tuning_aerodynamics.id;
                tempKuzov.isTuning = true;
                tempKuzov.marks_id = buildParams.kuzov.marks_id;

                // GarageApiRequestArgsMaker reads this as saveCarJson; with isTuning true it sends
                // this id and tuningId.
                PlayerPrefs.SetString("saveCarJson", JsonUtility.ToJson(tempKuzov));

                if (buildParams.kuzov.marks_id != 0)
                    PlayerPrefs.SetInt("BrandId", buildParams.kuzov.marks_id);

            }
            else
            {

                // The plain path stamps the record's kuzov_id onto the nested body before loading
                // and snapshotting it.
                buildParams.kuzov.id = buildParams.kuzov_id;

                RootContainer.RC.Cars.CarLoad(buildParams.kuzov);
                PlayerPrefs.SetString("saveCarJson", JsonUtility.ToJson(buildParams.kuzov));

                // CurrentCarId is stored as marks_id minus one, while BrandId keeps marks_id; for
                // example, marks_id 5 gives 4 and 5. A marks_id of 0 leaves both keys unchanged.
                if (buildParams.kuzov.marks_id != 0)
                    PlayerPrefs.SetInt("CurrentCarId", buildParams.kuzov.marks_id - 1);

                if (buildParams.kuzov.marks_id != 0)
                    PlayerPrefs.SetInt("BrandId", buildParams.kuzov.marks_id);

            }




        }

        public void BuildOther() {
            // Clearing isLoad here reopens BuildCar even though PaintDisk has not run yet.
            isLoad = false;

            Debug.Log("asd!");

            Color color;
            // Saved colours carry no '#', so one is prepended before parsing.
            ColorUtility.TryParseHtmlString("#" + saveParams.color, out color);
            RootContainer.RC.carPainter.SetColor(color);

            // material holds the paint mode as integer text; text that does not parse leaves mode
            // 0.
            int intMaterial = 0;

            try
            {
                int.TryParse(saveParams.material, out intMaterial);
            }
            catch { }

            RootContainer.RC.carPainter.currentPaintMode = (PaintMode)intMaterial;

            RootContainer.RC.carPainter.SetMode(intMaterial);

            // Assigning Slider.value raises its onValueChanged event, just as a user change would.
            RootContainer.RC.instalDisks.viletDiskFront.value = saveParams.offset_front;
            RootContainer.RC.instalDisks.viletDiskBack.value = saveParams.offset_rear;
            RootContainer.RC.instalDisks.razval.value = saveParams.razval;
            PlayerPrefs.SetFloat("saveRazval", saveParams.razval);

            RootContainer.RC.carContainer.posadkaSlider.value = saveParams.suspension;

            // "none" and "0" clear the texture. Otherwise every loaded texture whose name matches
            // is applied, and no match leaves the current texture in place.
            if (saveParams.texture == "none" || saveParams.texture == "0")
            {
                RootContainer.RC.carPainter.SetTexture(null);
            }
            else
            {
                foreach (Texture2D item in allTexture)
                {
                    if(item.name == saveParams.texture)
                        RootContainer.RC.carPainter.SetTexture(item);
                }
            }
            RootContainer.RC.carContainer.sliderTonirovo4ka.value = saveParams.toneGlass;




            // ставим диск 


            RootContainer.RC.DiskApi.DiskDiam = saveParams.wheel_diam - 16;
            RootContainer.RC.DiskApi.LoadWheel(saveParams.wheel, null);


            // saveDiskJson and intKeyDisk mirror the wheel just loaded; intKeyDisk is the same
            // saved diameter minus 16 given to DiskDiam, so 18 becomes 2.
            PlayerPrefs.SetString("saveDiskJson", JsonUtility.ToJson(saveParams.wheel));
            PlayerPrefs.SetInt("intKeyDisk", saveParams.wheel_diam - 16);

            // The old disk paint snapshot is dropped; PaintDisk writes a new one.
            PlayerPrefs.DeleteKey("savedDiskPaint");




            BrakesPainter brakesPainter = RootContainer.RC.BrakesPainter;





            Color back = Color.clear;
            // The first paint entry is the background colour and the second is the line colour; a
            // missing entry leaves its colour clear.
            if(saveParams.brake_paints.Count != 0)
                ColorUtility.TryParseHtmlString("#" + saveParams.brake_paints[0].color, out back);
            Color line = Color.clear;

            if (saveParams.brake_paints.Count > 1)
                ColorUtility.TryParseHtmlString("#" + saveParams.brake_paints[1].color, out line);

            // The brake material comes from the first paint entry only; unparsable text leaves 0.
            int brakesMaterial = 0;

            try
            {
                if (saveParams.brake_paints.Count != 0)
                    int.TryParse(saveParams.brake_paints[0].mode, out brakesMaterial);
            }
            catch { }

            // Colours are saved only when at least one entry exists; with a single entry the line
            // colour stays clear.
            if (saveParams.brake_paints.Count != 0)
                brakesPainter.SaveColors(back, line, brakesMaterial);


            // The brakes model is loaded from the record, and the snapshot is written only when
            // title is not the empty string. Any exception is swallowed so the rest of the build
            // still runs.
            if(saveParams.tuning_brakes != null)
            {
                try
                {
                    RootContainer.RC.BrakesPanel.LoadBundleModelBodyAndAddToScene(saveParams.tuning_brakes, true);
                    if (saveParams.tuning_brakes.title != string.Empty)

                        PlayerPrefs.SetString("Brakes", JsonUtility.ToJson(saveParams.tuning_brakes));

                    
                }
                catch { }
            }



            // A missing record or an id of 0 means no brakes, so the key set above is removed again.
            if (saveParams.tuning_brakes == null || saveParams.tuning_brakes.id == 0)
                PlayerPrefs.DeleteKey("Brakes");

        }

        public void PaintDisk() {
            PlayerPrefs.DeleteKey("savedDiskPaint");



            DiskPart[] diskParts = new DiskPart[200];
            Debug.Log("///////////////********************///////////////////");

            DiskPaintInfo diskPaintInfo = new DiskPaintInfo();


            diskParts = FindObjectsOfType<DiskPart>();



            // Nothing is repainted unless a disk painter exists and the record has wheel paints;
            // the PlayerPrefs writes below run either way.
            if (DiskPainterController.Painters.Count != 0 && saveParams.wheel_paints.Count != 0)
            {
                {
                    int i = 0;
                    // The snapshot takes entries only during the first painter's pass (i < 1), so
                    // each wheel_paints entry appears once, in record order.
                    foreach (DiskPainter painter in DiskPainterController.Painters)
                    {
                        foreach (GarageApiAnswers.WheelPaint wheelPaint in saveParams.wheel_paints)
                        {
                            DiskPaintInfo.DiskPaintColors paint = new DiskPaintInfo.DiskPaintColors();
                            // part and mode must be exact enum member names, or Enum.Parse throws.
                            DiskPart.DiskPartEnum part = (DiskPart.DiskPartEnum)System.Enum.Parse(typeof(DiskPart.DiskPartEnum), wheelPaint.part);
                            paint.part = part;
                            DiskPaintMode mode = (DiskPaintMode)System.Enum.Parse(typeof(DiskPaintMode), wheelPaint.mode);
                            paint.mode = mode;

                            Color color;
                            ColorUtility.TryParseHtmlString("#" + wheelPaint.color, out color);
                            paint.color = Util.ColorToInt(color);


                            if (i < 1)
                                diskPaintInfo.paints.Add(paint);


                        }
                        i++;
                    }


                    // Each scene DiskPart whose object name contains a paint entry's part name is
                    // coloured. A name containing several part names is coloured once per match,
                    // and the last match wins.
                    foreach (DiskPart item in diskParts)
                    {
                        if (item != null)
                        {
                            foreach (GarageApiAnswers.WheelPaint wheelPaint in saveParams.wheel_paints)
                            {
                                if (item.gameObject.name.Contains(wheelPaint.part))
                                {
                                    DiskPaintInfo.DiskPaintColors paint = new DiskPaintInfo.DiskPaintColors();
                                    DiskPart.DiskPartEnum part = (DiskPart.DiskPartEnum)System.Enum.Parse(typeof(DiskPart.DiskPartEnum), wheelPaint.part);
                                    // "Unknown" keeps the part's current mode; only its colour
                                    // changes.
                                    if (wheelPaint.mode != "Unknown")
                                    {
                                        DiskPaintMode mode = (DiskPaintMode)System.Enum.Parse(typeof(DiskPaintMode), wheelPaint.mode);
                                        item.SetMode(mode);
                                        paint.mode = mode;

                                    }

                                    Color color;
                                    ColorUtility.TryParseHtmlString("#" + wheelPaint.color, out color);

                                    // Materials using this shader take the colour in
                                    // _DiffuseColor; any other shader gets _Color.
                                    var shader = Shader.Find("Beffio/Car Paint Opaque");


                                    if (item.gameObject.GetComponent<Renderer>())
                                    {

                                        if (item.gameObject.GetComponent<Renderer>().material.shader == shader)
                                        {
                                            item.gameObject.GetComponent<Renderer>().material.SetColor("_DiffuseColor", color);
                                        }
                                        else
                                        {
                                            item.gameObject.GetComponent<Renderer>().material.SetColor("_Color", color);

                                        }

                                    }


                                    item.SetColor(color);
                                }
                            }
                        }
                    }

                }
            }

            Debug.Log("!!!!!!!!!!!!!!!!!!!!!!" + JsonUtility.ToJson(diskPaintInfo));
            // Hiding the loader that BuildCar showed marks the end of the build.
            GarageLoader.SetActive(false);
            PlayerPrefs.DeleteKey("savedDiskPaint");
            // The snapshot is saved whenever paints is non-null, an empty list included.
            if (diskPaintInfo.paints != null)
            {
                PlayerPrefs.SetString("savedDiskPaint", JsonUtility.ToJson(diskPaintInfo));
            }


            // ModelId and saveDiskJson are rewritten from the record, and PlayerPrefs.Save flushes
            // them to storage.
            PlayerPrefs.SetInt("ModelId", saveParams.kuzov_id);



            PlayerPrefs.SetString("saveDiskJson", JsonUtility.ToJson(saveParams.wheel));



            PlayerPrefs.Save();
        }





        /// <summary>
        /// While tryToPaint2 is positive, each call repaints once and counts down, so 3 gives
        /// repaints on three consecutive calls.
        /// </summary>
        private void Update()
        {
            if (tryToPaint2 > 0)
            {
                PaintDisk();
                tryToPaint2--;
            }

        }

        private void Start()
        {
            // Null arguments and events other than Completed are ignored; each completion advances
            // isProcessing as described at its field.
            Downloader.SetupPersistantHandler(delegate (BundleDownloadingArgs args)
            {
                if (args == null)
                {
                    return;
                }
                if (args.Action == BundleDownloadingArgs.EventType.Completed)
                {
                    // The reset check comes before the increment, so 3 drops to 0 instead of
                    // reaching 4.
                    if (isProcessing > 2)
                    {
                        isProcessing = 0;
                        zzz = 0;
                    }

                    if(isProcessing > 0)
                    {
                        isProcessing++;
                    }

                

                }

            });
        }
    }
}
