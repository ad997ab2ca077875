/*
 * Holds the paint state of the installed wheel rim and applies it to the rim's parts. Colour and
 * mode choices from the UI target CurrentPart: SetColor and SetMode update the matching entry in
 * currentPaintInfo, push the change to the DiskPart components and to each DiskPainter in
 * Painters, then save currentPaintInfo under the "savedDiskPaint" key, which InstallDisk reads
 * back as JSON from PlayerPrefs. InstallDisk replaces the rim under DiskSpawnerPivot, records each
 * part's original colour and material in oldPartsColor and oldPartsMaterial, and reapplies the
 * saved paint; RestPaint2 later puts those originals back. A renderer on the car-paint shader
 * found by name takes its colour from "_DiffuseColor", any other from "_Color".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DiskPainterController : MonoBehaviour
{
    /// <summary>
    /// The three materials GetMatForMode hands out for Chrome, Glossy and Matte; DiskPart.SetMode
    /// makes a copy of the chosen one.
    /// </summary>
    public Material GlossyMaterial;
    public Material ChromeMaterial;
    public Material MatteMaterial;
    /// <summary>
    /// Parts that SetColor, ResetCurrentPaint and RestPaint2 walk; SetMode and InstallDisk instead
    /// search the whole scene with FindObjectsOfType.
    /// </summary>
    public List<DiskPart> AllParts = new List<DiskPart>();
    /// <summary>
    /// Holds a DiskPaintColors entry per painted part; SetColor, SetMode and SetMode2 search for an
    /// existing entry before appending one.
    /// </summary>
    public DiskPaintInfo currentPaintInfo = new DiskPaintInfo();
    public UnityEvent DiskInstalled;
    /// <summary>
    /// Target of every colour and mode change; Unknown makes SetMode and SetMode2 return without
    /// doing anything.
    /// </summary>
    public DiskPart.DiskPartEnum CurrentPart = DiskPart.DiskPartEnum.Unknown;
    public GameObject DiskSpawnerPivot;
    /// <summary>
    /// Painters of installed rims; InstallDisk adds the painter of each rim it spawns and removes
    /// the painters of the rims it destroys.
    /// </summary>
    public List<DiskPainter> Painters = new List<DiskPainter>();
    public GameObject Button;
    /// <summary>
    /// Overwritten with AllParts at the start of each SetColor call.
    /// </summary>
    public List<DiskPart> parts;
    public GameObject resetBtn;
    /// <summary>
    /// Keyed by the DiskPartEnum name; filled on a first InstallDisk with each part's colour and
    /// material before saved paint is applied, and read by RestPaint2.
    /// </summary>
    public Dictionary<string, Color> oldPartsColor = new Dictionary<string, Color>();
    public Dictionary<string, Material> oldPartsMaterial = new Dictionary<string, Material>();
    /// <summary>
    /// Loaded from the "intKeyDisk" PlayerPrefs key in ResetPaint3.
    /// </summary>
    public int size = -1;

    /// <summary>
    /// Maps a paint mode to one of the three assigned materials; Unknown or any other value gives
    /// null, which DiskPart.SetMode treats as a return to the part's own original material.
    /// </summary>
    public Material GetMatForMode(DiskPaintMode mode)
    {
        switch (mode)
        {
            case DiskPaintMode.Chrome:
                return ChromeMaterial;
            case DiskPaintMode.Glossy:
                return GlossyMaterial;
            case DiskPaintMode.Matte:
                return MatteMaterial;
            default:
                return null;
        }
    }

    /// <summary>
    /// Paints every CurrentPart part in AllParts with c, records the colour and the mode read from
    /// the part's material name in currentPaintInfo, passes the colour to each painter and saves.
    /// Example: with CurrentPart Lip and no Lip entry, an entry {color c, part Lip} is appended
    /// first, the loop then finds it, and a Lip part whose MyMaterial is named "Glossy" sets that
    /// entry's mode to Glossy.
    /// </summary>
    public void SetColor(Color c)
    {
        this.parts = this.AllParts;
        List<DiskPaintInfo.DiskPaintColors> paints = this.currentPaintInfo.paints;
        Shader shader = Shader.Find("Beffio/Car Paint Opaque");
        // No entry yet: one is appended first, so the loop below paints the material each renderer shows.
        if (!paints.Exists(p => p.part == this.CurrentPart))
        {
            paints.Add(new DiskPaintInfo.DiskPaintColors
            {
                color = Util.ColorToInt(c),
                part = this.CurrentPart
            });
        }
        for (int i = 0; i < paints.Count; i++)
        {
            // Only the first entry for CurrentPart is updated; the break after the part loop ends
            // the search.
            if (paints[i].part == this.CurrentPart)
            {
                paints[i].color = Util.ColorToInt(c);
                if (this.parts != null)
                {
                    foreach (DiskPart part in this.parts)
                    {
                        if (part.Part == this.CurrentPart)
                        {
                            // Each step has its own try, so an exception in one step still lets
                            // the following steps run.
                            try
                            {
                                part.SetColor(c);
                            }
                            catch
                            {
                            }
                            try
                            {
                                if (part.gameObject.GetComponent<Renderer>())
                                {
                                    // The mode is taken from MyMaterial's name; any name other
                                    // than Matte, Glossy or Chrome records Unknown.
                                    if (part.MyMaterial.name == "Matte")
                                    {
                                        paints[i].mode = DiskPaintMode.Matte;
                                    }
                                    else if (part.MyMaterial.name == "Glossy")
                                    {
                                        paints[i].mode = DiskPaintMode.Glossy;
                                    }
                                    else if (part.MyMaterial.name == "Chrome")
                                    {
                                        paints[i].mode = DiskPaintMode.Chrome;
                                    }
                                    else if (part.MyMaterial.name == "Unknown")
                                    {
                                        paints[i].mode = DiskPaintMode.Unknown;
                                    }
                                    else
                                    {
                                        paints[i].mode = DiskPaintMode.Unknown;
                                    }
                                    // Both colour properties are written, each in its own try,
                                    // since a material may expose either one.
                                    try
                                    {
                                        part.gameObject.GetComponent<Renderer>().material.SetColor("_DiffuseColor", c);
                                    }
                                    catch
                                    {

                                    }
                                    try
                                    {
                                        part.gameObject.GetComponent<Renderer>().material.SetColor("_Color", c);
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                break;
            }
        }
        // A null painter ends the method at once, so later painters are skipped and nothing is
        // saved.
        foreach (DiskPainter diskPainter in this.Painters)
        {
            if (diskPainter == null)
            {
                return;
            }
            diskPainter.PaintPart(this.CurrentPart, c);
        }
        Util.SaveToPrefs<DiskPaintInfo>("savedDiskPaint", this.currentPaintInfo);
    }

    /// <summary>
    /// Applies every entry of info to every painter, colour first and then mode, and adopts info as
    /// currentPaintInfo; null info changes nothing. It touches only the painters, not AllParts, and
    /// does not save.
    /// </summary>
    public void SetPaintParts(DiskPaintInfo info)
    {
        if (info == null)
        {
            return;
        }
        List<DiskPaintInfo.DiskPaintColors> paints = info.paints;
        foreach (DiskPaintInfo.DiskPaintColors diskPaintColors in paints)
        {
            // Colours are stored as ints and turned back into a Color here.
            Color color = Util.ColorFromInt(diskPaintColors.color);
            DiskPaintMode mode = diskPaintColors.mode;
            foreach (DiskPainter diskPainter in this.Painters)
            {
                if (diskPainter == null)
                {
                    return;
                }
                diskPainter.PaintPart(diskPaintColors.part, color);
                diskPainter.PaintMode(diskPaintColors.part, mode);
            }
        }
        // Not reached when a painter is null, so in that case currentPaintInfo keeps its previous
        // value.
        this.currentPaintInfo = info;
    }


    /// <summary>
    /// The int overloads let a UI event pass the mode as an int; the value is cast straight to
    /// DiskPaintMode with no range check.
    /// </summary>
    public void SetMode(int newMode)
    {
        SetMode((DiskPaintMode)newMode);
    }
    public void SetMode2(int newMode)
    {
        SetMode2((DiskPaintMode)newMode);
    }

    /// <summary>
    /// Whitens every part in AllParts and drops the saved paint and the current paint set.
    /// </summary>
    public void ResetCurrentPaint()
    {
        List<DiskPart> allParts = this.AllParts;
        try
        {
        }
        catch
        {
            return;
        }
        // Null entries are skipped; "_DiffuseColor" is whitened only on the car-paint shader,
        // "_Color" on any part with a renderer.
        if (allParts != null)
        {
            foreach (DiskPart diskPart in allParts)
            {
                if (diskPart != null)
                {
                    diskPart.SetColor(Color.white);
                    Shader shader = Shader.Find("Beffio/Car Paint Opaque");
                    if (diskPart.gameObject.GetComponent<Renderer>() && diskPart.gameObject.GetComponent<Renderer>().material.shader == shader)
                    {
                        diskPart.gameObject.GetComponent<Renderer>().material.SetColor("_DiffuseColor", Color.white);
                    }
                    try
                    {
                        if (diskPart.gameObject.GetComponent<Renderer>())
                        {
                            diskPart.gameObject.GetComponent<Renderer>().material.SetColor("_Color", Color.white);
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }
        // Happens after the loop; the painters in Painters are not told about the reset.
        this.currentPaintInfo = new DiskPaintInfo();
        PlayerPrefs.DeleteKey("savedDiskPaint");
    }

    /// <summary>
    /// Uses the same key that SetColor, SetMode and InstallDisk read and write.
    /// </summary>
    public void SaveColorsToPlayerPrefs()
    {
        Util.SaveToPrefs<DiskPaintInfo>("savedDiskPaint", this.currentPaintInfo);
    }

    /// <summary>
    /// Makes sure CurrentPart has an entry, tells each painter its mode, then saves. If an entry
    /// already exists, its stored mode replaces newMode, so the argument matters only for a part
    /// seen for the first time: with Lip stored as Chrome, SetMode2(Matte) sends Chrome to the
    /// painters.
    /// </summary>
    public void SetMode2(DiskPaintMode newMode)
    {
        if (this.CurrentPart == DiskPart.DiskPartEnum.Unknown)
        {
            return;
        }
        List<DiskPaintInfo.DiskPaintColors> paints = this.currentPaintInfo.paints;
        bool isNewPart = true;
        for (int i = 0; i < paints.Count; i++)
        {
            if (paints[i].part == this.CurrentPart)
            {
                newMode = paints[i].mode;

                isNewPart = false;
                break;
            }
        }
        // A new entry starts with white and the requested mode.
        if (isNewPart)
        {
            paints.Add(new DiskPaintInfo.DiskPaintColors
            {
                color = Util.ColorToInt(new Color(255, 255, 255, 255)),
                part = this.CurrentPart,
                mode = newMode
            });
        }
        foreach (DiskPainter diskPainter in this.Painters)
        {
            if (diskPainter == null)
            {
                return;
            }
            diskPainter.PaintMode(this.CurrentPart, newMode);
        }
        Util.SaveToPrefs<DiskPaintInfo>("savedDiskPaint", this.currentPaintInfo);
    }

    /// <summary>
    /// Switches CurrentPart to newMode while keeping the colour it shows. It reads that colour from
    /// the scene's DiskParts of the part, stores the mode in the part's entry, and after each
    /// painter call writes the colour back into the renderer materials, so the colour read before
    /// the switch is what the part shows afterwards; then it saves.
    /// </summary>
    public void SetMode(DiskPaintMode newMode)
    {
        if (this.CurrentPart == DiskPart.DiskPartEnum.Unknown)
        {
            return;
        }

        Debug.Log("!!!!!!!");
        List<DiskPaintInfo.DiskPaintColors> paints = this.currentPaintInfo.paints;
        bool isNewPart = true;
        // The 200-slot array is replaced by the FindObjectsOfType result; if that call throws the
        // method returns.
        DiskPart[] diskParts = new DiskPart[200];
        try
        {
            diskParts = FindObjectsOfType<DiskPart>();
        }
        catch
        {
            return;
        }
        Shader shader = Shader.Find("Beffio/Car Paint Opaque");
        // Black stays if no part of CurrentPart has a renderer, and would then become a new
        // entry's colour.
        Color oldColor = Color.black;
        if (diskParts != null)
        {
            // When several parts match, the one found last sets oldColor; e.g. two Lip parts
            // showing red then blue leave oldColor blue.
            foreach (DiskPart diskPart in diskParts)
            {
                if (diskPart.Part == this.CurrentPart)
                {
                    if (diskPart.gameObject.GetComponent<Renderer>())
                    {
                        if (diskPart.gameObject.GetComponent<Renderer>().material.shader == shader)
                        {
                            oldColor = diskPart.gameObject.GetComponent<Renderer>().material.GetColor("_DiffuseColor");
                        }
                        else
                        {
                            oldColor = diskPart.gameObject.GetComponent<Renderer>().material.GetColor("_Color");
                        }
                    }
                }
            }
        }
        // For an existing entry the colour is read again from the renderers; the entry's stored
        // colour is not used.
        for (int i = 0; i < paints.Count; i++)
        {
            Debug.Log("GEL OLD COLOR 8888888888888888 !!!!!!!!!!!!!!!!!");
            if (paints[i].part == this.CurrentPart)
            {
                Debug.Log("GEL OLD COLOR 000 !!!!!!!!!!!!!!!!!");
                if (diskParts != null)
                {
                    Debug.Log("GEL OLD COLOR 111 !!!!!!!!!!!!!!!!!");
                    foreach (DiskPart diskPart in diskParts)
                    {
                        Debug.Log("GEL OLD COLOR 222 !!!!!!!!!!!!!!!!!");
                        if (diskPart.Part == this.CurrentPart)
                        {
                            Debug.Log("GEL OLD COLOR 333 !!!!!!!!!!!!!!!!!");
                            if (diskPart.gameObject.GetComponent<Renderer>())
                            {
                                if (diskPart.gameObject.GetComponent<Renderer>().material.shader == shader)
                                {
                                    oldColor = diskPart.gameObject.GetComponent<Renderer>().material.GetColor("_DiffuseColor");
                                }
                                else
                                {
                                    oldColor = diskPart.gameObject.GetComponent<Renderer>().material.GetColor("_Color");
                                }
                            }
                        }
                    }
                }
                Debug.Log("Part = " + paints[i].part.ToString());
                // The mode is stored before the painters run, so the save at the end includes it.
                paints[i].mode = newMode;

                isNewPart = false;
                if (diskParts != null)
                {
                    foreach (DiskPart diskPart in diskParts)
                    {
                        if (diskPart.Part == this.CurrentPart)
                        {
                            if (diskPart.gameObject.GetComponent<Renderer>())
                            {
                                if (diskPart.gameObject.GetComponent<Renderer>().material.shader == shader)
                                {
                                    diskPart.gameObject.GetComponent<Renderer>().material.SetColor("_DiffuseColor", oldColor);
                                }
                                else
                                {
                                    diskPart.gameObject.GetComponent<Renderer>().material.SetColor("_Color", oldColor);
                                }
                            }
                        }
                    }
                }
                break;
            }
        }
        // A part with no entry yet gets one with its current colour, so the mode is saved too.
        if (isNewPart)
        {
            paints.Add(new DiskPaintInfo.DiskPaintColors
            {
                color = Util.ColorToInt(oldColor),
                part = this.CurrentPart,
                mode = newMode
            });
        }
        // As in SetColor, a null painter returns early and skips the save.
        foreach (DiskPainter diskPainter in this.Painters)
        {
            if (diskPainter == null)
            {
                return;
            }
            diskPainter.PaintMode(this.CurrentPart, newMode);
            if (diskParts != null)
            {
                foreach (DiskPart diskPart in diskParts)
                {
                    if (diskPart.Part == this.CurrentPart)
                    {
                        Debug.Log("SET OLD COLOR !!!!!!!!!!!!!!!!!");
                        if (diskPart.gameObject.GetComponent<Renderer>())
                        {
                            if (diskPart.gameObject.GetComponent<Renderer>().material.shader == shader)
                            {
                                diskPart.gameObject.GetComponent<Renderer>().material.SetColor("_DiffuseColor", oldColor);
                            }
                            else
                            {
                                diskPart.gameObject.GetComponent<Renderer>().material.SetColor("_Color", oldColor);
                            }
                        }
                    }
                }
            }
        }
        Util.SaveToPrefs<DiskPaintInfo>("savedDiskPaint", this.currentPaintInfo);
    }

    /// <summary>
    /// Picks the first enum member below Last whose name starts with partName, ignoring case. E.g.
    /// "cap" selects Cap_Logo, not Cap_Background; an empty string also selects Cap_Logo; a name
    /// matching nothing leaves CurrentPart unchanged, and Brakes or Unknown can't be reached this
    /// way.
    /// </summary>
    public void SetCurrentPart(string partName)
    {
        for (int i = 0; i < (int)DiskPart.DiskPartEnum.Last; i++)
        {
            if (((DiskPart.DiskPartEnum)i).ToString().StartsWith(partName, StringComparison.InvariantCultureIgnoreCase))
            {
                this.SetCurrentPart((DiskPart.DiskPartEnum)i);
                break;
            }
        }
    }

    public void SetCurrentPart(DiskPart.DiskPartEnum part)
    {
        this.CurrentPart = part;
    }

    /// <summary>
    /// Copies the first painter's actual colours into InfoContainer.Instance.DiskColors; with no
    /// painters or a null first one nothing happens.
    /// </summary>
    public void SaveColors()
    {
        if (this.Painters.Count > 0)
        {
            if (this.Painters[0] != null)
            {
                InfoContainer.Instance.DiskColors = this.Painters[0].GetActualColors();
            }
        }
    }

    /// <summary>
    /// Replaces the rim under DiskSpawnerPivot with a copy of diskObjectFront, gives it a
    /// DiskPainter, and raises DiskInstalled. On a first install it then records each part's
    /// original colour and material and applies the paint saved in PlayerPrefs. Returns whether the
    /// new rim has paintable parts, which also decides whether Button is shown.
    /// </summary>
    public bool InstallDisk(GameObject diskObjectFront, bool firstInstall = true)
    {
        foreach (Transform child in this.DiskSpawnerPivot.transform)
        {
            // Destroy is deferred to the end of the frame, so the old rim's DiskParts still exist
            // when FindObjectsOfType runs below; its painter leaves Painters now.
            this.Painters.Remove(child.GetComponent<DiskPainter>());
            UnityEngine.Object.Destroy(child.gameObject);
        }
        // A new rim starts with an empty paint set, and the saved paint reapplied below becomes its
        // set; a copy of the same rim (firstInstall false) keeps the current set.
        if (firstInstall)
            this.currentPaintInfo = new DiskPaintInfo();
        GameObject disk = Instantiate<GameObject>(diskObjectFront);
        DiskPainter diskPainter = disk.AddComponent<DiskPainter>();
        diskPainter.Init();
        // Paintable as soon as any list in the painter's MyParts is non-empty.
        bool paintable = false;
        foreach (List<DiskPart> list in diskPainter.MyParts.Values)
        {
            if (list != null && list.Count > 0)
            {
                paintable = true;
                break;
            }
        }
        this.Button.SetActive(paintable);
        // The painter of the rim destroyed above was removed, so no null stays in Painters.
        this.Painters.Add(diskPainter);
        disk.transform.SetParent(this.DiskSpawnerPivot.transform);
        disk.transform.localPosition = Vector3.zero;
        // DiskInstalled fires before the saved paint is reapplied, so on a first install listeners
        // see the rim with its own materials.
        this.DiskInstalled.Invoke();

        if (firstInstall == true)
        {
            // The originals are rebuilt for each first install. Shader parts record
            // "_DiffuseColor", other parts "_Color", together with the renderer's material.
            this.oldPartsColor.Clear();
            this.oldPartsMaterial.Clear();
            DiskPart[] diskParts = new DiskPart[200];
            try
            {
                diskParts = FindObjectsOfType<DiskPart>();
            }
            catch
            {
            }
            Shader shader = Shader.Find("Beffio/Car Paint Opaque");
            if (diskParts == null)
            {
                return paintable;
            }
            foreach (DiskPart diskPart in diskParts)
            {
                // Only the first DiskPart found for each part name is recorded; without this check
                // Add would throw on a repeated key.
                if (!oldPartsColor.ContainsKey(diskPart.Part.ToString()))
                {
                    try
                    {
                        if (diskPart.gameObject.GetComponent<Renderer>())
                        {
                            if (diskPart.gameObject.GetComponent<Renderer>().material.shader == shader)
                            {
                                this.oldPartsColor.Add(diskPart.Part.ToString(), diskPart.gameObject.GetComponent<Renderer>().material.GetColor("_DiffuseColor"));
                                this.oldPartsMaterial.Add(diskPart.Part.ToString(), diskPart.gameObject.GetComponent<Renderer>().material);
                                continue;
                            }
                            this.oldPartsColor.Add(diskPart.Part.ToString(), diskPart.gameObject.GetComponent<Renderer>().material.GetColor("_Color"));
                            this.oldPartsMaterial.Add(diskPart.Part.ToString(), diskPart.gameObject.GetComponent<Renderer>().material);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // A parse failure leaves this fresh instance; a null result ends the method and
            // returns paintable.
            DiskPaintInfo diskPaintInfo = new DiskPaintInfo();
            try
            {
                diskPaintInfo = JsonUtility.FromJson<DiskPaintInfo>(PlayerPrefs.GetString("savedDiskPaint"));
            }
            catch
            {
            }
            if (diskPaintInfo == null)
            {
                return paintable;
            }
            // The loaded set replaces the empty one created above.
            this.currentPaintInfo = diskPaintInfo;
            foreach (DiskPaintInfo.DiskPaintColors diskPaintColors in diskPaintInfo.paints)
            {
                foreach (DiskPart diskPart in diskParts)
                {
                    if (diskPart.Part == diskPaintColors.part)
                    {
                        try
                        {
                            // The mode goes first because DiskPart.SetMode swaps the material, so
                            // the colour set next lands on the new material; an Unknown mode
                            // leaves the material as it is.
                            if (diskPaintColors.mode != DiskPaintMode.Unknown)
                            {
                                diskPart.SetMode(diskPaintColors.mode);
                            }
                            if (diskPart.gameObject.GetComponent<Renderer>())
                            {
                                if (diskPart.gameObject.GetComponent<Renderer>().material.shader == shader)
                                {
                                    diskPart.gameObject.GetComponent<Renderer>().material.SetColor("_DiffuseColor", Util.ColorFromInt(diskPaintColors.color));
                                    // The continue skips the "_Color" write for car-paint shader
                                    // materials.
                                    continue;
                                }
                                diskPart.gameObject.GetComponent<Renderer>().material.SetColor("_Color", Util.ColorFromInt(diskPaintColors.color));
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        return paintable;
    }

    /// <summary>
    /// Sends an empty paint set through SetPaintParts, which paints nothing but adopts it unless a
    /// painter is null, then saves currentPaintInfo.
    /// </summary>
    public void ResetPaint()
    {
        this.SetPaintParts(new DiskPaintInfo());
        Util.SaveToPrefs<DiskPaintInfo>("savedDiskPaint", this.currentPaintInfo);
    }

    /// <summary>
    /// Shows resetBtn, removes "intKeyDisk" only when its value is below -1 (a missing key reads as
    /// 0 and is kept), drops the saved paint, and reinstalls the rim described by the JSON under
    /// "saveDiskJson" through DiskApi.LoadAndInstall.
    /// </summary>
    public void ResetPaint3()
    {
        this.resetBtn.SetActive(true);
        size = PlayerPrefs.GetInt("intKeyDisk");

        if (size < -1)
        {
            PlayerPrefs.DeleteKey("intKeyDisk");
        }
        PlayerPrefs.DeleteKey("savedDiskPaint");
        apiDisk.CarDisk disk = UnityEngine.JsonUtility.FromJson<apiDisk.CarDisk>(PlayerPrefs.GetString("saveDiskJson"));
        RootContainer.RC.DiskApi.LoadAndInstall(disk, null, false);
    }

    /// <summary>
    /// For each part in AllParts, puts back the material and colour that InstallDisk recorded under
    /// its part name; parts with no recorded entry are left as they are.
    /// </summary>
    public void RestPaint2()
    {
        List<DiskPart> allParts = this.AllParts;
        Shader shader = Shader.Find("Beffio/Car Paint Opaque");
        foreach (DiskPart diskPart in allParts)
        {
            foreach (KeyValuePair<string, Material> savedMaterial in this.oldPartsMaterial)
            {
                if (savedMaterial.Key == diskPart.Part.ToString())
                {
                    try
                    {
                        if (diskPart.gameObject.GetComponent<Renderer>())
                        {
                            diskPart.gameObject.GetComponent<Renderer>().material = savedMaterial.Value;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // The shader check runs after the material swap above, so it tests the restored
            // material; car-paint materials get both colour properties, others only "_Color".
            foreach (KeyValuePair<string, Color> savedColor in this.oldPartsColor)
            {
                if (savedColor.Key == diskPart.Part.ToString())
                {
                    try
                    {
                        if (diskPart.gameObject.GetComponent<Renderer>())
                        {
                            if (diskPart.gameObject.GetComponent<Renderer>().material.shader == shader)
                            {
                                diskPart.gameObject.GetComponent<Renderer>().material.SetColor("_DiffuseColor", savedColor.Value);
                                diskPart.gameObject.GetComponent<Renderer>().material.SetColor("_Color", savedColor.Value);
                            }
                            else
                            {
                                diskPart.gameObject.GetComponent<Renderer>().material.SetColor("_Color", savedColor.Value);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
