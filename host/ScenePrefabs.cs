// The host's code standing in for the engine's scene files: the prefabs that scene 1's panels Instantiate.
using Assets.Scripts.Pelvavik.UI.Buttons.Cars;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
    /// <summary>The download spinner: a Text that shows the percentage.</summary>
    static GameObject LoaderPrefab()
    {
        var go = Ui("Loader", null, typeof(Text));
        go.GetComponent<Text>().text = "0%";
        return Prefab(go);
    }

    /// <summary>A catalogue button: its own Image (the picture), a Button, and child 0 a Text label.</summary>
    static T MenuPrefab<T>(string name) where T : MenuButton
    {
        var go = Ui(name, null, typeof(Image), typeof(Button));
        var label = Txt("Text", go.transform, "");
        var b = Add<T>(go);
        b.MyRect = (RectTransform)go.transform;
        b.MyButton = go.GetComponent<Button>();
        b.MyImage = go.GetComponent<Image>();
        typeof(T).GetField("MyText")?.SetValue(b, label);
        return Prefab(b);
    }

    /// <summary>A model class button: no Image of its own (the code adds one), child 0 the picture, child 1 the label.</summary>
    static ClassButton ClassPrefab()
    {
        var go = Ui("ClassButton", null, typeof(Button));
        var image = Add<Image>(Ui("Image", go.transform));
        var b = Add<ClassButton>(go);
        b.MyText = Txt("Text", go.transform, "");
        b.MyRect = (RectTransform)go.transform;
        b.MyButton = go.GetComponent<Button>();
        b.MyImage = image;
        return Prefab(b);
    }

    static DiskConfigPanel DiskConfigPrefab()
    {
        var go = Ui("DiskConfig", null, typeof(Image));
        var t = go.transform;
        var p = Add<DiskConfigPanel>(go);
        p.Image = Cachable(Ui("Image", t));
        p.TitleText = Txt("Title", t, "");
        p.BodyText = Txt("Body", t, "");
        p.PrevButton = Btn("PrevButton", t, "<").gameObject;
        p.NextButton = Btn("NextButton", t, ">").gameObject;
        p.WhereToBuy = Btn("WhereToBuy", t, "Where to buy");
        p.OpenPainter = Btn("OpenPainter", t, "Paint");
        return Prefab(p);
    }

    static TuningConfigPanel TuningConfigPrefab()
    {
        var go = Ui("TuningConfig", null, typeof(Image));
        var t = go.transform;
        var p = Add<TuningConfigPanel>(go);
        p.MyRect = (RectTransform)t;
        p.Image = Cachable(Ui("Image", t));
        Txt("NameText", t, "");
        p.WhereToBuyButton = Btn("WhereToBuy", t, "Where to buy");
        return Prefab(p);
    }

    /// <summary>A brake brand or brake card: Button and picture on the root, child 0 the title for cards.</summary>
    static GameObject BrakesButtonPrefab(string name, bool titled)
    {
        var go = Ui(name, null, typeof(Button));
        Cachable(go);
        if (titled) Txt("Text", go.transform, "");
        return Prefab(go);
    }

    /// <summary>The chosen brake's card: child 0 the picture, child 1 the title, and ButtonBuy / ButtonPaint.</summary>
    static GameObject BrakesConfigPrefab()
    {
        var go = Ui("BrakesConfig", null);
        var t = go.transform;
        Add<ImageCachable>(go).MyImage = Add<Image>(Ui("Image", t));
        Txt("Title", t, "");
        Btn("ButtonBuy", t, "Buy");
        Btn("ButtonPaint", t, "Paint");
        return Prefab(go);
    }
}
