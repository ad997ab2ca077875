// The host's code standing in for the engine's scene files: the rims job's parts of scene 1 (the wheels, diameter filter, size scroll,
// diameter buttons on the rim cards, the current rim's card, the rims tab).
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    static partial void RimsJobUi(Transform canvas, RootContainer rc)
    {
        var api = rc.DiskApi;
        var panel = api.transform;

        // The four wheels that carry the rims and tyres; instalDisksScena2 moves them onto the car's brakes (tags FL..BR).
        // The right ones are turned round, so "left" pushes each wheel out and they roll one way.
        foreach (var w in System.Enum.GetNames(typeof(WheelHelper.CarWheels)))
            Obj(w, rc.instalDisks.transform).transform.localEulerAngles = new Vector3(0, w[1] == 'R' ? 180 : 0, 0);

        // The diameter filter stepper: "∞" (15, no filter) up to 24.
        var filter = Ui("DiameterFilter", panel).transform;
        var prev = Btn("PrevButton", filter, "");
        var current = Txt("Current", filter, "");
        var next = Btn("NextButton", filter, "");
        foreach (var (b, dir) in new[] { (next, scaleDiskButtonAll.Direction.Up), (prev, scaleDiskButtonAll.Direction.Down) })
        {
            var s = Add<scaleDiskButtonAll>(b.gameObject);
            s.diskApi = api; s.buttonNext = next; s.buttonPrev = prev; s.currentScaleText = current; s.direction = dir;
            b.onClick.AddListener(s.ChangeRadius);
        }

        // The size scroll: buttons 357 apart upwards, "∞" then 16..24; the one settled on the centre mark filters the brands.
        var scroll = rc.SizeScroll = Add<ScrollRectSnapVertical>(Ui("SizeScroll", panel, typeof(ScrollRect)));
        scroll.center = (RectTransform)Ui("Center", scroll.transform).transform;
        scroll.panel = (RectTransform)Ui("Content", scroll.transform).transform;
        scroll.GetComponent<ScrollRect>().content = scroll.panel;
        scroll.bttn = new Button[10];
        for (var i = 0; i < 10; i++)
        {
            var b = scroll.bttn[i] = Btn("Size" + (i == 0 ? "∞" : (15 + i).ToString()), scroll.panel, i == 0 ? "∞" : (15 + i).ToString());
            ((RectTransform)b.transform).anchoredPosition = new Vector2(0, 357 * i);
            var sb = Add<ScrollButton>(b.gameObject);
            sb.ButtonN = i + 1;
            b.onClick.AddListener(sb.SetPosition);
        }

        // The rim card of the chosen rim: its prev/next buttons step the diameter.
        DiameterButtons(api.diskConfig, false);

        // The installed rim's card, made while its holder is open.
        var settings = canvas.Find("Settings");
        var holder = Hidden(Ui("CurrentDisk", settings));
        var card = DiskConfigPrefab();
        Add<AddDiskConfig>(card.gameObject).test = card.Image.gameObject;
        DiameterButtons(card, true);
        Add<ActivateNewDiskConfig>(holder).DiskConfigPanel = card.gameObject;
        Btn("CurrentDiskButton", settings, "My rims", () => holder.SetActive(!holder.activeSelf));
        Btn("StopButton", settings, "Stop", rc.instalDisks.stopRot);
        Btn("ResetPosadkaButton", settings, "Reset", rc.carContainer.ResetPosadka);

        // The rims tab: pressed again while open, it goes back to the rim makers.
        var tab = Btn("DisksTab", canvas, "Rims");
        api.stButton = Add<StatedButton>(tab.gameObject);
        api.stButton.StateByDefault = DefaultState.On;
        api.stButtonEvent.AddListener(() => api.ReturnToDiskBrands(0));
        tab.onClick.AddListener(api.BackToTheRoots);
    }

    static void DiameterButtons(DiskConfigPanel card, bool newPanel)
    {
        var size = Txt("Size", card.transform, "");
        foreach (var (go, dir) in new[] { (card.NextButton, scaleDiskButton.Direction.Up), (card.PrevButton, scaleDiskButton.Direction.Down) })
        {
            var s = Add<scaleDiskButton>(go);
            s.buttonNext = card.NextButton.GetComponent<Button>(); s.buttonPrev = card.PrevButton.GetComponent<Button>();
            s.currentScaleText = size; s.NewPanel = newPanel; s.direction = dir;
        }
    }
}
