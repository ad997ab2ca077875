using System.Collections.Generic;
using UnityEngine.iOS;
using UnityEngine;
using UnityEngine.Rendering;
/// <summary>
/// Adds a script to disk mesh children representing its parts and handles color and mode assignments.
/// </summary>
public class DiskPart : MonoBehaviour {
    /// <summary>
    /// GameObject.Name parsing...
    /// </summary>
    public enum DiskPartEnum {
        /// <summary>
        /// Order matters: DiskPainter casts 0..11 to these values, and GetPart takes the first name
        /// found in this order.
        /// </summary>
        Unknown,
        Brembo,
        Logo,
        Window,
        BaseMatte,
        BaseGloss,
        BaseMetallic,
        ExtraMatte,
        ExtraGloss,
        ExtraMetallic,
        ClippingExtraMatte,
        ClippingExtraGloss
    }

    public DiskPartEnum Part = DiskPartEnum.Unknown;
    /// <summary>
    /// Matches by substring of the upper-cased object name, in enum order; a value the name holds
    /// as part of "CLIPPING" + that value is passed over, so ClippingExtra parts reach their own.
    /// </summary>
    public DiskPartEnum GetPart() {
        Part = DiskPartEnum.Unknown;
        string goName = this.name.ToUpper().Trim();
        System.Array diskPartEnums = System.Enum.GetValues(typeof(DiskPartEnum));
        foreach(object partValue in diskPartEnums) {
            if(partValue.ToString() == DiskPartEnum.Unknown.ToString())
                continue;
            if(goName.Contains(partValue.ToString().ToUpper()) && !goName.Contains("CLIPPING" + partValue.ToString().ToUpper())) {
                Part = (DiskPartEnum)System.Enum.Parse(typeof(DiskPartEnum), partValue.ToString());
                break;
            }
        }
        return Part;
    }

    private bool init = false;

    public MeshRenderer Renderer;


    //Shader Related
    Shader ShaderMatte;
    Shader ShaderGloss;
    Shader ShaderMetallic;

    DiskPaintMode _myMode = DiskPaintMode.Unknown; /* Instance Variable */
    public DiskPaintMode PaintMode { /* pubic modifier, custom getter and setter then -- almost like properties in C# */
        get { /* Getter for PaintMode public variable */
            return this._myMode;
        }
        // Unknown keeps the current shader; the other modes swap the shader on this renderer's own
        // material instance.
        set { /* Setter for PaintMode public variable*/
            this._myMode = value;
            switch(this._myMode) { /* Assign Shader */
                case DiskPaintMode.Unknown:
                    break;
                case DiskPaintMode.Matte:
                    Renderer.material.shader = ShaderMatte;
                    
                    break;
                case DiskPaintMode.Gloss:
                    Renderer.material.shader = ShaderGloss;
                    break;
                case DiskPaintMode.Metallic:
                    Renderer.material.shader = ShaderMetallic;
                    break;
            }

        }
    }
    public class LocalPaintInfo { //not used.
        public DiskPaintMode mode = DiskPaintMode.Unknown;
        public Color paint = Color.clear;
    }

    /// <summary>
    /// Quick Hack: PartName (Extra, Base, Clipping) => PaintInfo
    /// </summary>
    public Dictionary<string, LocalPaintInfo> MyInfo = new Dictionary<string, LocalPaintInfo>(); 

    /// <summary>
    /// Called by painter instantly after Part assignment. Not being called automatically.
    /// </summary>
    public void Init() {
        if(init)
            return;

        ShaderMatte = Shader.Find("Mitarix/DiskPaint/Matte");
        ShaderGloss = Shader.Find("Mitarix/DiskPaint/Gloss");
        ShaderMetallic = Shader.Find("Mitarix/DiskPaint/Metallic");
        GetPart();
        MyInfo = new Dictionary<string, LocalPaintInfo>();
        init = true;
    }
    void Awake() {
        Renderer = this.GetComponent<MeshRenderer>(); //do it now
    }

    /// <summary>
    /// Base, Extra and ClippingExtra parts read their own shader colour property; other parts read
    /// the main material colour.
    /// </summary>
    public Color GetActualColor() {
        switch(Part) {
            case DiskPartEnum.BaseGloss:
                return this.Renderer.material.GetColor("_Color_Base");
            case DiskPartEnum.BaseMatte:
                return this.Renderer.material.GetColor("_Color_Base");
            case DiskPartEnum.BaseMetallic:
                return this.Renderer.material.GetColor("_Color_Base");
            case DiskPartEnum.ExtraGloss:
                return this.Renderer.material.GetColor("_Color_Extra");
            case DiskPartEnum.ExtraMatte:
                return this.Renderer.material.GetColor("_Color_Extra");
            case DiskPartEnum.ExtraMetallic:
                return this.Renderer.material.GetColor("_Color_Extra");
            case DiskPartEnum.ClippingExtraMatte:
                return this.Renderer.material.GetColor("_Color_ClippingExtra");
            case DiskPartEnum.ClippingExtraGloss:
                return this.Renderer.material.GetColor("_Color_ClippingExtra");
            default:
                return Renderer.material.color;
        }
    }
    /// <summary>
    /// Lookup table for paint mode -> paint color.
    /// </summary>
    static Dictionary<int, string> LookupTable = new Dictionary<int, string> {
        { 3,  "_Color_Base" },
        { 6,  "_Color_Extra" },
        { 9,  "_Color_CE" }
    };
    /// <summary>
    /// Lookup table for paint part -> material tag.
    /// </summary>
    private string GetPaintKey() {
        // Since _checkpart always returns Matte, the key is the mode value plus the Matte value.
        int key = (int)this.PaintMode + (int)this._checkpart();
        string paintKey = "";
        LookupTable.TryGetValue(key, out paintKey);
        return paintKey;
    }

    /// <summary>
    /// CheckPart is supposed to return the left side of the LookupTable variable, but just return Matte.
    /// </summary>
    /// <returns></returns>
    private DiskPaintMode _checkpart() {
        return DiskPaintMode.Matte;
    }
    /// <summary>
    /// Called by painter to setup mode for painting capabilities. This disables ie extra, and clipping to paint only the base with selected mode
    /// </summary>
    /// <param name="new_mode">New mode.</param>
    public void SetMode(DiskPaintMode new_mode) {
        PaintMode = new_mode; //set to new mode
    }
    /// <summary>
    /// Sets the color to part based on part name and applys mode (overrides selected mode as well)
    /// </summary>
    /// <param name="c">C.</param>
    public void SetColor(Color c) {
        switch(Part) {
            case DiskPartEnum.BaseGloss:
                PaintMode = DiskPaintMode.Gloss;
                this.Renderer.material.SetColor("_Color_Base", c);
                break;
            case DiskPartEnum.BaseMatte:
                PaintMode = DiskPaintMode.Matte;
                this.Renderer.material.SetColor("_Color_Base", c);
                break;
            case DiskPartEnum.BaseMetallic:
                PaintMode = DiskPaintMode.Metallic;
                this.Renderer.material.SetColor("_Color_Base", c);
                break;
            case DiskPartEnum.ExtraGloss:
                PaintMode = DiskPaintMode.Gloss;
                this.Renderer.material.SetColor("_Color_Extra", c);
                break;
            case DiskPartEnum.ExtraMatte:
                PaintMode = DiskPaintMode.Matte;
                this.Renderer.material.SetColor("_Color_Extra", c);
                break;
            case DiskPartEnum.ExtraMetallic:
                PaintMode = DiskPaintMode.Metallic;
                this.Renderer.material.SetColor("_Color_Extra", c);
                break;
            case DiskPartEnum.ClippingExtraMatte:
                PaintMode = DiskPaintMode.Matte;
                this.Renderer.material.SetColor("_Color_ClippingExtra", c);
                break;
            case DiskPartEnum.ClippingExtraGloss:
                PaintMode = DiskPaintMode.Gloss;
                this.Renderer.material.SetColor("_Color_ClippingExtra", c);
                break;
            default:
                Renderer.material.color = c;
                break;
        }
    }

}
