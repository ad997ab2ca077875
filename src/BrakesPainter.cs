/*
 * Paints the brake supports and their labels on all four wheels and stores the choice in
 * PlayerPrefs under "BrakesColor" as JSON of a BrakesPaint: support colour, label colour and
 * material index. FindParts must run first, after brakes are fitted, to collect the tagged paint
 * and label parts under the supports on RootContainer.RC.instalDisks; the other methods use those
 * references. Two buttons switch paintMode between support and label, which decides where
 * UpdateColor puts the colour picker's colour. Material methods swap Glossy, Mate and Chrome on
 * the four supports and re-apply saved colours; UpdateSupportRotation turns the front or rear
 * supports from two sliders.
 */
using UnityEngine;
using uCPf;

public class BrakesPaint 
{
    public Color SupportColor;
    public Color SupportLogoColor;
    /// <summary>
    /// Material index as in BrakesMaterial; on reading, 0 gives glossy, 1 mate and any other value
    /// chrome.
    /// </summary>
    public int SupportMaterial; 

    public BrakesPaint(Color supportColor, Color supportLogoColor, int supportMaterial) {
        this.SupportColor = supportColor;
        this.SupportLogoColor = supportLogoColor;
        this.SupportMaterial = supportMaterial;
    }
}
/// <summary>
/// One stored colour per part as returned by GetColors: key 1 for the support, key 2 for the label,
/// both with the same material index.
/// </summary>
[System.Serializable]
public class BrakesPainters {
    public int key;
    public Color color;
    public int material;
}
public class BrakesPainter : MonoBehaviour {

    /// <summary>
    /// 0 paints the supports and 1 the labels; any other value makes UpdateColor change no colour
    /// but still save.
    /// </summary>
    public int paintMode = 0;                 
    public GameObject buttonSupport, buttonLogo, fl_support, fr_support, bl_support, br_support, fl_logo, fr_logo, bl_logo, br_logo;
    public GameObject ColorPicker;
    /// <summary>
    /// Holds the chosen material index, not a colour; it is what gets saved as SupportMaterial.
    /// </summary>
    public int CurrentColor;
    public Material Glossy, Mate, Chrome;
    public ReflectionProbe DiskReflection;
    public string observeDisk;
    public UnityEngine.UI.Slider sliderFront;
    public UnityEngine.UI.Slider sliderBack;
    public GameObject[] supports = new GameObject[4];
    public BrakesPainter() { }


	void Start () {
        buttonSupport.GetComponent<UnityEngine.UI.Image>().color = Color.white;
        buttonLogo.GetComponent<UnityEngine.UI.Image>().color = new Color(0,0,0, 163);
        // Each button sets paintMode and lights itself while dimming the other.
        buttonSupport.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            paintMode = 0;
            buttonSupport.GetComponent<UnityEngine.UI.Image>().color = Color.white;
            buttonLogo.GetComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 163);
        });
        buttonLogo.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            paintMode = 1;
            buttonSupport.GetComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 163);
            buttonLogo.GetComponent<UnityEngine.UI.Image>().color = Color.white;
        });
        FindParts();
    }

	public void UpdateColor()
    {
        // Only the selected part takes the picker colour; the other keeps its current one.
        // Example: in mode 1 with red supports and a blue pick, the supports stay red, the labels
        // on all four wheels turn blue, and red, blue and CurrentColor are saved.
        if (paintMode == 0)
        {
            if (fl_logo.gameObject != null)
            {
                SetColors(ColorPicker.GetComponent<ColorPicker>().color, fl_logo.GetComponent<Renderer>().material.color);
            }
        }
        else if (paintMode == 1)
        {
            SetColors(br_support.GetComponent<Renderer>().material.color, ColorPicker.GetComponent<ColorPicker>().color);
        }

        PlayerPrefs.SetString("BrakesColor", JsonUtility.ToJson (new BrakesPaint (fl_support.GetComponent<Renderer> ().material.color, 
			fl_logo.GetComponent<Renderer> ().material.color, CurrentColor)));
		PlayerPrefs.Save ();
    }

    public void UpdateSupportRotation()
    {
        // Without a Rotation component on the camera's parent, the method stops before touching
        // any support.
        if (Camera.main.gameObject.transform.parent.GetComponent<Rotation>())
        {
            observeDisk = Camera.main.gameObject.transform.parent.GetComponent<Rotation>().nearestWheel.name;
        }
        else
        {
            return;
        }
        // A nearest-wheel name containing a capital F counts as front; any other name turns the
        // rear pair. The slider value becomes the x angle, with y and z fixed at 180, applied to
        // the parent of each paint part.
        if (observeDisk.Contains("F"))
        {
            fl_support.transform.parent.transform.rotation = Quaternion.Euler(sliderFront.value, 180, 180);
            fr_support.transform.parent.transform.rotation = Quaternion.Euler(sliderFront.value, 180, 180);
        }
        else
        {
            bl_support.transform.parent.transform.rotation = Quaternion.Euler(sliderBack.value, 180, 180);
            br_support.transform.parent.transform.rotation = Quaternion.Euler(sliderBack.value, 180, 180);
        }
    }
	public void FindParts()
    {
        // Finding parts also resets the mode to support painting and its button highlight.
        paintMode = 0;
        buttonSupport.GetComponent<UnityEngine.UI.Image>().color = Color.white;
        buttonLogo.GetComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 163);
        Shader shader = Shader.Find("Standard");
        // The inner loop covers only the support's direct children, since
        // GetComponentInChildren<Transform>() gives the support's own Transform; the outer loop
        // repeats the same scan childCount times with the same result. When no child carries a
        // tag, the field keeps its previous reference.
        for (int i = 0; i < RootContainer.RC.instalDisks.fl_support.transform.childCount; i++)
        {
            foreach (Transform child in RootContainer.RC.instalDisks.fl_support.GetComponentInChildren<Transform>())
            {
                if (child.gameObject.tag == "support_paint")
                {
                    fl_support = child.gameObject;
                }
                if (child.gameObject.tag == "support_label_paint")
                {
                    fl_logo = child.gameObject;
                }
            }
        }
        for (int i = 0; i < RootContainer.RC.instalDisks.fr_support.transform.childCount; i++)
        {
            foreach (Transform child in RootContainer.RC.instalDisks.fr_support.GetComponentInChildren<Transform>())
            {
                if (child.gameObject.tag == "support_paint")
                {
                    fr_support = child.gameObject;
                }
                if (child.gameObject.tag == "support_label_paint")
                {
                    fr_logo = child.gameObject;
                }
            }
        }
        for (int i = 0; i < RootContainer.RC.instalDisks.bl_support.transform.childCount; i++)
        {
            foreach (Transform child in RootContainer.RC.instalDisks.bl_support.GetComponentInChildren<Transform>())
            {
                if (child.gameObject.tag == "support_paint")
                {
                    bl_support = child.gameObject;
                }
                if (child.gameObject.tag == "support_label_paint")
                {
                    bl_logo = child.gameObject;
                }
            }
        }
        for (int i = 0; i < RootContainer.RC.instalDisks.br_support.transform.childCount; i++)
        {
            foreach (Transform child in RootContainer.RC.instalDisks.br_support.GetComponentInChildren<Transform>())
            {
                if (child.gameObject.tag == "support_paint")
                {
                    br_support = child.gameObject;
                }
                if (child.gameObject.tag == "support_label_paint")
                {
                    br_logo = child.gameObject;
                }
            }
        }
        // Sliders start from the current x angles of the front-left and rear-left supports; any
        // exception here, such as a missing part, is dropped so the Glossy check below still runs.
        try
        {
            sliderFront.value = fl_support.transform.parent.transform.eulerAngles.x;
            sliderBack.value = bl_support.transform.parent.transform.eulerAngles.x;
        }
        catch
        {
        }
        // Glossy is captured here only while it is still null; Brakes.InstalBrakes assigns it
        // afresh after calling FindParts.
        if(Glossy == null)
        {
            Glossy = fl_support.GetComponent<Renderer>().material;
            CurrentColor = 0;
        }
    }

	/// <summary>
	/// Colours are set both through material.color and the "_DiffuseColor" property, so shaders
	/// using either name show them; a material of -1 leaves the material as is.
	/// </summary>
	public void SetColors(Color supportColor, Color supportLogoColor, int material = -1)
    {
        fl_support.GetComponent<Renderer>().material.color = supportColor;
        fr_support.GetComponent<Renderer>().material.color = supportColor;
        bl_support.GetComponent<Renderer>().material.color = supportColor;
        br_support.GetComponent<Renderer>().material.color = supportColor;
        fl_support.GetComponent<Renderer>().material.SetColor("_DiffuseColor", supportColor);
        fr_support.GetComponent<Renderer>().material.SetColor("_DiffuseColor", supportColor);
        bl_support.GetComponent<Renderer>().material.SetColor("_DiffuseColor", supportColor);
        br_support.GetComponent<Renderer>().material.SetColor("_DiffuseColor", supportColor);
        fl_logo.GetComponent<Renderer>().material.color = supportLogoColor;                
        fr_logo.GetComponent<Renderer>().material.color = supportLogoColor;
        bl_logo.GetComponent<Renderer>().material.color = supportLogoColor;                
        br_logo.GetComponent<Renderer>().material.color = supportLogoColor;
        if (material != -1)
        {
            SetMaterial(material);
        }
    }

    /// <summary>
    /// Saves without applying; SetColors does the reverse.
    /// </summary>
    public void SaveColors(Color supportColor, Color supportLogoColor, int material)
    {
        PlayerPrefs.SetString("BrakesColor", JsonUtility.ToJson (new BrakesPaint (supportColor, supportLogoColor, material)));
		PlayerPrefs.Save ();

    }

    /// <summary>
    /// The material goes first because swapped materials bring their own colours, which the saved
    /// colours then overwrite. This SetMaterial call changes nothing unless paintMode is 0.
    /// </summary>
    public void LoadColors()
    {
        if (!PlayerPrefs.HasKey("BrakesColor"))
            return;

        SetMaterial((BrakesMaterial)BrakesColor().SupportMaterial);
		SetColors(BrakesColor ().SupportColor, BrakesColor ().SupportLogoColor);
    }

	/// <summary>
	/// Returns a fresh copy of the saved record, or null when nothing is stored; LoadColors reads
	/// it anew on each call.
	/// </summary>
	static BrakesPaint BrakesColor()
	{
		if (PlayerPrefs.HasKey ("BrakesColor")) {
			BrakesPaint savedPaint = JsonUtility.FromJson<BrakesPaint> (PlayerPrefs.GetString ("BrakesColor"));
			return (new BrakesPaint(savedPaint.SupportColor, savedPaint.SupportLogoColor, savedPaint.SupportMaterial));                         
		}
		return null; 
	}

	/// <summary>
	/// Splits the saved record into two BrakesPainters entries, or returns null when nothing is
	/// stored.
	/// </summary>
	static public BrakesPainters[] GetColors()
	{
		if (PlayerPrefs.HasKey ("BrakesColor")) {
			BrakesPainters[] JsonPaint = new BrakesPainters[2];
			for(int i = 0; i < JsonPaint.Length; i++)
			{
				JsonPaint[i] = new BrakesPainters();
			}
			BrakesPaint savedPaint = JsonUtility.FromJson<BrakesPaint> (PlayerPrefs.GetString ("BrakesColor"));

			JsonPaint[0].key = 1;
			JsonPaint[0].color = savedPaint.SupportColor;
			JsonPaint[0].material = savedPaint.SupportMaterial;
			
			JsonPaint[1].key = 2;
			JsonPaint[1].color = savedPaint.SupportLogoColor;
			JsonPaint[1].material = savedPaint.SupportMaterial;

			return (JsonPaint);                         
		}
		return null; 
	}

	static public int GetMaterial()
	{
		BrakesPaint savedPaint = JsonUtility.FromJson<BrakesPaint> (PlayerPrefs.GetString ("BrakesColor"));

		return savedPaint.SupportMaterial;
	}

	/// <summary>
	/// Values match the stored SupportMaterial and CurrentColor.
	/// </summary>
	public enum BrakesMaterial : int
	{
		Glossy = 0,
		Mate = 1,
		Chrome = 2
	}

	/// <summary>
	/// A shared material has its own colour, so the saved colours, if any, are applied again after
	/// the swap.
	/// </summary>
	public void SetMaterial_Glossy()
	{
		SetMaterial (BrakesMaterial.Glossy);
		if (PlayerPrefs.HasKey ("BrakesColor"))
			SetColors (JsonUtility.FromJson<BrakesPaint> (PlayerPrefs.GetString ("BrakesColor")).SupportColor, JsonUtility.FromJson<BrakesPaint> (PlayerPrefs.GetString ("BrakesColor")).SupportLogoColor, -1);
	}
	public void SetMaterial_Mate()
	{
		SetMaterial (BrakesMaterial.Mate);
		if (PlayerPrefs.HasKey ("BrakesColor"))
			SetColors (JsonUtility.FromJson<BrakesPaint> (PlayerPrefs.GetString ("BrakesColor")).SupportColor, JsonUtility.FromJson<BrakesPaint> (PlayerPrefs.GetString ("BrakesColor")).SupportLogoColor, -1);
	}
	public void SetMaterial_Chrome()
	{
		SetMaterial (BrakesMaterial.Chrome);
		if (PlayerPrefs.HasKey ("BrakesColor"))
			SetColors (JsonUtility.FromJson<BrakesPaint> (PlayerPrefs.GetString ("BrakesColor")).SupportColor, JsonUtility.FromJson<BrakesPaint> (PlayerPrefs.GetString ("BrakesColor")).SupportLogoColor, -1);
	}

	/// <summary>
	/// Goes through the SetMaterial_ variants, which re-apply saved colours. Example: 1 gives Mate;
	/// 5 or -1 gives Chrome.
	/// </summary>
	public void SetMaterial(int mat)
	{
		if (mat == 0) {
			SetMaterial_Glossy ();
		} else if (mat == 1) {
			SetMaterial_Mate ();
		} else {
			SetMaterial_Chrome ();
		}
	}

    public void SetMaterial(BrakesMaterial setMat)
    {
        // In label mode the material stays unchanged, so material choices only take effect while
        // supports are being painted.
        if (paintMode != 0)
            return;

        Material mat = null;

        if (setMat == BrakesMaterial.Glossy)
        {
            mat = Glossy;
            CurrentColor = 0;
        }
        else if (setMat == BrakesMaterial.Mate)
        {
            mat = Mate;
            CurrentColor = 1;
        }
        else
        {
            mat = Chrome;
            CurrentColor = 2;
        }
        // All four support renderers receive the same Material reference.
        fl_support.GetComponent<Renderer>().material = mat;
        fr_support.GetComponent<Renderer>().material = mat;
        bl_support.GetComponent<Renderer>().material = mat;
        br_support.GetComponent<Renderer>().material = mat;
    }
}
