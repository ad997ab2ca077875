/*
 * Holds the current car model and drives its ride height and window tint. InstallCar swaps in a
 * new prefab in the old car's place, unloads the old bundle, builds the new car's CarObject parts,
 * reapplies paint and clears reinitCar. The next Update therefore runs Reinit, which sets up
 * glass, interior and Toyka parts once per car. Update also rescales the posadkaSlider range,
 * moves Posadka and the four Stoyka transforms from the slider value, and applies the tint
 * slider's alpha to matToneGlass.
 */
using Assets.Scripts.Pelvavik.Car;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CarContainer : MonoBehaviour
{

    public CarObject currentCar;
    public GameObject Podveska;
    public GameObject Wall_fer;
    public GameObject Car_ref;
    public Material matToneGlass;
    public Slider posadkaSlider;
    public Slider sliderTonirovo4ka;
    public bool reinitCar;
    public bool EnableGlassTone = false;

    private GameObject Posadka;
    private Vector3 checkPosadka;
    /// <summary>
    /// prevPosadka starts at float.MinValue and is reset to it whenever Posadka is looked up again,
    /// so the next check treats the slider as changed.
    /// </summary>
    protected float prevPosadka = float.MinValue;
    protected float prevToneAlpha = -1f;

    /// <summary>
    /// These are divisors for the posadkaSlider range set in Update: with a parent scale of 1.8,
    /// the range is -0.2 to 0.09.
    /// </summary>
    public float minValueCoef = 9f;
    public float maxValueCoef = 20f;

    public float stoykaScaleCoef = 1f;

    /*Settings for suspension*/
    private float stoykaZFactor = 1f;
    private float stoykaRefScale = 1f;
    private float stoykaBaseZ = 0.94f;
    private float stoykaScaleDivisor = 10f;

    public void ResetPosadka() {
        posadkaSlider.value = 0f;
    }

    void Awake()
    {
        if (!PlayerPrefs.HasKey("CurrentCarId"))
        {
            // Stores a default car id only when none is saved, so later reads of CurrentCarId find
            // a value.
            PlayerPrefs.SetInt("CurrentCarId", 116);
        }
    }

    public int GetCurrentCarId()
    {
        int id = 0;

        // Instantiated objects carry a (Clone) suffix, so a car named 42(Clone) yields 42; a name
        // that is not a whole number yields 0.
        if (!int.TryParse(currentCar.name.Replace("(Clone)", string.Empty), out id))
        {
            id = 0;
        }

        return id;
    }

    public void InstallCar(GameObject carPrefab, AssetBundle bundle, bool dropValues, bool isResource = false)
    {
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.Euler(0, 0, 0);
        Vector3 scale = Vector3.one;

        // The new car takes over the old one's position, rotation and scale. With no previous car
        // it starts at the origin, unrotated, at unit scale.
        if (currentCar != null)
        {
            pos = currentCar.gameObject.transform.position;
            rot = currentCar.gameObject.transform.rotation;
            scale = currentCar.gameObject.transform.localScale;

            DestroyImmediate(currentCar.gameObject);

            if (currentCar.bundle != null)
            {
                Debug.Log("Unloading previos car bundle");
                // Unload(true) also destroys the objects loaded from the bundle, and the
                // UnloadUnusedAssets and GC.Collect calls that follow free what the destroyed car
                // left behind.
                currentCar.bundle.Unload(true);
            }

            currentCar = null;

            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        GameObject newCar = Instantiate(carPrefab);
        CarObject newCarObj = newCar.AddComponent<CarObject>();
        newCarObj.bundle = bundle;
        newCarObj.transform.tag = "car1";

        // InitMods runs now instead of waiting for Start, so the CPaint parts already exist when
        // ForceUpdate reapplies the paint below.
        newCarObj.InitMods();

        currentCar = newCarObj;

        newCarObj.transform.SetParent(transform);
        newCarObj.transform.position = pos;
        newCarObj.transform.rotation = rot;
        newCarObj.transform.localScale = scale;

        RootContainer.RC.carPainter.ForceUpdate();

        if (!isResource)
            FindObjectOfType<loadCarScene2>().FreeCarResource();

        // Glossy is applied only when dropValues is true; otherwise ForceUpdate keeps the current
        // mode.
        if (dropValues)
            RootContainer.RC.carPainter.SetMode(PaintMode.Glossy);

        // Clearing the flag lets the next Update run Reinit for the new car's parts.
        reinitCar = false;
    }

    public void EnableCar(bool enableCar)
    {
        if (currentCar == null)
            return;

        currentCar.gameObject.SetActive(enableCar);
    }

    private void Reinit()
    {
        // reinitCar is true once setup has run for the current car, so this work happens once per
        // install.
        if (reinitCar)
            return;

        prevToneAlpha = -1f;

        List<CarModification> mods = currentCar.MyMods;

        foreach (CarModification mod in mods)
        {
            MeshRenderer meshRenderer = mod.Renderer;
            if (meshRenderer == null)
                continue;

            switch (mod.Type)
            {
                case CarObject.ModType.ToneGlass:
                    // Tone-glass parts get matToneGlass, whose colour Update sets from the tint
                    // slider, with reflection probes anchored at Car_ref when it is set.
                    meshRenderer.material = matToneGlass;

                    if (Car_ref != null)
                    {
                        meshRenderer.probeAnchor = Car_ref.transform;
                    }

                    break;
                case CarObject.ModType.Interior:

                    if (Wall_fer != null)
                    {
                        meshRenderer.probeAnchor = Wall_fer.transform;
                    }

                    break;
                case CarObject.ModType.Toyka:
                    // Toyka parts are scaled along z by 1 - 4 × the slider value at setup time, so
                    // a value of 0.05 gives 0.8.
                    mod.transform.localScale = new Vector3(1, 1, 1 - posadkaSlider.value * 4); 
                    break;
            }

        }

        reinitCar = true;
    }

    public float Map(float value, float fromSource, float toSource, float fromTarget, float toTarget)
    {
        // Linear remap of value from the source range to the target range: Map(5, 0, 10, 0, 100)
        // gives 50. If the source bounds are equal, the division is by zero and the result is not
        // finite.
        return (value - fromSource) / (toSource - fromSource) * (toTarget - fromTarget) + fromTarget;
    }

    public void Update() {

        // slider limits depend on the container scale

        posadkaSlider.minValue = - transform.parent.localScale.x / minValueCoef;
        posadkaSlider.maxValue = transform.parent.localScale.x / maxValueCoef;


        if ( currentCar == null )
        {
            reinitCar = false;
            return;
        }

        Reinit();

        if ( Posadka == null )
        {
            
            // Podveska is taken as the second child of Posadka's parent. Movement starts on a
            // later frame, in the else branch.
            Posadka = GameObject.FindGameObjectWithTag( "podveska" );

            Podveska = Posadka.transform.parent.GetChild( 1 ).gameObject;
            
            prevPosadka = float.MinValue;
        }
        else
        {

            checkPosadka = new Vector3( Podveska.transform.position.x, posadkaSlider.value,
                                       Podveska.transform.position.z );

            if ( Posadka.transform.position != checkPosadka )
            {

                Posadka.transform.position = new Vector3 ( Podveska.transform.position.x, Podveska.transform.position.y - posadkaSlider.value,
                                               Podveska.transform.position.z );

                if ( RootContainer.RC.instalDisks.Stoyka_FL != null ) {

                    // Each Stoyka z scale is (stoykaBaseZ - slider) × stoykaZFactor -
                    // (stoykaRefScale - parent scale) / stoykaScaleDivisor. With a slider value of
                    // 0.05 and a parent scale of 1.8, that is 0.89 + 0.08 = 0.97.
                    RootContainer.RC.instalDisks.Stoyka_FL.transform.localScale = new Vector3( 1, 1,
                            ( stoykaBaseZ - posadkaSlider.value ) * ( stoykaZFactor ) - ( stoykaRefScale - transform.parent.transform.localScale.x ) / stoykaScaleDivisor );

                    RootContainer.RC.instalDisks.Stoyka_FR.transform.localScale = new Vector3( 1, 1,
                            ( stoykaBaseZ - posadkaSlider.value ) * ( stoykaZFactor ) - ( stoykaRefScale - transform.parent.transform.localScale.x ) / stoykaScaleDivisor );

                    RootContainer.RC.instalDisks.Stoyka_BL.transform.localScale = new Vector3( 1, 1,
                            ( stoykaBaseZ - posadkaSlider.value ) * ( stoykaZFactor ) - ( stoykaRefScale - transform.parent.transform.localScale.x ) / stoykaScaleDivisor );

                    RootContainer.RC.instalDisks.Stoyka_BR.transform.localScale = new Vector3( 1, 1,
                            ( stoykaBaseZ - posadkaSlider.value ) * ( stoykaZFactor ) - ( stoykaRefScale - transform.parent.transform.localScale.x ) / stoykaScaleDivisor );
                }

                PlayerPrefs.SetFloat( "savePosadka", posadkaSlider.value );
            }
        }

        float alpha = sliderTonirovo4ka.value;

        if (EnableGlassTone)
        {

            // With tone enabled only alpha changes, which keeps an RGB set elsewhere, such as by
            // CarPainter.SetColorGlass; otherwise the glass becomes black at the slider's alpha.
            // In both cases the material is written only when alpha differs from the last written
            // value.
            if (prevToneAlpha != alpha)
            {
                matToneGlass.color = new Vector4(matToneGlass.color.r, matToneGlass.color.g, matToneGlass.color.b, alpha);
                prevToneAlpha = alpha;
            }

        } else {

            if (prevToneAlpha != alpha) {
                matToneGlass.color = new Vector4(0f, 0f, 0f, alpha);
                prevToneAlpha = alpha;
            }
        }

        try {
            
            float value = posadkaSlider.value;

            if ( prevPosadka != value )
            {
                if (currentCar.ModLists.ContainsKey(CarObject.ModType.Toyka))
                {
                    List<CarModification> toykoColl = currentCar.ModLists[CarObject.ModType.Toyka];

                    foreach (CarModification toyko in toykoColl)
                    {
                        if (toyko == null)
                            continue;
                    }
                }
                else
                {
                    Debug.Log("key Toyka not found");
                }

                prevPosadka = value;


            }
        }
        catch(Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    void Start()
    {
        // PlayerPrefs.GetFloat returns 0 when savePosadka was never stored, so the slider then
        // starts at 0.
        posadkaSlider.value = PlayerPrefs.GetFloat("savePosadka");
    }
}
