// The host's code standing in for the engine's scene files: the account panels, the garage with its slot prefabs, the dialog.
using Garage;
using UI.Account;
using UI.Dialog;
using UI.Garage;
using UI.Garage.CarContainerPanel;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    /// <summary>
    /// Builds the account side of scene 1. It creates the Purchaser, a request-args maker wired to
    /// parts already held by the RootContainer, the option panel holding the user panel, the garage
    /// and the dialog builder.
    /// </summary>
    static partial void AccountJobUi(Transform canvas, RootContainer rc)
    {
        Obj("Purchaser", null, typeof(Purchaser));
        var maker = Add<GarageApiRequestArgsMaker>(Obj("GarageApiRequestArgsMaker", null));
        maker.CarContainer = rc.carContainer;
        maker.InstalDisksScena2 = rc.instalDisks;
        maker.apiDisk = rc.DiskApi;
        maker.CarPainter = rc.carPainter;
        maker.DiskPainterController = rc.painterController;
        maker.LogicHandler = rc.logic;

        // The option panel starts at alpha 0, and its CanvasFader's Show and Hide, on the Account
        // and X buttons, open and close it.
        var options = Ui("OptionPanel", canvas, typeof(CanvasGroup), typeof(CanvasFader));
        options.GetComponent<CanvasGroup>().alpha = 0;
        var fader = options.GetComponent<CanvasFader>();
        var window = Add<Panel>(Ui("OptionWindow", options.transform));
        var user = UserUi(window.transform);
        var userPanel = user.GetComponent<Panel>();
        // The window has only one sub-panel, and the Account button also enables that panel in the
        // window.
        window.SubPanels = new[] { userPanel };
        Btn("CloseButton", options.transform, "X", fader.Hide);
        Btn("AccountButton", canvas, "Account", fader.Show).onClick.AddListener(() => window.EnablePanel(userPanel));
        // The garage receives the options fader, the window and the user panel, so it can reach
        // the account screens.
        GarageUi(canvas, fader, window, user);
        // The dialog builder lives under the canvas, and its window is a prefab built outside it.
        Add<DialogBuilder>(Ui("Dialogs", canvas)).DialogWindowPrefab = DialogPrefab();
    }

    /// <summary>
    /// Builds one object that is both a Panel and a UserPanel, with four sub-panels: register,
    /// auth, account and password recovery. Recovery has two steps of its own.
    /// </summary>
    static UserPanel UserUi(Transform parent)
    {
        var go = Ui("UserPanel", parent);
        var panel = Add<Panel>(go);
        // The outer panel starts enabled, while each sub-panel made by SubPanel starts hidden.
        panel.Enabled = true;
        var u = Add<UserPanel>(go);
        var t = go.transform;
        var r = u.RegisterPanel;
        r.Panel = SubPanel("RegisterPanel", t);
        r.TextEmail = Field("Email", r.Panel.transform);
        r.TextPassword = Field("Password", r.Panel.transform);
        r.ButtonRegister = Btn("RegisterButton", r.Panel.transform, "Register");
        r.ButtonToLogin = Btn("ToLoginButton", r.Panel.transform, "I have an account");
        var a = u.AuthPanel;
        a.Panel = SubPanel("AuthPanel", t);
        a.TextEmail = Field("Email", a.Panel.transform);
        a.TextPassword = Field("Password", a.Panel.transform);
        a.ButtonLogin = Btn("LoginButton", a.Panel.transform, "Log in");
        a.ButtonToRegister = Btn("ToRegisterButton", a.Panel.transform, "Register");
        a.ButtonRecoveryPassword = Btn("RecoveryButton", a.Panel.transform, "Forgot password?");
        a.ButtonNoAds = NoAds(a.Panel.transform);
        var p = u.AccountPanel;
        p.Panel = SubPanel("AccountPanel", t);
        p.Avatar = Add<Image>(Ui("Avatar", p.Panel.transform));
        p.Email = Txt("Email", p.Panel.transform, "");
        p.LogOut = Btn("LogOutButton", p.Panel.transform, "Log out");
        p.ButtonNoAds = NoAds(p.Panel.transform);

        // The recovery panel is a Panel and a RecoveryPasswordPanel on one object, and it is not
        // hidden here, unlike the panels made by SubPanel.
        var recGo = Ui("RecoveryPasswordPanel", t);
        u.RecoveryPasswordPanel = Add<Panel>(recGo);
        var rec = Add<RecoveryPasswordPanel>(recGo);
        // The recovery panel holds a reference back to its UserPanel.
        rec.UserPanel = u;
        rec.Step1.Panel = SubPanel("Step1", recGo.transform);
        rec.Step1.Email = Field("Email", rec.Step1.Panel.transform);
        rec.Step1.Ok = Btn("OkButton", rec.Step1.Panel.transform, "Send code");
        rec.Step1.ToLogin = Btn("ToLoginButton", rec.Step1.Panel.transform, "Back");
        rec.Step2.Panel = SubPanel("Step2", recGo.transform);
        rec.Step2.Code = Field("Code", rec.Step2.Panel.transform);
        rec.Step2.Ok = Btn("OkButton", rec.Step2.Panel.transform, "Send pin");
        rec.Step2.ToLogin = Btn("ToLoginButton", rec.Step2.Panel.transform, "Back");
        u.RecoveryPasswordPanel.SubPanels = new[] { rec.Step1.Panel, rec.Step2.Panel };
        // The order of this list is the order the user panel holds its sub-panels in.
        panel.SubPanels = new[] { r.Panel, a.Panel, p.Panel, u.RecoveryPasswordPanel };
        return u;
    }

    /// <summary>
    /// A hidden UI object that carries a Panel.
    /// </summary>
    static Panel SubPanel(string name, Transform parent) => Add<Panel>(Hidden(Ui(name, parent)));
    static Button NoAds(Transform parent)
    {
        var b = Btn("NoAdsButton", parent, "No ads");
        // The button's image field is pointed at its own Image component.
        b.image = b.GetComponent<Image>();
        return b;
    }

    static void GarageUi(Transform canvas, CanvasFader options, Panel window, UserPanel user)
    {
        // The garage starts at alpha 0, like the option panel.
        var go = Ui("Garage", canvas, typeof(CanvasGroup), typeof(CanvasFader));
        go.GetComponent<CanvasGroup>().alpha = 0;
        var t = go.transform;
        var g = Add<UI.Garage.Garage>(go);
        // Car slots sit in a horizontal row, and the buy slot is created first inside it.
        g.YouCarsContainer = (RectTransform)Ui("Cars", t, typeof(HorizontalLayoutGroup)).transform;
        g.BuyCarSlot = Add<BuyCarSlot>(Ui("BuyCarSlot", g.YouCarsContainer, typeof(Image), typeof(Button)));
        Txt("Text", g.BuyCarSlot.transform, "+");
        // Slot prefabs are created with no parent, outside the canvas, and turned into prefabs
        // before their children are filled in.
        g.CarSlotPrefab = SlotPrefab<CarSlot>("CarSlot");
        g.CarSlotPrefab.CarImage = Cachable(Ui("Image", g.CarSlotPrefab.transform)).MyImage;
        g.CarSlotPrefab.CarName = Txt("Name", g.CarSlotPrefab.transform, "");
        g.EmptySlotPrefab = SlotPrefab<EmptySlot>("EmptySlot");
        g.EmptySlotPrefab.Name = Txt("Name", g.EmptySlotPrefab.transform, "Empty slot");
        g.ParametersElementsGroup = Add<ParametersElementsGroup>(Ui("Parameters", t, typeof(HorizontalLayoutGroup)));
        g.ParametersElementsGroup.ParameterElementPanelPrefab = ParameterPrefab();
        // CarBuilder is looked up by name, so an object named "CarBuilder" must already exist when
        // this runs.
        g.CarBuilder = GameObject.Find("CarBuilder").GetComponent<CarBuilder>();
        // The load, replace and save buttons start hidden.
        g.LoadCarButton = Hidden(Btn("LoadButton", t, "Load"));
        g.ReplaceCarButton = Hidden(Btn("ReplaceButton", t, "Replace"));
        g.SaveCarButton = Hidden(Btn("SaveButton", t, "Save"));
        Btn("CloseButton", t, "X", g.Close);
        Btn("GarageButton", canvas, "Garage", g.Open);
        g.OptionPanel = options;
        g.OptionWindow = window;
        g.UserPanel = user;
    }

    /// <summary>
    /// A prefab root with an Image, a Button and the component T.
    /// </summary>
    static T SlotPrefab<T>(string name) where T : Component => Prefab(Add<T>(Ui(name, null, typeof(Image), typeof(Button))));

    static ParameterElement ParameterPrefab()
    {
        var t = Ui("Parameter", null).transform;
        var p = Add<ParameterElement>(t.gameObject);
        p.ParameterName = Add<LangString>(Ui("Title", t));
        p.Name = Txt("Name", t, "");
        p.Image = Cachable(Ui("Image", t)).MyImage;
        p.WtbButton = Btn("WhereToBuy", t, "Where to buy");
        return Prefab(p);
    }

    /// <summary>
    /// The dialog prefab carries a message text, a horizontal buttons row and a separate button
    /// prefab.
    /// </summary>
    static DialogWindow DialogPrefab()
    {
        var go = Ui("Dialog", null, typeof(CanvasGroup), typeof(CanvasFader));
        var d = Add<DialogWindow>(go);
        d.Message = Txt("Message", go.transform, "");
        d.ButtonsPanel = (RectTransform)Ui("Buttons", go.transform, typeof(HorizontalLayoutGroup)).transform;
        d.ButtonPrefab = Prefab(Btn("Button", null, ""));
        return Prefab(d);
    }
}
