// The host's code standing in for the engine's scene files: the interior view (InteriorMenu's panel, InteriorRoot and its camera, the button prefabs).
using System.Collections.Generic;
using Pelvavik.TouchInput;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    static partial void InteriorJobUi(Transform canvas, RootContainer rc)
    {
        Obj("TouchInput", null, typeof(TouchInput));
        var root = Add<InteriorRoot>(Hidden(Obj("InteriorRoot", null)));
        var cam = Hidden(Obj("InteriorCamera", root.transform, typeof(Camera)));
        root.myCamera = Add<InteriorCamera>(cam);
        root.myCamera.cam = cam.GetComponent<Camera>();

        // The car view and the interior menu take turns; the interior button opens the menu, Exit goes back.
        var menu = rc.interiorMenu;
        var views = Add<Panel>(Ui("Views", canvas));
        views.EnableOnStart = Add<Panel>(Ui("CarView", views.transform));
        views.SubPanels = new[] { views.EnableOnStart, menu };
        views.BackButton = Btn("ExitButton", menu.transform, "Exit", views.Back).gameObject;
        menu.InteriorButton.GetComponent<Button>().onClick.AddListener(() => views.EnablePanel(menu));
        menu.OnActivated.AddListener(() => { rc.carContainer.EnableCar(false); root.gameObject.SetActive(true); });
        menu.OnDeactivated.AddListener(() => { rc.carContainer.EnableCar(true); root.gameObject.SetActive(false); });
        var custom = Add<Toggle>(Ui("CustomToggle", menu.transform));
        custom.isOn = true;
        custom.onValueChanged.AddListener(menu.EnableCustom);
        Hidden(menu.gameObject);

        var go = Hidden(Ui("InteriorPanel", menu.transform, typeof(CanvasGroup)));
        Add<CanvasFader>(go).ShowOnStart = true;
        var p = rc.interiorPanel = Add<InteriorPanel>(go);
        p.TextureName = Add<LangString>(Ui("TextureName", go.transform));
        p.TexturesRoot = (RectTransform)Ui("Textures", go.transform).transform;
        p.ColorsRoot = (RectTransform)Ui("Colors", go.transform).transform;
        p.backButton = Hidden(Btn("BackButton", go.transform, "<", p.SelectBack).gameObject);
        p.TextureButtonPrefab = StatedPrefab<InteriorTextureBtn>("TextureButton");
        p.ColorButtonPrefab = StatedPrefab<InteriorColorBtn>("ColorButton");
        p.markMaterial = Mat("Mark", Color.white);
        p.interiorRoot = root;
    }

    /// <summary>A texture or colour button: a Button and an Image whose sprite shows the icon (selected or not).</summary>
    static T StatedPrefab<T>(string name) where T : StatedButton
    {
        var go = Ui(name, null, typeof(Image), typeof(Button));
        var b = Add<T>(go);
        b.Items = new List<StatedButtonItem> { new StatedButtonItem { ChangeImage = go.GetComponent<Image>() } };
        return Prefab(b);
    }
}
