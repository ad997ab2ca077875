/*
 * Checks the garage of saved cars against the fixture's server: signing in by token, buying slots,
 * and saving, loading, replacing and removing a car. It also checks the request arguments built
 * from the current set-up. Progress is read from the printed log by counting lines such as
 * "BuyedSlotsCount"; the log only grows, so a higher count marks a new garage refresh. Helpers
 * wait on those counts, on the slot buttons under the garage's Cars node, and on the saved disk
 * JSON, so each step starts only after the previous request has been answered. Two tests call
 * GarageApiRequestArgsMaker and CarBuilder directly, with hand-made answers and PlayerPrefs
 * values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Garage;
using UI.Garage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class GarageTests : AccountGameTest
    {
        /// <summary>
        /// G prefixes paths in the garage window, and Rims prefixes paths in the rim menu.
        /// </summary>
        const string G = "Canvas/Garage/", Rims = "Canvas/DisksPanel/DisksRoot/";
        public GarageTests(ServerFixture f) : base(f) { }

        /// <summary>
        /// Registers a new user on the server, signs them in through the native SetToken call, and
        /// returns the token.
        /// </summary>
        string LogIn()
        {
            // A new address on each call, so every test has its own user.
            var token = Server.AddUser(NewEmail(), "secret1");
            // Counting before the call lets the wait tell the new refresh apart from earlier ones.
            var shown = Count("BuyedSlotsCount");
            Run("send ClientMediator SetToken " + token);
            Until(() => Count("BuyedSlotsCount") > shown, "the garage of the user");
            return token;
        }
        /// <summary>
        /// Clicks the buy button. The order stays unpaid, which the game prints, and then the
        /// garage is fetched again.
        /// </summary>
        void Buy()
        {
            // Both counts are taken before the click, so only lines printed after it satisfy the
            // wait.
            int orders = Count("is not paid (status 200, code 6)"), shown = Count("BuyedSlotsCount");
            Run("click " + G + "Cars/BuyCarSlot");
            Until(() => Count("is not paid (status 200, code 6)") > orders && Count("BuyedSlotsCount") > shown, "an unpaid order and the garage again");
        }
        /// <summary>
        /// The text is escaped so that it matches literally; for example, "(status 200, code 6)"
        /// would otherwise be read as a group.
        /// </summary>
        int Count(string text) => Regex.Matches(Printed, Regex.Escape(text)).Count;
        /// <summary>
        /// Names of the active slot buttons, in order.
        /// </summary>
        static string[] Slots => Find(G + "Cars").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();
        /// <summary>
        /// Picks a rim from the first rim brand by its button, then waits until the saved disk JSON
        /// holds that id.
        /// </summary>
        void Rim(string button, int id)
        {
            // The first brand button must exist before the disks frame can be opened from it.
            Until(() => Find(Rims + "BrandsFrame/IndexOfButton - 0") != null, "rim brands"); // a restart reads the list again
            // The brand is clicked only when the disks frame is not already shown, for example
            // after a restart.
            if (Find(Rims + "DisksFrame")?.activeInHierarchy != true) Run($"click \"{Rims}BrandsFrame/IndexOfButton - 0\"");
            Until(() => Find($"{Rims}DisksFrame/{button}") != null, "rims");
            Run($"click \"{Rims}DisksFrame/{button}\"");
            // The check looks for "\"id\":" followed by the number in the saved disk JSON.
            Until(() => PlayerPrefs.GetString("saveDiskJson").Contains($"\"id\":{id}"), "rim " + id);
        }
        /// <summary>
        /// The default body 25671 comes from the server; the set-up is changed only after it is in
        /// place.
        /// </summary>
        void WaitForTheCar() => Until(() => Find("CarRoot/CarContainer/25671(Clone)") != null, "the car from the server");

        [Fact]
        public void SaveListLoadReplaceAndRemoveBehindAPaidSlot()
        {
            // Before signing in, the garage button only asks the user to sign in.
            Run("click Canvas/GarageButton");
            Dialog("#_Need_auth");
            Until(() => Find("Canvas/OptionPanel").GetComponent<CanvasGroup>().alpha == 1, "the sign-in window");
            Assert.True(Shown(U + "AuthPanel"));

            var token = LogIn();
            // Closes the sign-in window and opens the garage as the signed-in user.
            Run("click Canvas/OptionPanel/CloseButton", "click Canvas/GarageButton");
            Buy();
            Buy();
            // Two unpaid orders add no slots, so only the buy button shows.
            Assert.Equal(new[] { "BuyCarSlot" }, Slots);

            // Both orders are marked paid, and the restart fetches the garage again: two empty
            // slots before the buy button.
            Assert.Equal(2, Server.MarkOrdersPaid(token));
            Run("restart");
            Until(() => Find(G + "Cars/EmptySlot(Clone)") != null, "the paid slots");
            Assert.Equal(new[] { "EmptySlot(Clone)", "EmptySlot(Clone)", "BuyCarSlot" }, Slots);
            WaitForTheCar();
            // Rim 5002 is the set-up that the saved car will hold.
            Rim("IndexOfButton - 1", 5002);
            Run("click Canvas/GarageButton", "click " + G + "Cars/EmptySlot(Clone)");
            // An empty slot offers saving but not loading.
            Assert.False(Shown(G + "LoadButton"));
            Run("click " + G + "SaveButton");
            Until(() => Find(G + "Cars/CarSlot(Clone)") != null, "the saved car");
            Assert.Equal(new[] { "CarSlot(Clone)", "EmptySlot(Clone)", "BuyCarSlot" }, Slots);
            // The saved slot shows the name of the saved body.
            Assert.Equal("Regera I'15", TextAt(G + "Cars/CarSlot(Clone)/Name"));
            // The colour and the front slider at save time, used to check that loading brings them
            // back.
            var painter = RootContainer.RC.carPainter;
            var colour = painter.lastColor;
            var front = Find("Canvas/Settings/SliderViletFront").GetComponent<Slider>();

            // Rim, front offset and colour all change after saving, so the load must undo all
            // three.
            Rim("IndexOfButton - 0", 5001);
            Run("slider Canvas/Settings/SliderViletFront 0.05");
            painter.SetColor(Color.red);
            Run("click " + G + "Cars/CarSlot(Clone)");
            Assert.Equal("Regera I'15", TextAt(G + "Parameters/#_CarBody/Name"));
            Assert.Equal("VX-10", TextAt(G + "Parameters/#_Disks/Name"));
            // Where-to-buy for a rim calls the native openMap with type 0 and the rim maker's id.
            Run("click " + G + "Parameters/#_Disks/WhereToBuy");
            Assert.Contains("[native] openMap(0, \"310\")", Printed);
            Run("click " + G + "LoadButton");
            // The load restores rim 5002, the saved colour, and the front offset of 0 that was set
            // when saving.
            Until(() => PlayerPrefs.GetString("saveDiskJson").Contains("\"id\":5002") && painter.lastColor == colour && front.value == 0, "the saved car back");

            // A new offset, which the replace should store in the same slot.
            front.value = 0.05f;
            var refreshed = Count("BuyedSlotsCount 2");
            Run("click " + G + "Cars/CarSlot(Clone)", "click " + G + "ReplaceButton");
            // Replace asks for confirmation first; after it, the test waits for a new refresh that
            // reports two bought slots.
            Dialog("#_Replase_Question");
            Until(() => Count("BuyedSlotsCount 2") > refreshed, "the garage again");
            // Set back to 0 so that the load below has something to restore.
            front.value = 0;
            Run("click " + G + "Cars/CarSlot(Clone)", "click " + G + "LoadButton");
            Until(() => front.value == 0.05f, "the replaced offset");

            // TestRemoveAllCars on the Garage object removes the saved car, leaving an empty slot.
            Run("send Garage TestRemoveAllCars");
            Until(() => Find(G + "Cars/CarSlot(Clone)") == null && Find(G + "Cars/EmptySlot(Clone)") != null, "an empty garage");
        }

        [Fact]
        public void SaveArgsCarryTheCurrentSetUp()
        {
            var maker = GarageApiRequestArgsMaker.Instance;
            WaitForTheCar();
            // With no user signed in, no add arguments are made.
            Assert.Null(maker.MakeArgsForAddUCar());
            LogIn();
            // Each slider gets a distinct value, so each one can be traced to its own argument.
            Run("slider Canvas/Settings/SliderTonirovka 0.5", "slider Canvas/Settings/SliderPosadka -0.05", "slider Canvas/Settings/SliderViletFront 0.02",
                "slider Canvas/Settings/SliderViletBack 0.03", "slider Canvas/Settings/SliderRazval 3");
            // The bytes 0x12, 0x34, 0x56 are expected in color as the hex "123456".
            RootContainer.RC.carPainter.SetColor(new Color32(0x12, 0x34, 0x56, 255));
            // The culture is switched to de-DE and restored in finally. The expected values use
            // dots, so numbers must be written the same way under any culture.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE"); // a device that writes 0,5
            Dictionary<string, string> a;
            try { a = maker.MakeArgsForUpdateUCar(7); }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            // The expected arguments: default body 25671, no kit, rim 9848, and the slider values
            // as set.
            var expected = new[] { ("ucar_id", "7"), ("toneGlass", "0.5"), ("suspension", "-0.05"), ("offset_front", "0.02"), ("offset_rear", "0.03"), ("razval", "3"),
                ("kuzov_id", "25671"), ("tuning_id", "0"), ("wheel_id", "9848"), ("wheel_diam", "20"), ("color", "123456"), ("texture", "none"),
                ("material", ((int)RootContainer.RC.carPainter.currentPaintMode).ToString()) };
            foreach (var (k, v) in expected) Assert.Equal(v, a[k]);
            // Seven wheel paint entries, 0 to 6, each with a mode key.
            var parts = a.Keys.Where(k => k.StartsWith("wheel_paints[")).ToArray();
            Assert.All(Enumerable.Range(0, 7), i => Assert.Contains($"wheel_paints[{i}][mode]", parts));
            // No brakes are saved, so no brake id is sent.
            Assert.False(a.ContainsKey("brake_id"));

            // A saved kit 7001 on body 25672, with stock rim 9851.
            var kit = new CarsButtonsPanel.CarKuzov { id = 25672, tuningId = 7001, isTuning = true };
            kit.OEMWheel.OEM_wheel_id = 9851;
            PlayerPrefs.SetString("saveCarJson", JsonUtility.ToJson(kit));
            // With the saved disk at id 0, wheel_id is expected to be the kit's stock rim, 9851.
            PlayerPrefs.SetString("saveDiskJson", "{\"id\":0}");
            PlayerPrefs.SetString("Brakes", "{\"id\":4101}");
            // Entry 0 takes SupportColor (red, so FF0000). Entry 1 takes SupportLogoColor (white,
            // so FFFFFF) and gets part "2" and mode "2", matching SupportMaterial 2.
            PlayerPrefs.SetString("BrakesColor", "{\"SupportColor\":{\"r\":1,\"g\":0,\"b\":0,\"a\":1},\"SupportLogoColor\":{\"r\":1,\"g\":1,\"b\":1,\"a\":1},\"SupportMaterial\":2}");
            a = maker.MakeArgsForAddUCar();
            foreach (var (k, v) in new[] { ("kuzov_id", "25672"), ("tuning_id", "7001"), ("wheel_id", "9851"), ("brake_id", "4101"), ("brake_paints[0][color]", "FF0000"),
                ("brake_paints[1][part]", "2"), ("brake_paints[1][color]", "FFFFFF"), ("brake_paints[1][mode]", "2") }) Assert.Equal(v, a[k]);
        }

        [Fact]
        public void ParametersShowARimWithoutImageAndEachWhereToBuyOpensItsMap()
        {
            LogIn();
            Run("click Canvas/GarageButton");
            var image = new JsonImage { src = "https://api.carviewer.example/storage/images/thumbs/cxy/57/25671/610208-300-150.png", udate = "1" };
            // Fills the parameters directly from a hand-made answer. The rim has no image, while
            // the kit and the brakes share one.
            Find(G + "Parameters").GetComponent<ParametersElementsGroup>().SetParams(new GarageApiAnswers.GetUCarsAnswer {
                wheel = new apiDisk.CarDisk { model = "VX-10", mader_id = 310 },
                tuning_aerodynamics = new TuningsButtonsPanel.TuningAerodynamics { title = "Aero kit", brand_id = 700, image = image },
                tuning_brakes = new GarageApiAnswers.TuningBrakes { title = "Corsa Race 8", brand_id = 420, image = image } });
            Assert.Equal(("VX-10", "Aero kit", "Corsa Race 8"), (TextAt(G + "Parameters/#_Disks/Name"), TextAt(G + "Parameters/#_Tuning/Name"), TextAt(G + "Parameters/#_Brakes/Name")));
            Run("click " + G + "Parameters/#_Disks/WhereToBuy", "click " + G + "Parameters/#_Tuning/WhereToBuy", "click " + G + "Parameters/#_Brakes/WhereToBuy");
            // Rims open the map with type 0 and their maker id; kits and brakes open it with type
            // 1 and their brand ids.
            Assert.All(new[] { "(0, \"310\")", "(1, \"700\")", "(1, \"420\")" }, m => Assert.Contains("[native] openMap" + m, Printed));
        }

        [Fact]
        public void BuildOtherRestoresPaintOffsetsSuspensionTintAndTheRimWithItsPaint()
        {
            WaitForTheCar();
            var rc = RootContainer.RC;
            var b = Find("CarBuilder").GetComponent<CarBuilder>();
            PlayerPrefs.SetString("Brakes", "{}");
            // isLoad marks a build from a saved car; BuildOther clears it once the saved values
            // are applied.
            b.isLoad = true;
            // Chrome paint, offsets, razval, suspension and tint, plus the currently saved rim
            // with one red matte spoke paint.
            b.saveParams = new GarageApiAnswers.GetUCarsAnswer { color = "123456", material = ((int)PaintMode.Chrome).ToString(), offset_front = 0.02f, offset_rear = 0.03f, razval = 4,
                suspension = -0.05f, toneGlass = 0.5f, texture = "none", wheel_diam = 19, wheel = JsonUtility.FromJson<apiDisk.CarDisk>(PlayerPrefs.GetString("saveDiskJson")),
                wheel_paints = new List<GarageApiAnswers.WheelPaint> { new GarageApiAnswers.WheelPaint { part = "Spoke_Face", color = "FF0000", mode = "Matte" } },
                brake_paints = new List<GarageApiAnswers.BrakePaint>(), tuning_brakes = new GarageApiAnswers.TuningBrakes() };
            b.BuildOther();
            Assert.False(b.isLoad);
            Assert.Equal("123456", ColorUtility.ToHtmlStringRGB(rc.carPainter.lastColor));
            Assert.Equal(PaintMode.Chrome, rc.carPainter.currentPaintMode);
            // Order: viletDiskFront, viletDiskBack, razval, posadkaSlider, sliderTonirovo4ka.
            Assert.Equal(new[] { 0.02f, 0.03f, 4f, -0.05f, 0.5f }, new[] { rc.instalDisks.viletDiskFront.value, rc.instalDisks.viletDiskBack.value,
                rc.instalDisks.razval.value, rc.carContainer.posadkaSlider.value, rc.carContainer.sliderTonirovo4ka.value });
            // The razval value is also stored under "saveRazval".
            Assert.Equal(4f, PlayerPrefs.GetFloat("saveRazval"));
            Assert.Equal(3, PlayerPrefs.GetInt("intKeyDisk"));
            // The build removes the "Brakes" key.
            Assert.False(PlayerPrefs.HasKey("Brakes"));
            // Spoke_Face parts whose parent name starts with "disk": one for each wheel.
            DiskPart[] Spokes() => Object.FindObjectsOfType<DiskPart>().Where(p => p.name == "Spoke_Face" && p.transform.parent.name.StartsWith("disk")).ToArray();
            // Rim painting finishes after BuildOther returns. tryToPaint2 back at 0, with all four
            // spokes red, marks it done.
            Until(() => b.tryToPaint2 == 0 && Spokes().Length == 4 && Spokes().All(p => ColorUtility.ToHtmlStringRGB(p.GetActualColor()) == "FF0000"), "the rims painted");

            // A second build with one brake paint and no tuning brakes: the painter takes that
            // colour, and mode 2 as the material.
            b.saveParams.brake_paints = new List<GarageApiAnswers.BrakePaint> { new GarageApiAnswers.BrakePaint { color = "00FF00", mode = "2" } };
            b.saveParams.tuning_brakes = null;
            PlayerPrefs.SetString("Brakes", "{}");
            b.BuildOther();
            Assert.Equal(("00FF00", 2), (ColorUtility.ToHtmlStringRGB(BrakesPainter.GetColors()[0].color), BrakesPainter.GetColors()[0].material));
            Assert.False(PlayerPrefs.HasKey("Brakes"));
        }
    }
}
