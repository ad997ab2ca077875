/*
 * Gives one mesh of a rim its own material instance and lets it be recoloured or switched between
 * paint modes. Init copies the shared material onto the renderer, lists which known colour
 * properties the copy has, and names the part from the first DiskPartEnum member below Last that
 * begins the GameObject's name. SetMode swaps in a copy of the controller's material for the mode,
 * or of the original material for Unknown, carrying textures across through SavedMaps and
 * reapplying the previous colour. OnDestroy releases the current copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DiskPart : MonoBehaviour
{
    /// <summary>
    /// Stays Unknown when there is no MeshRenderer or no name prefix matches.
    /// </summary>
    public DiskPartEnum Part { get; protected set; }

    /// <summary>
    /// Filled by SaveMaps before a material swap and replayed by RestoreMaps; entries persist from
    /// one swap to the next.
    /// </summary>
    public Dictionary<string, Texture> SavedMaps = new Dictionary<string, Texture>();

    /// <summary>
    /// The renderer's shared material at Init; a switch to Unknown mode goes back to a copy of it.
    /// </summary>
    public Material RealMaterial;
    public Material MyMaterial;
    /// <summary>
    /// Updated by each SetColor; SetMode falls back on it when reading the material colour throws.
    /// </summary>
    public Color LastColor = new Color(0.1f, 0.8f, 0.8f);

    /// <summary>
    /// Texture properties carried over on a mode change; a non-null value lists aliases holding the
    /// same map, so "_MainTex" on one shader and "_DiffuseMap" on another share one texture.
    /// </summary>
    Dictionary<string, string[]> MapsTransition = new Dictionary<string, string[]> {
        {"_MainTex", new[] {"_DiffuseMap" }},
        {"_SpecGlossMap", null },
        { "_BumpMap", null},
        { "_ParallaxMap",null },
        {"_OcclusionMap",null},
        {"_EmissionMap",null},
        { "_DetailMask",null},
        { "_DetailAlbedoMask",null},
        { "_DetailNormalMap",null},
        { "_DetailMap",null},
        { "_DiffuseMap", new[] {"_MainTex" }},
        { "_MatCapLookup",null },
        { "_ReflectionMap",null },
    };

    /// <summary>
    /// Order matters: GetActualColor reads the first of these that the material has.
    /// </summary>
    string[] MaterialColorProps = new[]
    {
        "_Color",
        "_DiffuseColor",
        "_MainColor",
        "_BaseColor",
    };

    /// <summary>
    /// IDs of the MaterialColorProps present on MyMaterial, rebuilt by InitProps after each
    /// material change.
    /// </summary>
    List<int> DiskColorProps = new List<int>();

    public enum DiskPartEnum
    {
        Cap_Logo,
        Cap_Background,
        Inside_Barrel,
        Lip,
        Flange,
        Pinstripe,
        Spoke_Face,
        Spoke_Insert,
        Window,
        All_Disk,
        Big_Bolts,
        Mini_Bolts,
        /// <summary>
        /// Last bounds the name search here and in DiskPainterController.SetCurrentPart, so Brakes
        /// is never matched from a name.
        /// </summary>
        Last,
        Brakes,
        Unknown = -1
    }

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        Part = DiskPartEnum.Unknown;
        var renderer = GetComponent<MeshRenderer>();
        if (renderer == null)
            return;

        RealMaterial = renderer.sharedMaterial;
        MyMaterial = new Material(RealMaterial);
        renderer.sharedMaterial = MyMaterial;

        InitProps();

        // Example: a GameObject named "Spoke_Face_01" becomes Spoke_Face, since members are tried
        // in order and the first prefix match wins.
        for (int i = 0; i < (int)DiskPartEnum.Last; ++i)
        {
            if (name.StartsWith(((DiskPartEnum)i).ToString()))
            {
                Part = (DiskPartEnum)i;
                break;
            }
        }
    }

    void InitProps()
    {
        DiskColorProps = new List<int>();
        foreach (var prop in MaterialColorProps)
        {
            if (!MyMaterial.HasProperty(prop))
                continue;
            DiskColorProps.Add(Shader.PropertyToID(prop));
        }
    }

    /// <summary>
    /// Magenta when the material has none of the known colour properties.
    /// </summary>
    public Color GetActualColor()
    {
        if (DiskColorProps == null || DiskColorProps.Count <= 0)
            return Color.magenta;
        return MyMaterial.GetColor(DiskColorProps[0]);
    }

    public void SetColor(Color c)
    {
        if (MyMaterial == null)
        {
            Debug.LogErrorFormat("Part {0} doesn't initalized material", name);
            return;
        }

        LastColor = c;
        foreach (var prop in DiskColorProps)
            MyMaterial.SetColor(prop, c);
    }

    /// <summary>
    /// GameObject.Destroy takes effect at the end of the frame, so SaveMaps below can still read
    /// textures from the old MyMaterial after it is scheduled for destruction.
    /// </summary>
    public void SetMode(DiskPaintMode newMode)
    {
        Color oldCol = LastColor;
        try
        {
            oldCol = MyMaterial.color;
        }
        catch (Exception)
        {
            oldCol = LastColor;
            Debug.LogWarning("Falling back to LastColor");
        }
        Material newMat = null;

        Material currentMaterial = null;

        newMat = RootContainer.RC.painterController.GetMatForMode(newMode);

        // The Unknown path does not call SetColor, so the restored copy shows RealMaterial's own
        // colour and textures.
        if (newMat == null || newMode == DiskPaintMode.Unknown)
        {
            currentMaterial = new Material(RealMaterial);
            if (MyMaterial != null)
                GameObject.Destroy(MyMaterial);
            MyMaterial = currentMaterial;
            GetComponent<MeshRenderer>().material = MyMaterial;
            InitProps();
        }
        else
        {
            currentMaterial = new Material(newMat);

            if (MyMaterial != null)
                GameObject.Destroy(MyMaterial);

            SaveMaps(currentMaterial);

            MyMaterial = currentMaterial;
            RestoreMaps();
            GetComponent<MeshRenderer>().material = MyMaterial;
            InitProps();
            SetColor(oldCol);
        }
    }

    /// <summary>
    /// Example: moving from a material with "_MainTex" to one with "_DiffuseMap": the "_MainTex"
    /// entry stores the old texture under both names, the "_DiffuseMap" entry is skipped because
    /// its alias exists on the old material, and RestoreMaps then sets it on "_DiffuseMap". A
    /// property only the next material has keeps that material's own texture; one neither has is
    /// stored as null.
    /// </summary>
    void SaveMaps(Material next)
    {
        foreach (var transition in MapsTransition)
        {
            string mapName = transition.Key;
            var aliases = transition.Value;
            Texture defaultTex = null;
            if (MyMaterial.HasProperty(mapName))
            {
                defaultTex = MyMaterial.GetTexture(mapName);
            }
            else if (aliases != null && Array.Exists(aliases, MyMaterial.HasProperty))
            {
                // The old material holds this map under an alias, whose entry saves it here too.
                continue;
            }
            else if (next != null && next.HasProperty(mapName))
            {
                Texture tex = next.GetTexture(mapName);
                if (tex != null)
                    defaultTex = tex;
            }
            SavedMaps[mapName] = defaultTex;
            if (aliases != null)
                foreach (var alias in aliases)
                    SavedMaps[alias] = defaultTex;
        }
    }

    /// <summary>
    /// Only properties the new material has are set, and a saved null clears that slot.
    /// </summary>
    void RestoreMaps()
    {
        foreach (var savedMap in SavedMaps)
        {
            if (!MyMaterial.HasProperty(savedMap.Key))
                continue;
            MyMaterial.SetTexture(savedMap.Key, savedMap.Value);
        }
    }

    void OnDestroy()
    {
        if (MyMaterial != null)
            Destroy(MyMaterial);
    }
}
