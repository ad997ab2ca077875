// The host's code standing in for the engine's scene files: the brakes job (the current brakes card, the brakes painter with its colour picker, the switcher and the close-up).
using uCPf;
using UnityEngine;

public static partial class GameScenes
{
    static partial void BrakesJobUi(Transform canvas, RootContainer rc)
    {
        // The current brakes card (OEM or saved) is a panel of its own; the two panels' "<" buttons switch between them.
        var p = rc.BrakesPanel;
        var cp = Hidden(Ui("BrakesConfigPanel", canvas));
        var t = cp.transform;
        var c = Add<BrakesPanelConfig>(cp);
        c.BrandsFrame = (RectTransform)Hidden(Ui("BrandsFrame", t)).transform;
        c.BrakesFrame = (RectTransform)Ui("BrakesFrame", t).transform;
        c.BackButtonToConfig = Btn("BackButtonToConfig", t, "<", () => { cp.SetActive(false); p.gameObject.SetActive(true); });
        c.BackButtonToBrands = Hidden(Btn("BackButtonToBrands", t, "<"));
        c.BrandLogo = Hidden(Ui("BrandLogo", t));
        c.BrakesLogo = Ui("BrakesLogo", t, typeof(UnityEngine.UI.Image));
        c.buttonBrakesConfig = p.buttonBrakesConfig;
        p.BackButtonToConfig.onClick.AddListener(() => { p.gameObject.SetActive(false); cp.SetActive(true); });

        var panel = Hidden(Ui("BrakesPaintPanel", canvas)).transform;
        var bp = rc.BrakesPainter = rc.instalDisks.brakesPainter = Add<BrakesPainter>(panel.gameObject);
        bp.buttonSupport = Btn("SupportButton", panel, "Support").gameObject;
        bp.buttonLogo = Btn("LogoButton", panel, "Logo").gameObject;
        var picker = Add<ColorPicker>(Ui("ColorPicker", panel));
        picker.onValueChanged.AddListener(_ => bp.UpdateColor());
        bp.ColorPicker = picker.gameObject;
        bp.Mate = Mat("Mate", Color.white);
        bp.Chrome = Mat("Chrome", Color.white);
        Btn("GlossyButton", panel, "Glossy", bp.SetMaterial_Glossy);
        Btn("MateButton", panel, "Mate", bp.SetMaterial_Mate);
        Btn("ChromeButton", panel, "Chrome", bp.SetMaterial_Chrome);
        bp.sliderFront = Sld("SliderFront", panel, 0, 360);
        bp.sliderBack = Sld("SliderBack", panel, 0, 360);
        bp.sliderFront.onValueChanged.AddListener(_ => bp.UpdateSupportRotation());
        bp.sliderBack.onValueChanged.AddListener(_ => bp.UpdateSupportRotation());
        bp.DiskReflection = Add<ReflectionProbe>(Obj("DiskReflection", null));
        var sw = rc.BrakesPainterSwitcher;
        Btn("CloseButton", panel, "Done", () => sw.EnablePainter(false));

        // The painter shows the caliper close-up: the nearest wheel turns see-through while it is open.
        sw.disableObj = new[] { p.gameObject, cp };
        sw.activateObj = new[] { panel.gameObject };
        var rot = Object.FindObjectOfType<Rotation>();
        rot.TransparentDiskMaterial = Mat("TransparentDisk", Color.white);
        sw.Enabled.AddListener(() => rot.SetDiskObserveBrakes(true));
        sw.Disabled.AddListener(() => rot.SetDiskObserveBrakes(false));
        rc.instalDisks.EnableNewBrakes = true;
    }
}
