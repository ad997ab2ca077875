/*
 * Keeps the static state of the wheel-size picker: an index toyN from 0 to 16 that stands for a
 * diameter of minDiskDiameter plus the index, 16 to 32. Setting toyN runs SetToy, which scales
 * every wheel, replaces the four tire objects with a new prefab, saves the index under
 * "intKeyDisk" and then raises the car with UpdateCarElevation. The disk scale, tire scale and
 * elevation tables are all indexed by that same value. The parketnik flag picks which tire prefab
 * family and which scale and elevation tables apply. Tire prefabs are loaded from Resources on
 * first use and cached in static arrays.
 */
using System;
using System.Linq;
using UnityEngine;

public class scaleDiskAction
{
    public const int minDiskDiameter = 16;
    /// <summary>
    /// Backing field for toyN; its start value of 1 matches CurrentDiscDiam's start of 17.
    /// </summary>
    public static int toynvalue = 1;
    public static int CurrentDiscDiam = 17;
    /// <summary>
    /// Disk scale per size index, where index 2 (18 inches) is scale 1.
    /// </summary>
    public static float[] DiskScales = new []{
        0.897f,
        0.949f,
        1f,
        1.0513f,
        1.103f,
        1.154f,
        1.205f,
        1.257f,
        1.307f,
        1.358f,
        1.41f,
        1.461f,
        1.512f,
        1.564f,
        1.615f,
        1.666f,
        1.717f,
    };

    /// <summary>
    /// Per-index local scale for the tire model on non-parketnik cars; must keep the same length as
    /// DiskScales because SetToy indexes it by the same value.
    /// </summary>
    private static readonly Vector3[] TireScalesNonParketnik = new[]
    {
            new Vector3(1.05f, 1.05f, 1.05f),
            new Vector3(1.08f, 1.07f, 1.07f),
            new Vector3(0.95f, 1.00f, 1.00f),
            new Vector3(0.95f, 0.95f, 0.95f),
            new Vector3(0.90f, 0.92f, 0.92f),
            new Vector3(0.88f, 0.875f, 0.875f),
            new Vector3(0.88f, 0.85f, 0.85f),
            new Vector3(0.79f, 0.77f, 0.77f),
            new Vector3(0.77f, 0.76f, 0.76f),
            new Vector3(0.7563832f, 0.7322224f, 0.7322224f),
            new Vector3(0.7481704f, 0.7053459f, 0.7053459f),
            new Vector3(0.76f,   0.6861634f, 0.6861634f),
            new Vector3(0.77f,   0.6627362f, 0.6627362f),
            new Vector3(0.77f,   0.6428653f, 0.6428653f),
            new Vector3(0.77f,   0.6202269f, 0.6202269f),
            new Vector3(0.78f,   0.594057f, 0.594057f),
            new Vector3(0.7788277f , 0.5739426f, 0.5739426f)
        };

    /// <summary>
    /// Tire scales used when parketnik is true; every entry from index 8 on is the same value.
    /// </summary>
    private static readonly Vector3[] TireScalesParketnik = new[]
    {
            new Vector3(28.31661f, 28.31661f, 28.31661f),
            new Vector3(26.76502f, 26.76502f, 26.76502f),
            new Vector3(25.40000f, 25.40000f, 25.40000f),
            new Vector3(24.16056f, 24.16056f, 24.16056f),
            new Vector3(23.02810f, 23.02810f, 23.02810f),
            new Vector3(22.01040f, 22.01040f, 22.01040f),
            new Vector3(21.07884f, 21.07884f, 21.07884f),
            new Vector3(20.20684f, 20.20684f, 20.20684f),
            new Vector3(19.43382f, 19.43382f, 19.43382f),
            new Vector3(19.43382f, 19.43382f, 19.43382f),
            new Vector3(19.43382f, 19.43382f, 19.43382f),
            new Vector3(19.43382f, 19.43382f, 19.43382f),
            new Vector3(19.43382f, 19.43382f, 19.43382f),
            new Vector3(19.43382f, 19.43382f, 19.43382f),
            new Vector3(19.43382f, 19.43382f, 19.43382f),
            new Vector3(19.43382f, 19.43382f, 19.43382f),
            new Vector3(19.43382f, 19.43382f, 19.43382f)
        };

    /// <summary>
    /// Vertical car offset per size index for parketnik cars, read by GetCarElevation.
    /// </summary>
    private static readonly float[] CarElevationForParketnik = new[]
    {
            0.007f,
            0.016f,
            0.02f,
            0.024f,
            0.028f,
            0.043f,
            0.055f,
            0.058f,
            0.062f,
            0.072f,
            0.09f,
            0.105f,
            0.12f,
            0.12f,
            0.12f,
            0.12f,
            0.12f
        }.ToArray();

    /// <summary>
    /// Non-parketnik offsets; the first three are negative, so the smallest sizes lower the car
    /// below its zero position.
    /// </summary>
    private static readonly float[] CarElevationForNonParketnik = new[]
    {
            -0.041f,
            -0.017f,
            -0.014f,
            0.008f,
            0.024f,
            0.038f,
            0.047f,
            0.034f,
            0.060f,
            0.075f,
            0.076f,
            0.09f,
            0.104f,
            0.104f,
            0.104f,
            0.104f,
            0.104f
        }.ToArray();

    /// <summary>
    /// Lazy caches for the Toys and NitoToys properties; they stay null until first read.
    /// </summary>
    private static GameObject[] toysResources = null;

    private static GameObject[] toysNitoResources = null;

    /// <summary>
    /// Names given to the four instantiated tires in wheel order, which let DestroyToys find and
    /// remove them later.
    /// </summary>
    public static string[] ToyNames = new[]
    {
            "toyNFL",
            "toyNFR",
            "toyNBL",
            "toyNBR"
        };

    /// <summary>
    /// Assigning this does more than store the value: SetToy rebuilds the tires and moves the car.
    /// </summary>
    public static int toyN
    {
        get { return toynvalue; }
        set { SetToy(value); }
    }

    /// <summary>
    /// Only 15 entries, fewer than DiskScales; GetShadowScale indexes these, so callers must stay below 15.
    /// </summary>
    private static float[] shadowScalesToyo = new[]
    {
            -0.01f,
            -0.013f,
            -0.015f,
            -0.017f,
            -0.026f,
            -0.036f,
            -0.047f,
            -0.050f,
            -0.053f,
            -0.017f,
            -0.026f,
            -0.036f,
            -0.047f,
            -0.050f,
            -0.053f
        };

    private static float[] shadowScalesNito = new[]
    {
            0.020f,
            0.015f,
            0.010f,
            0.000f,
            -0.008f,
            -0.016f,
            -0.027f,
            -0.030f,
            -0.040f,
            -0.008f,
            -0.016f,
            -0.027f,
            -0.030f,
            -0.040f,
            -0.040f
        };

    /// <summary>
    /// Takes a scale value, not inches, and looks for an exact float match in DiskScales; for
    /// example 1.103f gives index 4 (20 inches). If nothing matches it falls back to index 2, scale
    /// 1.
    /// </summary>
    public static void SetDiameter(float diam)
    {
        int currentValue = 2;
        for (int i = 0; i < DiskScales.Length; i++)
        {
            if (diam == DiskScales[i])
            {
                currentValue = i;
                break;
            }
        }


        Debug.Log("Toy number " + currentValue);
        toyN = currentValue;
        PlayerPrefs.SetInt("intKeyDisk", currentValue);
    }

    /// <summary>
    /// For example toynvalue 4 gives 20.
    /// </summary>
    public static int GetCurrentDiam()
    {
        return toynvalue + minDiskDiameter;
    }

    /// <summary>
    /// GameObject.Find sees only active objects. DestroyImmediate removes them at once, where
    /// Destroy would wait until the end of the frame, so the new tires created in the same call
    /// don't share names with old ones still present.
    /// </summary>
    public static void DestroyToys()
    {
        for (int i = 0; i < 4; i++)
        {
            GameObject toy = GameObject.Find(ToyNames[i]);
            if (toy != null)
            {
                MonoBehaviour.DestroyImmediate(toy);
            }
        }
    }

    private static void SetToy(int value)
    {
        // A negative value is still stored here, but the method returns before saving it or
        // touching the wheels.
        toynvalue = value;
        GameObject[] wheels = WheelHelper.FindWheels();
        if (value >= 0)
            PlayerPrefs.SetInt("intKeyDisk", value);
        else
            return;
        Vector3 diskSize = Vector3.one;
        // From index 11 the x axis stays at 1 and only y and z grow: 12 gives (1, 1.512, 1.512),
        // while 5 gives a uniform 1.154.
        if (value >= 11)
            diskSize = new Vector3(1, DiskScales[toyN], DiskScales[toyN]);
        else
            diskSize = Vector3.one * DiskScales[toyN];

        // The parketnik flag for the tires comes from the car JSON saved in PlayerPrefs under
        // "saveCarJson".
        var carStats = JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson"));
        var parketnik = carStats.parketnik;

        DestroyToys();

        var currentTire = GetTiresKits(parketnik)[toyN];

        for (var i = 0; i < wheels.Length; i++)
        {
            wheels[i].transform.localScale = diskSize;

            // Each tire is parented to its wheel before its scale is set, so its localScale is
            // relative to the wheel's diskSize scale.
            var toy = GameObject.Instantiate(currentTire);
            toy.name = ToyNames[i];
            toy.transform.SetParent(wheels[i].transform);
            toy.transform.position = wheels[i].transform.position;
            toy.transform.rotation = wheels[i].transform.rotation;

            if (!parketnik)
            {
                // The tire scale tables are indexed by the raw value, the same index as
                // DiskScales.
                toy.transform.localScale = TireScalesNonParketnik[value];
            }
            else
            {
                toy.transform.localScale = TireScalesParketnik[value];
            }

        }

        UpdateCarElevation();
        CurrentDiscDiam = value + minDiskDiameter;
        Debug.LogFormat("CurrentDiscDiam: {0}", CurrentDiscDiam);
    }

    /// <summary>
    /// Reads the static CarsButtonsPanel.parketnik flag, not the saved JSON that SetToy uses.
    /// </summary>
    public static void UpdateCarElevation()
    {
        var elevation = GetCarElevation(CarsButtonsPanel.parketnik, toyN);
        // Replaces the car's whole local position with (0, elevation, 0), so any x or z offset is
        // lost.
        RootContainer.RC.carContainer.currentCar.transform.localPosition = Vector3.up * elevation;

        var shadows = GameObject.FindGameObjectsWithTag("shadow");
        foreach (var shadow in shadows)
        {
            // A shadow nested under another "shadow" object is set 0.001 above its parent locally;
            // any other shadow is placed 0.001 above the car container in world space, so shadows
            // stay on the ground whatever the car's elevation.
            if (shadow.transform.parent != null && shadow.transform.parent.tag.Equals("shadow"))
            {
                var shadowLocPos = shadow.transform.localPosition;
                shadowLocPos.y = 0.001f;
                shadow.transform.localPosition = shadowLocPos;
            }
            else
            {
                var shadowPos = shadow.transform.position;
                shadowPos.y = RootContainer.RC.carContainer.transform.position.y + 0.001f;
                shadow.transform.position = shadowPos;
            }
        }
    }

    private static float GetCarElevation(bool isParketnik, int index)
    {
        return isParketnik ? CarElevationForParketnik[index] : CarElevationForNonParketnik[index];
    }

    /// <summary>
    /// true selects the "toyo_unity" prefabs and false the "nito" prefabs.
    /// </summary>
    public static GameObject[] GetTiresKits(bool isParketnik)
    {
        return isParketnik ? Toys : NitoToys;
    }
    private static GameObject[] Toys
    {
        get
        {
            // Loads keys "toyo_unity16" to "toyo_unity32" once. A prefab that fails to load stays
            // null and is logged; it is not retried later, since only a null array triggers
            // loading.
            if (toysResources == null)
            {
                toysResources = new GameObject[DiskScales.Length];
                for (int i = 0; i < DiskScales.Length; i++)
                {
                    string key = string.Format("toyo_unity{0}", i + minDiskDiameter);
                    toysResources[i] = Resources.Load(key) as GameObject;
                    if (toysResources[i] == null)
                    {
                        Debug.LogErrorFormat("Unable to load toy {0}", key);
                    }
                }

            }
            return toysResources;
        }
    }
    private static GameObject[] NitoToys
    {
        get
        {
            // Same lazy loading as Toys, with keys "nito16" to "nito32".
            if (toysNitoResources == null)
            {
                toysNitoResources = new GameObject[DiskScales.Length];
                for (int i = 0; i < DiskScales.Length; i++)
                {
                    string key = string.Format("nito{0}", i + minDiskDiameter);
                    toysNitoResources[i] = Resources.Load(key) as GameObject;
                    if (toysNitoResources[i] == null)
                    {
                        Debug.LogErrorFormat("Unable to load toy {0}", key);
                    }
                }

            }
            return toysNitoResources;
        }
    }

    /// <summary>
    /// Inches to scale, clamped to the table, so 10 gives DiskScales[0] and 40 gives DiskScales[16].
    /// </summary>
    public static float ScaleForDiameter(int Diam)
    {
        int i = Diam - minDiskDiameter;
        i = Mathf.Clamp(i, 0, DiskScales.Length - 1);
        return DiskScales[i];
    }

    /// <summary>
    /// true selects the Toyo shadow table and false the Nito table.
    /// </summary>
    private static float[] GetShadowScale(bool parketnik)
    {
        return parketnik ? shadowScalesToyo : shadowScalesNito;
    }

    /// <summary>
    /// Finds the index whose disk scale exactly equals the first wheel's local x scale; with no
    /// match it returns 1.
    /// </summary>
    public static int GetCurrentDiskToy()
    {
        var wheels = WheelHelper.FindWheels();
        var index = 1;
        for (var i = 0; i < DiskScales.Length; i++)
        {
            if (wheels[0].transform.localScale.x == DiskScales[i])
            {
                index = i;
                break;
            }
        }
        return index;
    }


}
