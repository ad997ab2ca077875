/*
 * Paints the current car and remembers the paint choice. SetMode picks the material for a
 * PaintMode, and SetMaterial puts it on every CPaint part of RootContainer.RC.carContainer's car,
 * then reapplies the saved texture. SetColor and SetColor2 write colours into that material and
 * into DefaultMaterial. A change sets dirty, and the next Update saves colour and mode to
 * PlayerPrefs and syncs the picker; Start restores them. SetModPlus and SetModMinus step modeIndex
 * through 0 to 6, and NameMod updates the label.
 */
using Assets.Scripts.Pelvavik.Car;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using uCPf;

public class CarPainter : MonoBehaviour {
    public Material MetalMaterial;
    public Material GlossMaterial;
    public Material MatteMaterial;
    public Material ChromeMaterial;
    public Material ChameleonMaterial;
    public Material ChromeMatteMaterial;
    public Material CarbonMaterial;
    public Material DefaultMaterial;
    public Texture savedTexture;
    public Image BackgroundPainterImage;
    public ColorPicker picker;
    int modeIndex; 
    public LangString t;
    public Material currentMaterial;
    public Color lastColor = Color.black;
    public PaintMode currentPaintMode = PaintMode.None;
    bool dirty;

    public GameObject FirstColorPicker;
    public GameObject SecondColorPicker;
    public Button SecondColorBtn;
    public GameObject textOne;

    /// <summary>
    /// Toggles the first picker and always hides the second, so after either toggle method at most
    /// one picker is shown.
    /// </summary>
    public void FirstColorEnable ()
    {
        if(FirstColorPicker.activeSelf) {
            FirstColorPicker.SetActive (false);
        }else{
            FirstColorPicker.SetActive (true);
        }

        SecondColorPicker.SetActive (false);

    }

    public void SecondColorEnable ()
    {

        if(SecondColorPicker.activeSelf) {
            SecondColorPicker.SetActive (false);
        }else{
            SecondColorPicker.SetActive (true);
        }

        FirstColorPicker.SetActive (false);

    }

    /// <summary>
    /// SetColor writes every name here except _Color_2, and SetColor2 writes only _Color_2.
    /// </summary>
    string[] MaterialColorProps = new string[] { "_Color", "_DiffuseColor", "_MainColor", "_BaseColor", "_BaseColorInside", "_BaseColorOutside", "_Color_2" };
    string[] MaterialTextureProps = new string[] { "_MainTex", "_DiffuseMap", "_Vinil" };

    public void SetColorGlass(Color c)
    {
        if (BackgroundPainterImage != null)
        {
            // The glass colour goes to the CarContainer on this same object. While EnableGlassTone
            // is on, CarContainer.Update keeps this RGB but overrides alpha from its slider.
            GetComponent<CarContainer>().matToneGlass.color = c;
            BackgroundPainterImage.color = c;
        }
    }

    public void SetColor(Color c) {
        // dirty is true only when the colour really changed, so repeated calls with the same
        // colour do not trigger a save.
        dirty = (lastColor != c);
        lastColor = c; 

        foreach (string property in MaterialColorProps) {
            if (property != "_Color_2") {
                currentMaterial.SetColor (property, c);
                if(DefaultMaterial != null) {
                    DefaultMaterial.SetColor (property, c);
                }
            }
        }
    }

    public void SetColor2 (Color c) {
        foreach (string property in MaterialColorProps) {
            if (property == "_Color_2") {
                currentMaterial.SetColor (property, c);
                if(DefaultMaterial != null) {
                    DefaultMaterial.SetColor (property, c);
                }
            }
        }
    }

    public void SetTexture(Texture tex)
    {
        if (currentMaterial == null)
            return;

        // Only the texture slots the material declares are set, so one texture can serve materials
        // that name their main map differently.
        foreach (string property in MaterialTextureProps)
        {
            if (currentMaterial.HasProperty(property))
            {
                currentMaterial.SetTexture(property , tex);
            }
        }

        // The texture is remembered even when no slot matched, and SetMaterial reapplies it after
        // every material switch.
        savedTexture = tex;
    }

    void SetMaterial(Material material)
    {
        try
        {
            CarContainer container = RootContainer.RC.carContainer;

            // ModLists has no CPaint key on a car without paintable parts. The lookup then throws,
            // and the catch below logs it, leaving currentMaterial as it was.
            List<CarModification> mods = container.currentCar.ModLists[CarObject.ModType.CPaint];

            foreach (CarModification mod in mods)
            {

                if (mod == null || mod.Renderer == null)
                    continue;

                // sharedMaterial puts the same material object on every CPaint renderer, so later
                // colour and texture changes to currentMaterial reach all of them.
                mod.Renderer.sharedMaterial = material;

                GameObject anchor = container.Car_ref;

                // Matte paint takes reflections anchored at Wall_fer and every other mode at
                // Car_ref; SetMode sets currentPaintMode before this runs.
                if (currentPaintMode == PaintMode.Matte)
                {
                    anchor = container.Wall_fer;
                }

                mod.Renderer.probeAnchor = anchor.transform;

            }

            currentMaterial = material;
            SetTexture(savedTexture);

        }
        catch(Exception e)
        {
            Debug.LogFormat("Unable to set material {0}",e);

        }
        
    }
     
    public void SetMode(int mode)
    {
        // Any int is cast to PaintMode; a value outside the named cases falls to the Matte
        // default.
        SetMode((PaintMode)mode);
    }

    public void SetMode(PaintMode mode)
    {
        currentPaintMode = mode;

        switch(mode)
        {
            case PaintMode.Chrome:
                SetMaterial(ChromeMaterial);
                break;
            case PaintMode.Glossy:
                SetMaterial(GlossMaterial);
                break;
            case PaintMode.Metal:
                SetMaterial(MetalMaterial);
                break;
            case PaintMode.ChromeMatte:
                SetMaterial(ChromeMatteMaterial);
                break;
            case PaintMode.Chameleon:
                SetMaterial(ChameleonMaterial);
                break;
            case PaintMode.Carbon:
                SetMaterial(CarbonMaterial);
                break;
            case PaintMode.Matte:
                SetMaterial(MatteMaterial);
                break;
            default:
                SetMaterial(MatteMaterial);
                break;
        }

        SetColor(lastColor);
        dirty = true;
    }

    public void ForceUpdate()
    {
        // Reruns the current mode so that a newly installed car's CPaint parts get the material,
        // colour and texture.
        SetMode(currentPaintMode);
    }

    void Start()
    {
        textOne.SetActive (false); 

        if (PlayerPrefs.HasKey("saveColorRGBA"))
        {
            SetColor(Util.ColorFromInt(PlayerPrefs.GetInt("saveColorRGBA")));
        }
        else
        {
            SetColor(new Color(0.7f, .7f, .7f, 1f));
        }

        if (PlayerPrefs.HasKey("saveColorMode"))
        {
            SetMode((PaintMode)PlayerPrefs.GetInt("saveColorMode"));
        }
        else
        {
            SetMode(PaintMode.Matte);
        }

        modeIndex = (int)currentPaintMode;
		NameMod ();
    }

    /// <summary>
    /// The colour is stored packed as one int. Only the first colour is saved.
    /// </summary>
    void Save()
    {
        PlayerPrefs.SetInt("saveColorRGBA", Util.ColorToInt(lastColor));
        PlayerPrefs.SetInt("saveColorMode", (int)currentPaintMode);
        
    }

    void Update()
    {

        if (dirty)
        {
            
            Save();

            if (picker != null)
            {
                picker.color = lastColor;
            }

            dirty = false;
        }
    }

	public void SetModPlus() {
		
		modeIndex++;

		// Wraps forward, so from 6 the next step is 0; SetModMinus wraps back from 0 to 6. The
		// same index is cast to PaintMode in SetMode and picks the label in NameMod.
		if(modeIndex >= 7) {
			modeIndex = 0;
		}

        SetMode(modeIndex);

		NameMod ();

	}

	public void SetModMinus() {
		
		modeIndex--;

		if(modeIndex <= -1) {
			modeIndex = 6;
		}

        SetMode(modeIndex);

        NameMod ();

	}

	void NameMod () {

        // The second-colour button and textOne are hidden first and shown again only for index 3.
        SecondColorBtn.gameObject.SetActive(false);        
	    textOne.SetActive (false);

        if (modeIndex == 0) {		
			t.SetText("#_Glosy");
		}

		if (modeIndex == 1) {		
			t.SetText("#_Matte");
		}

		if (modeIndex == 2) {		
			t.SetText("#_metallic");

        }

	    if (modeIndex == 3)
	    {
            t.SetText("#_Chameleon");

            SecondColorBtn.gameObject.SetActive(true);
            // Turning the parent off and then on again within one call reruns its enable handlers.
            SecondColorBtn.gameObject.transform.parent.gameObject.SetActive(false);
            SecondColorBtn.gameObject.transform.parent.gameObject.SetActive(true);

            textOne.SetActive (true);
        } 

        if (modeIndex == 4) {       
			t.SetText("#_Crome");
		}

		if (modeIndex == 5) {
			t.SetText("#_CromeMatte");
		}

		if (modeIndex == 6) {
			t.SetText("#_Carbon");
		}
	}

}
