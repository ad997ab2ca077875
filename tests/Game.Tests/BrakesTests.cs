using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BrakesTests : GameTest
    {
        public BrakesTests(ServerFixture f) : base(f) { }

        const string Panel = "Canvas/BrakesPanel/", Card = "BrakesFrame/BrakesConfig(Clone)/", Painter = "Canvas/BrakesPaintPanel/";
        static readonly string[] Mounts = { "FL", "FR", "BL", "BR" };

        void MainScene()
        {
            Until(() => SceneManager.GetActiveScene().name == "diskKonfig", "main scene");
            // Two children in the makers frame mean both brake makers are listed.
            Until(() => Find("CarRoot/CarContainer/25671(Clone)") != null && Find(Panel + "BrandsFrame")?.transform.childCount == 2, "car and brake makers");
        }

        /// <summary>The caliper group on each wheel mount, when one is installed and shown.</summary>
        static bool Installed() => Mounts.All(m => GameObject.FindWithTag(m)?.transform.Cast<Transform>()
            .Any(t => t.gameObject.activeSelf && t.name == (m[0] == 'F' ? "group_fl(Clone)" : "group_bl(Clone)")) == true);

        /// <summary>What the shown parts with this tag on the four mounts have, e.g. their colours as RRGGBB.</summary>
        static string[] Parts(string tag, Func<Material, string> what) => Mounts.Select(m => what(GameObject.FindWithTag(m)
            .GetComponentsInChildren<Renderer>().Single(r => r.gameObject.tag == tag).sharedMaterial)).Distinct().ToArray();
        /// <summary>
        /// Parts drops duplicates, so a one-element array means all four mounts agree.
        /// </summary>
        static string[] Colors(string tag) => Parts(tag, m => ColorUtility.ToHtmlStringRGB(m.color));

        /// <summary>
        /// Only shown cards count; their first Text, hidden or not, is joined with commas, e.g.
        /// "SB-6 Sport,SB-4 Street".
        /// </summary>
        static string Titles(string frame) => string.Join(",", Find(frame).transform.Cast<Transform>()
            .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponentsInChildren<UnityEngine.UI.Text>(true).First().text));

        [Fact]
        public void MakerCaliperInstallWhereToBuyPaintWithTheCloseUpAndRestart()
        {
            MainScene();
            Run("click " + Panel + "BrandsFrame/BrakesBrandButton(Clone)");
            Until(() => Titles(Panel + "BrakesFrame") == "SB-6 Sport,SB-4 Street", "Stahlberg calipers");
            // "[1]" picks the second maker button.
            Run("click " + Panel + "BackButtonToBrands", "click " + Panel + "BrandsFrame/BrakesBrandButton(Clone)[1]");
            Until(() => Titles(Panel + "BrakesFrame") == "Corsa Race 8", "only Corsa calipers");
            Run("click " + Panel + "BrakesFrame/BrakesButton(Clone)");
            Until(Installed, "calipers on four wheels");
            Assert.Equal(new[] { "1A33CC" }, Colors("support_paint"));
            // Paint is shown only once the caliper's download has ended.
            Until(() => Find(Panel + Card + "ButtonPaint").activeSelf, "Paint after the download");
            Assert.Equal("Corsa Race 8", Find(Panel + Card + "Title").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Contains("[native] openMap(1, \"420\")", Printed("click " + Panel + Card + "ButtonBuy"));

            Run("click " + Panel + Card + "ButtonPaint", "frames 50");
            Assert.False(Find("Canvas/BrakesPanel").activeSelf);
            var wheel = Camera.main.transform.parent.GetComponent<Rotation>().nearestWheel;
            // While painting, the nearest wheel's renderers all use the see-through disk material.
            Assert.All(wheel.GetComponentsInChildren<Renderer>(), r => Assert.StartsWith("TransparentDisk", r.sharedMaterial.name));
            // Mate and green go to the caliper; Logo, then Chrome and blue go to the label, and
            // the caliper stays matte.
            Run("click " + Painter + "MateButton", "color " + Painter + "ColorPicker 00FF00", "click " + Painter + "LogoButton", "click " + Painter + "ChromeButton", "color " + Painter + "ColorPicker 0000FF");
            Assert.Equal(new[] { "Mate (Instance)" }, Parts("support_paint", m => m.name));
            Assert.Equal(new[] { "00FF00" }, Colors("support_paint"));
            Assert.Equal(new[] { "0000FF" }, Colors("support_label_paint"));
            Run("click " + Painter + "CloseButton", "frames 30");
            Assert.True(Find("Canvas/BrakesPanel").activeSelf);
            Assert.DoesNotContain(wheel.GetComponentsInChildren<Renderer>(), r => r.sharedMaterial.name.StartsWith("TransparentDisk"));

            // The caliper and its finish must come back from what was saved.
            Run("restart");
            MainScene();
            Until(() => Installed() && Parts("support_paint", m => m.name).SequenceEqual(new[] { "Mate (Instance)" }), "calipers and finish back after the restart");
            Assert.Equal(new[] { "00FF00" }, Colors("support_paint"));
            Assert.Equal(new[] { "0000FF" }, Colors("support_label_paint"));
            Run("click " + Panel + "BackButtonToConfig");
            Assert.Equal("Corsa Race 8", Titles("Canvas/BrakesConfigPanel/BrakesFrame"));
            Assert.Contains("openMap(1, \"420\")", Printed("click Canvas/BrakesConfigPanel/" + Card + "ButtonBuy"));

            // A new car drops the saved caliper and its paint; a finish picked from the card still shown applies without them.
            Run("click \"Canvas/CarsPanel/BrandsFrame/IndexOfButton - 1\"", "wait \"Canvas/CarsPanel/ModelsFrame/IndexOfButton - 0|0[1]\" 3000",
                "click \"Canvas/CarsPanel/ModelsFrame/IndexOfButton - 0|0[1]\"", "click Canvas/CarsMessageBox/Panel/ButtonYes");
            // Choosing a new car deletes the saved brake colour.
            Assert.False(PlayerPrefs.HasKey("BrakesColor"));
            Run("click Canvas/BrakesConfigPanel/" + Card + "ButtonPaint", "click " + Painter + "MateButton");
            Assert.DoesNotContain("!", Output.ToString());
        }

        [Fact]
        public void NativeAppAsksForBrakesByIdWhileLoadingAndInTheMainScene()
        {
            Run("send ClientMediator LoadBrakes 4102");
            // Asked for before the main scene, the id is only stored, and it is removed once the
            // caliper is installed.
            Assert.Equal("4102", PlayerPrefs.GetString("NeedToLoadBrakesId"));
            MainScene();
            Until(Installed, "stored caliper installed in the main scene");
            Assert.Equal(new[] { "E6CC1A" }, Colors("support_paint"));
            Assert.False(PlayerPrefs.HasKey("NeedToLoadBrakesId"));

            Run("send ClientMediator LoadBrakes 4201");
            Until(() => Colors("support_paint").SequenceEqual(new[] { "1A33CC" }), "caliper 4201 replaces 4102");
            Run("frames 5"); // the download's end saves its brakes again, after the earlier downloads' ends
            Assert.Equal(4201, JsonUtility.FromJson<Garage.GarageApiAnswers.TuningBrakes>(PlayerPrefs.GetString("Brakes")).id);
            Assert.Equal(4201, Brakes.GetBrakes().id);
            // An unknown id leaves the caliper on the car and the saved brakes as they were.
            Run("send ClientMediator LoadBrakes 999", "frames 60");
            Assert.Equal(new[] { "1A33CC" }, Colors("support_paint"));
            Assert.Equal(4201, JsonUtility.FromJson<Garage.GarageApiAnswers.TuningBrakes>(PlayerPrefs.GetString("Brakes")).id);
            Assert.Empty(BundleDownloader.Single.Objects); // each download ran to its end

            Run("restart");
            MainScene();
            Until(() => Installed() && BundleDownloader.Single.Objects.Count == 0, "saved calipers back, every download ended");
            Run("click " + Panel + "BrandsFrame/BrakesBrandButton(Clone)");
            Until(() => Find(Panel + "BrakesFrame/BrakesButton(Clone)[1]") != null, "Stahlberg calipers");
            // SB-6 is downloaded, SB-4 comes from the cache first: the later end of SB-6 leaves SB-4, picked last, on the car and saved.
            Run($"click {Panel}BrakesFrame/BrakesButton(Clone)[0]", $"click {Panel}BrakesFrame/BrakesButton(Clone)[1]");
            Until(() => BundleDownloader.Single.Objects.Count == 0, "both downloads ended");
            Assert.Equal(new[] { "E6CC1A" }, Colors("support_paint"));
            // The saved brakes follow the caliper left on the car, not the later download.
            Assert.Equal(4102, JsonUtility.FromJson<Garage.GarageApiAnswers.TuningBrakes>(PlayerPrefs.GetString("Brakes")).id);
            foreach (var (i, title) in new[] { (0, "SB-6 Sport"), (1, "SB-4 Street") })
            {
                // Two frames let the card show the chosen caliper's title.
                Run($"click {Panel}BrakesFrame/BrakesButton(Clone)[{i}]", "frames 2");
                Assert.Equal(title, Find(Panel + Card + "Title").GetComponent<UnityEngine.UI.Text>().text);
            }
        }

        [Fact]
        public void OemCardHasNoActionsAndNoCaliperWithoutTheNewBrakesSwitch()
        {
            MainScene();
            Run("click " + Panel + "BackButtonToConfig");
            Assert.Equal("OEM Brakes", Titles("Canvas/BrakesConfigPanel/BrakesFrame"));
            Assert.False(Find("Canvas/BrakesConfigPanel/" + Card + "ButtonBuy").activeSelf);
            Assert.False(Find("Canvas/BrakesConfigPanel/" + Card + "ButtonPaint").activeSelf);

            // With the switch off, loading brakes installs no caliper and leaves the paint colour
            // already there.
            RootContainer.RC.instalDisks.EnableNewBrakes = false;
            Run("send ClientMediator LoadBrakes 4101", "frames 60");
            Assert.False(Installed());
            Assert.Equal(new[] { "CC1A1A" }, Colors("support_paint"));
        }
    }
}
