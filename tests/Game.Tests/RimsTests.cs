/*
 * Checks rim browsing and fitting: the diameter filter, the size list, maker and rim lists,
 * search, OEM and custom modes, size steps on the rim card, the native LoadWheel call and building
 * wheels from a bundle. Shown reads the visible buttons of a frame, and On checks a wheel's
 * Spoke_Face colour, because each test rim has its own spoke colour. Server answers arrive in real
 * time, so waits use the longer Slow budget, and Started waits for the two maker buttons and the
 * default rims before a test goes on.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class RimsTests : GameTest
    {
        public RimsTests(ServerFixture f) : base(f) { }

        const string Panel = "Canvas/DisksPanel", Brands = Panel + "/DisksRoot/BrandsFrame", Disks = Panel + "/DisksRoot/DisksFrame";

        /// <summary>The active buttons under a frame: the rim's label, or the maker's logo when the label is hidden.</summary>
        static string[] Shown(string frame) => Find(frame).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name.StartsWith("IndexOf"))
            .Select(t => t.GetChild(0).gameObject.activeSelf ? t.GetComponentInChildren<Text>().text : t.GetComponent<Image>().sprite?.name).ToArray();
        static Color Spoke(string wheel) => Find($"CarRoot/Disks/{wheel}/disk{wheel}0/Spoke_Face").GetComponent<Renderer>().sharedMaterial.color;
        static bool On(string wheel, Color c) => Find($"CarRoot/Disks/{wheel}/disk{wheel}0/Spoke_Face") != null && Spoke(wheel) == c;
        const int Slow = 3000; // frames to wait for the server's answers, which come in real time
        static readonly string[] Wheels = { "FL", "FR", "BL", "BR" };
        /// <summary>
        /// Two buttons under the maker frame, plus a built front-left rim, means both the maker
        /// list and the default rims have loaded.
        /// </summary>
        void Started() => Until(() => Find(Brands)?.transform.childCount == 2 && Find("CarRoot/Disks/FL/diskFL0") != null, "rim makers and default rims", Slow);

        [Fact]
        public void DiameterPicksMakerAndRimThatGoesOnAllWheelsWithCardSizeStepsAndSurvivesRestart()
        {
            Started();
            // One step of the diameter filter shows 16, and only one maker has a 16-inch rim.
            Run("click " + Panel + "/DiameterFilter/NextButton", "frames 2");
            Assert.Equal("16", Find(Panel + "/DiameterFilter/Current").GetComponent<Text>().text);
            Assert.Equal(new[] { "Kessel Forged" }, Shown(Brands));

            Run($"click \"{Brands}/IndexOfButton - 1\"");
            Until(() => Shown(Disks).SequenceEqual(new[] { "KF-1" }), "the maker's 16-inch rims", Slow);
            // Search text with no match empties the rim list, and an input with no text clears the
            // filter again.
            Run($"input {Panel}/SearchPanel/InputField zzz");
            Assert.Empty(Shown(Disks));
            Run($"input {Panel}/SearchPanel/InputField");
            Run($"click \"{Disks}/IndexOfButton - 0\"");
            var black = new Color(0.05f, 0.05f, 0.05f);
            // KF-1's spoke colour is the near-black 0.05 grey, so all four wheels must show it.
            Until(() => Wheels.All(w => On(w, black)), "KF-1 on all four wheels", Slow);
            Run("frames 2");
            // Two frames pass so the choice can be saved before the saved JSON is read.
            Assert.Contains("\"id\":5101", PlayerPrefs.GetString("saveDiskJson"));
            var card = Find(Disks + "/DiskConfig").transform;
            Assert.Equal(new[] { "Black", "KF-1", "17" }, new[] { "Title", "Body", "Size" }.Select(n => card.Find(n).GetComponent<Text>().text));

            // The card's next-size button steps 17 to 18; the wheel scale stays 1, the tyre model
            // is "nito18" and the car body sits at -0.014, checked to four decimals.
            Run("frames 2", $"click {Disks}/DiskConfig/NextButton");
            var fl = Find("CarRoot/Disks/FL").transform;
            Assert.Equal("18", card.Find("Size").GetComponent<Text>().text);
            Assert.Equal(Vector3.one, fl.localScale);
            Assert.Equal("nito18", fl.Find("toyNFL").GetChild(0).name);
            Assert.Equal(-0.014f, Find("CarRoot/CarContainer").transform.GetChild(0).localPosition.y, 4);

            Run("restart");
            Until(() => Find("CarRoot/Disks/FL/diskFL0") != null && Wheels.All(w => On(w, black)), "KF-1 restored", Slow);
            // The native LoadWheel call installs rim 5002, which shows VX-10's spoke colour and
            // stays after a restart.
            Run("send ClientMediator LoadWheel 5002");
            var vx = new Color(0.3f, 0.32f, 0.35f);
            Until(() => Wheels.All(w => On(w, vx)), "VX-10 asked for by the native app", Slow);
            Run("frames 60", "restart");
            Until(() => Find("CarRoot/Disks/FL/diskFL0") != null && Wheels.All(w => On(w, vx)), "VX-10 restored", Slow);
            Assert.Contains("\"id\":5002", PlayerPrefs.GetString("saveDiskJson"));
        }

        [Fact]
        public void SizeScrollKeepsMakersWithARimInThatDiameterAndTheMakersRimsToo()
        {
            Started();
            // Each size keeps only makers with a rim in that diameter: 23 keeps none and shows the
            // no-information panel, while "∞" keeps both makers.
            foreach (var (size, makers) in new[] { ("16", "Kessel Forged"), ("19", "Vortex Wheels,Kessel Forged"), ("23", ""), ("∞", "Vortex Wheels,Kessel Forged") })
            {
                Run($"click {Panel}/SizeScroll/Content/Size{size}", "frames 3");
                Assert.Equal(makers, string.Join(",", Shown(Brands)));
                Assert.Equal(makers == "", Find(Panel + "/NoInformation").activeSelf);
            }
            Run($"click {Panel}/SizeScroll/Content/Size21", "frames 3", $"click \"{Brands}/IndexOfButton - 0\"");
            Until(() => Shown(Disks).SequenceEqual(new[] { "VX-10", "VX-Mesh" }), "Vortex rims that come in 21 inches", Slow);
        }

        [Fact]
        public void OemModeAtAChosenSizeListsOnlyTheCarsStockRimWhichInstallsAndCustomModeBringsTheMakersBack()
        {
            Started();
            // OEM mode at size 20 leaves a single maker whose only rim is the car's stock rim.
            Run($"click {Panel}/SizeScroll/Content/Size20", "frames 3", $"click {Panel}/OEMButton");
            Until(() => Find(Brands).transform.childCount == 1 && Shown(Brands).Length == 1, "the OEM maker", Slow);
            Run($"click \"{Brands}/IndexOfButton - 0\"");
            Until(() => Shown(Disks).SequenceEqual(new[] { "REGERA 2016" }), "the car's OEM rim", Slow);
            Run($"click \"{Disks}/IndexOfButton - 0\"");
            Until(() => Find(Disks + "/DiskConfig") != null && Wheels.All(w => On(w, new Color(0.25f, 0.25f, 0.27f))), "OEM rim card and rim", Slow);
            // A stock rim's card hides the where-to-buy button.
            Assert.False(Find(Disks + "/DiskConfig/WhereToBuy").activeSelf);
            Run($"click {Panel}/BackButton");
            Run($"click {Panel}/AllWheelsButton");
            Until(() => Shown(Brands).SequenceEqual(new[] { "Vortex Wheels", "Kessel Forged" }), "custom makers again", Slow);
        }

        [Fact]
        public void InstalledRimsCardOpensBeforeTheCarAskedForByTheNativeAppHasItsRimSaved()
        {
            // No Started wait here, so the car is requested before the default rims load and is
            // saved before any rim is.
            Run("send ClientMediator LoadCar 25555");
            Until(() => PlayerPrefs.GetString("saveCarJson").Contains("25555"), "the car saved", Slow);
            Assert.False(PlayerPrefs.HasKey("saveDiskJson"));
            // Opening the installed-rim card while no rim is saved must print no exception, and
            // the size-step button still shows.
            Assert.DoesNotContain("Exception", Printed("click Canvas/Settings/CurrentDiskButton", "frames 2"));
            Assert.True(Find("Canvas/Settings/CurrentDisk/DiskConfig(Clone)/NextButton").activeSelf);
            Until(() => PlayerPrefs.GetString("saveDiskJson").Contains("9852"), "the car's rim saved", Slow);
            // Closing and opening the card again, once rim 9852 is saved, shows its size 17.
            Run("click Canvas/Settings/CurrentDiskButton", "click Canvas/Settings/CurrentDiskButton", "frames 2");
            Assert.Equal("17", Find("Canvas/Settings/CurrentDisk/DiskConfig(Clone)/Size").GetComponent<Text>().text);
        }

        [Fact]
        public void BundleGivesAllWheelsOneModelOrFrontAndBackModelsAndWithoutBothNothingChanges()
        {
            Started();
            var api = RootContainer.RC.DiskApi;
            var loader = RootContainer.RC.DiskApi.carBuilder.GarageLoader;
            // Each space-separated name becomes a "<name>_77" asset with one child of that name;
            // the JSON is loaded as a bundle and passed to ProceedBundle as a completed download
            // for 18-inch rims.
            void Proceed(string assets)
            {
                var json = "{\"assets\":[" + string.Join(",", assets.Split(' ').Select(a => $"{{\"name\":\"{a}_77\",\"type\":\"GameObject\",\"root\":{{\"children\":[{{\"name\":\"{a}\"}}]}}}}")) + "]}";
                loader.SetActive(true);
                api.StartCoroutine(api.ProceedBundle(new BundleDownloadingArgs { Action = BundleDownloadingArgs.EventType.Completed, BundleName = "77",
                    Bundle = AssetBundle.LoadFromMemory(Encoding.UTF8.GetBytes(json)), Extra = new apiDisk.CarDisk { minD = 18, maxD = 18 } }));
                Run("frames 5");
                // The garage loader is shown before each run and must be hidden again within five
                // frames.
                Assert.False(loader.activeSelf);
            }
            string Model(string w) => Find($"CarRoot/Disks/{w}/disk{w}0").transform.GetChild(0).name;

            Proceed("All");
            Assert.All(Wheels, w => Assert.Equal("All", Model(w)));
            // Front and Back models go to the front and back wheel pairs in FL, FR, BL, BR order.
            Proceed("Front Back");
            Assert.Equal(new[] { "Front", "Front", "Back", "Back" }, Wheels.Select(Model));
            // A Front model without a Back model changes nothing, so the earlier pair stays.
            Proceed("Front");
            Assert.Equal(new[] { "Front", "Front", "Back", "Back" }, Wheels.Select(Model));
            // With no rim painter set, the bundle must still put the rims on.
            RootContainer.RC.painterController = null; // a scene without the rim painter still gets the rims
            Proceed("All");
            Assert.All(Wheels, w => Assert.Equal("All", Model(w)));
        }
    }
}
