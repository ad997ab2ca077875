// The host's code standing in for the engine's scene files: the car paint panel and the rim painter with its part buttons.
using System.Linq;
using uCPf;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class GameScenes
{
    /// <summary>The rim parts the rims are made of, one part button each.</summary>
    static readonly DiskPart.DiskPartEnum[] RimParts =
    {
        DiskPart.DiskPartEnum.Spoke_Face, DiskPart.DiskPartEnum.Lip, DiskPart.DiskPartEnum.Inside_Barrel, DiskPart.DiskPartEnum.Window,
        DiskPart.DiskPartEnum.Cap_Background, DiskPart.DiskPartEnum.Cap_Logo, DiskPart.DiskPartEnum.Big_Bolts,
    };

    /// <summary>
    /// Fills the car paint and rim paint panels that MainUi creates empty, and wires them to
    /// rc.carPainter and rc.painterController. It finds those panels by name under the canvas, so
    /// it must run after MainUi has built them.
    /// </summary>
    static partial void PaintJobUi(Transform canvas, RootContainer rc)
    {
        var cp = rc.carPainter;
        var paint = canvas.Find("CarPaintPanel");
        // Each click flips the panel's own active state, so one button both opens and closes it.
        Btn("CarPaintButton", canvas, "Paint", () => paint.gameObject.SetActive(!paint.gameObject.activeSelf));
        cp.t = Add<LangString>(Ui("ModeName", paint));
        var colors = Ui("ColorButtons", paint).transform;
        Btn("FirstColorButton", colors, "Colour", cp.FirstColorEnable);
        cp.textOne = Txt("TextOne", colors, "1").gameObject;
        cp.SecondColorBtn = Btn("SecondColorButton", colors, "2", cp.SecondColorEnable);
        // The first picker is kept twice on the car painter: the component in picker and its
        // GameObject in FirstColorPicker.
        cp.picker = Picker("FirstColorPicker", paint, cp.SetColor);
        cp.FirstColorPicker = cp.picker.gameObject;
        cp.SecondColorPicker = Hidden(Picker("SecondColorPicker", paint, cp.SetColor2).gameObject);
        Btn("ModeMinus", paint, "<", cp.SetModMinus);
        Btn("ModePlus", paint, ">", cp.SetModPlus);
        var textures = Ui("Textures", paint).transform;
        // The NoTexture button, flagged Empty, comes first, then one button per texture under
        // Resources/Textures, named after that texture; with no textures there, only this button
        // exists.
        Add<CarTexture>(Ui("NoTexture", textures, typeof(Button))).Empty = true;
        foreach (var tex in Resources.LoadAll<Texture2D>("Textures"))
            Add<CarTexture>(Ui(tex.name, textures, typeof(Button))).texture = tex;
        var glass = Ui("Glass", paint).transform;
        cp.BackgroundPainterImage = Add<Image>(Ui("GlassSample", glass));
        Picker("GlassColorPicker", glass, cp.SetColorGlass);
        rc.carContainer.EnableGlassTone = true;

        var dpc = rc.painterController;
        var sw = rc.diskPainterSwitcher;
        var disk = canvas.Find("DiskPaintPanel");
        dpc.Button = Btn("DiskPaintButton", canvas, "Paint rims", sw.Toggle).gameObject;
        dpc.resetBtn = Hidden(Ui("ResetLoader", disk, typeof(Image)));
        Btn("ResetButton", disk, "Reset", dpc.ResetPaint3);
        // Unlike the Toggle behind DiskPaintButton, this passes false to EnablePainter, so it can
        // only close.
        Btn("CloseButton", disk, "X", () => sw.EnablePainter(false));
        Picker("DiskColorPicker", disk, dpc.SetColor);
        // Each iteration captures its own mode, so the Matte button calls SetMode with
        // DiskPaintMode.Matte's integer value.
        foreach (var mode in new[] { DiskPaintMode.Glossy, DiskPaintMode.Matte, DiskPaintMode.Chrome })
            Btn(mode + "Button", disk, mode.ToString(), () => dpc.SetMode((int)mode));
        var container = canvas.Find("WheelPainterButtons").GetComponent<WheelPainterButtonsContainer>();
        dpc.DiskInstalled.AddListener(container.UpdateButtons);
        Sprite normal = Blank("PartNormal"), selected = Blank("PartSelected");
        var parts = Ui("Parts", disk).transform;
        foreach (var part in RimParts)
        {
            // The object keeps the enum name, and its label shows underscores as spaces, so
            // Spoke_Face reads Spoke Face; all seven buttons share the two sprites and start on
            // the normal one.
            var b = Add<WheelPainterButton>(Btn(part.ToString(), parts, part.ToString().Replace('_', ' ')).gameObject);
            b.MyPart = part;
            b.NormalImage = normal;
            b.SelectedImage = selected;
            b.GetComponent<Image>().sprite = normal;
            // The container's list gets the buttons in RimParts order, and its UpdateButtons runs
            // on each DiskInstalled event.
            container.Buttons.Add(b);
        }
        sw.activateObj = new[] { disk.gameObject };
        // Names missing from the canvas's direct children give null and are dropped.
        sw.disableObj = new[] { "CarsPanel", "DisksPanel", "TuningPanel", "BrakesPanel", "ModeSwitches", "CarPaintPanel", "CarPaintButton" }
            .Select(n => canvas.Find(n)?.gameObject).Where(g => g != null).ToArray();
    }

    /// <summary>
    /// Creates the picker on a new UI object and subscribes changed to its onValueChanged.
    /// </summary>
    static ColorPicker Picker(string name, Transform parent, UnityAction<Color> changed)
    {
        var p = Add<ColorPicker>(Ui(name, parent));
        p.onValueChanged.AddListener(changed);
        return p;
    }
}
