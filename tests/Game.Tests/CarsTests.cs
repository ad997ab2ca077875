/*
 * Drives the game through host commands to check the car catalogue and the body kit menus end to
 * end. The abstract base holds the shared waits: the start scene with its default car, the labels
 * of a frame's buttons, the installed car with rims on all four wheels, and clicks that wait for
 * their target and then check the host output. Each test first calls MainScene, then clicks
 * through brands, classes or makers, or sends a native call through ClientMediator. It then checks
 * the car container, the saved car JSON in PlayerPrefs and, where it restarts, that the choice is
 * read back.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Shared steps of the car catalogue and body kit tests.</summary>
    public abstract class CarsTest : GameTest
    {
        /// <summary>
        /// Passes the shared fixture on to GameTest, whose constructor points the game at a new
        /// data folder and starts the host, so each test begins with an empty save.
        /// </summary>
        protected CarsTest(ServerFixture f) : base(f) { }

        /// <summary>
        /// Both prefixes end in a slash so that child names can be appended directly; for example,
        /// Cars + "BrandsFrame" gives "Canvas/CarsPanel/BrandsFrame".
        /// </summary>
        protected const string Cars = "Canvas/CarsPanel/", Tuning = "Canvas/TuningPanel/TuningRoot/";

        /// <summary>
        /// Parses "saveCarJson" again on every read, so each assertion sees the current PlayerPrefs
        /// value rather than one taken earlier in the test.
        /// </summary>
        protected static CarsButtonsPanel.CarKuzov Saved => JsonUtility.FromJson<CarsButtonsPanel.CarKuzov>(PlayerPrefs.GetString("saveCarJson"));

        /// <summary>
        /// Walks the frame's active children in order and takes the non-empty text of each child's
        /// "Text" node, or the child's own name when there is no such text. Inactive buttons are
        /// left out, so entries hidden by a filter do not count.
        /// </summary>
        protected static string[] Labels(string frame) => Find(frame).transform.Cast<Transform>()
            .Where(t => t.gameObject.activeSelf).Select(t => t.Find("Text")?.GetComponent<UnityEngine.UI.Text>().text is string l && l != "" ? l : t.name).ToArray();

        /// <summary>Waits until the frame's active buttons read exactly these labels (a button without a label by its name).</summary>
        protected static void Shows(string frame, params string[] labels) =>
            Until(() => Labels(frame).SequenceEqual(labels), frame + " showing " + string.Join(", ", labels), 3000);

        /// <summary>
        /// Brings every test to the same starting point: the main scene, both brand buttons, and
        /// the default body fully installed.
        /// </summary>
        protected void MainScene()
        {
            // A new host, or a restart, must reach the "diskKonfig" scene before any of its
            // objects can be found.
            Until(() => SceneManager.GetActiveScene().name == "diskKonfig", "main scene");
            // The brand buttons exist only after the catalogue has arrived, and exactly two are
            // expected. While the frame is missing, the ?. yields null, the comparison is false,
            // and the wait goes on.
            Until(() => Find(Cars + "BrandsFrame")?.transform.childCount == 2, "car brand buttons");
            // Waiting for body 25671 with its rims keeps later clicks from racing the initial
            // load.
            Installed("25671(Clone)");
        }

        /// <summary>Waits until the car container holds only this car, with a rim on each of its four wheels.</summary>
        protected static void Installed(string car) => Until(() =>
        {
            // Exactly one child is required; a second one would mean the previous body was never
            // removed.
            var c = Find("CarRoot/CarContainer").transform;
            // Each of the four wheel anchors needs at least one child whose name starts with
            // "disk". Rims on only some wheels therefore keep the wait going.
            return c.childCount == 1 && c.GetChild(0).name == car && new[] { "FL", "FR", "BL", "BR" }
                .All(w => Find("CarRoot/Disks/" + w).transform.Cast<Transform>().Any(t => t.name.StartsWith("disk")));
        }, car + " with rims", 3000);

        /// <summary>
        /// Clicks the way a user would, but only after the target has appeared.
        /// </summary>
        protected void Click(string path)
        {
            // The path is quoted so that names with spaces, such as "IndexOfButton - 0", stay a
            // single argument. The wait gives the button up to 3000 frames to appear.
            Run($"wait \"{path}\" 3000", $"click \"{path}\"");
            // Output gathers everything the host has written since the test began, so a "!"
            // printed by any earlier command also fails this click.
            Assert.DoesNotContain("!", Output.ToString());
        }
    }

    /// <summary>
    /// Catalogue tests: browsing brands and classes, searching, bodies that get no button, and a
    /// body installed by a native call.
    /// </summary>
    public class CarsTests : CarsTest
    {
        public CarsTests(ServerFixture f) : base(f) { }

        [Fact]
        public void BrandsShowClassesOrBodiesAndAConfirmedBodyReplacesTheCarAndSurvivesARestart()
        {
            MainScene();
            // Brand 0 has classes, so clicking it opens the classes frame instead of the models
            // frame.
            Click(Cars + "BrandsFrame/IndexOfButton - 0");
            Shows(Cars + "ClassesFrame", "Regera", "Vindur");
            // Class button 2 lists a single model.
            Click(Cars + "ClassesFrame/IndexOfButton - 2");
            Shows(Cars + "ModelsFrame", "Vindur I coupe'18");
            // Two steps back: from models to classes, then from classes to brands.
            Click(Cars + "BackButtonToClasses");
            Click(Cars + "BackButton");
            // Brand 1 has no classes and goes straight to its two models.
            Click(Cars + "BrandsFrame/IndexOfButton - 1");
            Shows(Cars + "ModelsFrame", "Solace II sedan'17", "Solace II cross'17");

            // A model button opens the confirmation box instead of installing right away.
            Click(Cars + "ModelsFrame/IndexOfButton - 0|0[1]");
            Assert.True(Find("Canvas/CarsMessageBox/Panel/ButtonYes").activeInHierarchy);
            Click("Canvas/CarsMessageBox/Panel/ButtonYes");
            // Yes closes the box before the download installs the body.
            Assert.False(Find("Canvas/CarsMessageBox").activeSelf);
            Installed("25556(Clone)");
            // The body's id is written both to the saved car JSON and to "ModelId".
            Assert.Equal(25556, Saved.id);
            Assert.Equal(25556, PlayerPrefs.GetInt("ModelId"));
            // BrandId is set later by a separate answer, so the test waits for it instead of
            // asserting at once.
            Until(() => PlayerPrefs.GetInt("BrandId") == 2, "brand id from GetUKuzov");
            Assert.Equal(1, Object.FindObjectOfType<RootContainer>().SecondAd);

            // After the restart, the saved body 25556 must come back instead of the default 25671.
            Run("restart");
            Until(() => SceneManager.GetActiveScene().name == "diskKonfig", "main scene again");
            Installed("25556(Clone)");
            Assert.Equal(25556, Saved.id);
        }

        [Fact]
        public void SearchFiltersBrandsAndBodiesByNameAndAnEmptySearchShowsAll()
        {
            MainScene();
            // "ROR" leaves only brand 1. Its button has no label text, so its expected label is
            // its name.
            Run($"input {Cars}SearchPanel/InputField ROR");
            Shows(Cars + "BrandsFrame", "IndexOfButton - 1");
            // Input with no text clears the filter, and both brands return.
            Run($"input {Cars}SearchPanel/InputField");
            Assert.Equal(2, Labels(Cars + "BrandsFrame").Length);

            // Opening a brand resets the search field to empty, as asserted below.
            Click(Cars + "BrandsFrame/IndexOfButton - 1");
            Shows(Cars + "ModelsFrame", "Solace II sedan'17", "Solace II cross'17");
            Assert.Equal("", Find(Cars + "SearchPanel/InputField").GetComponent<UnityEngine.UI.InputField>().text);
            // "Cross" matches "cross'17", so the model filter ignores letter case.
            Run($"input {Cars}SearchPanel/InputField Cross");
            Shows(Cars + "ModelsFrame", "Solace II cross'17");
            Run($"input {Cars}SearchPanel/InputField");
            Assert.Equal(2, Labels(Cars + "ModelsFrame").Length);
        }

        [Fact]
        public void ABodyWithNoBundleForThePlatformGetsNoButtonSoNoBoxCanOfferIt()
        {
            MainScene();
            Click(Cars + "BrandsFrame/IndexOfButton - 1");
            Shows(Cars + "ModelsFrame", "Solace II sedan'17", "Solace II cross'17");
            // Reads the body object each button carries, in button order, so the check is on ids
            // rather than labels.
            var bodies = Find(Cars + "ModelsFrame").GetComponentsInChildren<Assets.Scripts.Pelvavik.UI.Buttons.Cars.CarKuzovButton>()
                .Select(b => ((CarsButtonsPanel.CarKuzov)b.NestedObject).id);
            // Only these two bodies got buttons; the brand's other bodies, if it has any, produced
            // none.
            Assert.Equal(new[] { 25555, 25556 }, bodies);
            // Since no button was pressed, the confirmation box never opened.
            Assert.False(Find("Canvas/CarsMessageBox").activeSelf);
        }

        [Fact]
        public void NativeLoadCarInTheMainSceneInstallsThatBodyWithItsStockRim()
        {
            MainScene();
            // The native LoadCar call installs body 25555 directly, without the catalogue or the
            // confirmation box.
            Run("send ClientMediator LoadCar 25555");
            Installed("25555(Clone)");
            Run("frames 1", "click Canvas/CarControls/HoodButton"); // the body has a hood, so its button is shown (its parts set up a frame after it is in place)
            Assert.Equal("UP", Find("CarRoot/CarContainer/25555(Clone)/Body/HoodPivot").GetComponent<Animator>().State);
            Assert.Equal(25555, Saved.id);
            // The body's stock rim 9852 is stored in the saved car and is also the saved disk, so
            // installing a body also installs its stock rim.
            Assert.Equal(9852, Saved.OEMWheel.OEM_wheel_id);
            Assert.Equal(9852, JsonUtility.FromJson<apiDisk.CarDisk>(PlayerPrefs.GetString("saveDiskJson")).id);
        }
    }

    /// <summary>
    /// Body kit tests: choosing a kit by brand and maker, my-car and all-cars modes, a kit whose
    /// install fails, and kits loaded by native calls.
    /// </summary>
    public class BodyKitTests : CarsTest
    {
        public BodyKitTests(ServerFixture f) : base(f) { }

        [Fact]
        public void AKitChosenByBrandAndMakerReplacesTheCarWithItsStockRimsAndSurvivesARestart()
        {
            MainScene();
            // Tuning brand 0 lists two makers, in this order.
            Click(Tuning + "TuningBrandsFrame/IndexOfButton - 0");
            Makers("Aerowerk", "Carbonline");
            // The first maker offers a single kit.
            Click(Tuning + "TuningModelsFrame/IndexOfButton - 0");
            Shows(Tuning + "TuningModelsFrame", "Aerowerk GT");
            // Clicking the kit fills the config panel with its name and opens the confirmation
            // box.
            Click(Tuning + "TuningModelsFrame/IndexOfButton - 0");
            Assert.Equal("Aerowerk GT", Find(Tuning + "TuningModelsFrame/PrefPanelBodykitConfig/NameText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(Find("Canvas/TuningMessageBox/Panel/ButtonYes").activeInHierarchy);
            Click("Canvas/TuningMessageBox/Panel/ButtonYes");
            // The kit arrives as its own prefab, 7001, which replaces the body in the container.
            Installed("7001(Clone)");
            Until(() => Saved.tuningId == 7001 && Saved.isTuning, "kit saved"); // by the download's handler, which may run a frame after the car is in place
            // The saved car keeps the base body id 25671 next to the kit id, and the saved disk is
            // 9848.
            Assert.Equal(25671, Saved.id);
            Assert.Equal(9848, JsonUtility.FromJson<apiDisk.CarDisk>(PlayerPrefs.GetString("saveDiskJson")).id);

            Run("restart");
            Until(() => SceneManager.GetActiveScene().name == "diskKonfig", "main scene again");
            Installed("7001(Clone)");
            Assert.Equal(7001, Saved.tuningId);

            // Kit 7003 sits on body 25555, so the saved body id changes as well, and
            // LogicHandler's current kit has to follow.
            Run("send ClientMediator LoadTuning 7003");
            Installed("7003(Clone)");
            Until(() => Saved.tuningId == 7003 && Saved.id == 25555, "kit 7003 saved");
            Until(() => Object.FindObjectOfType<LogicHandler>().CurrentTuningAerodynamics?.id == 7003, "kit 7003 installed");
            Assert.Equal(2, PlayerPrefs.GetInt("BrandId"));

            Run("restart", "send ClientMediator LoadTuning 7001"); // asked for while loading: kept until the kits' catalogue is in
            Until(() => SceneManager.GetActiveScene().name == "diskKonfig", "main scene after the restart");
            Installed("7001(Clone)");
            Until(() => Saved.tuningId == 7001, "kit 7001 saved");
        }

        /// <summary>
        /// Waits until the models frame holds exactly these makers' titles, in order. A button that
        /// carries anything other than a maker yields null and keeps the wait going.
        /// </summary>
        static void Makers(params string[] titles) => Until(() => Find(Tuning + "TuningModelsFrame").GetComponentsInChildren<TuningButton>()
            .Select(b => (b.NestedObject as TuningsButtonsPanel.TuningBrand2)?.title).SequenceEqual(titles), "makers " + string.Join(", ", titles), 3000);

        [Fact]
        public void MyCarModeListsOnlyTheCurrentBodysKitsAllCarsModeTheOthersAndNoLeavesTheCar()
        {
            MainScene();
            // Body 25555 is installed first so that my-car mode has a current body to filter by.
            Run("send ClientMediator LoadCar 25555");
            Installed("25555(Clone)");
            // My-car mode lists only the makers that have kits for the installed body: one here.
            Click("Canvas/TuningPanel/SelectedCarsButton");
            Makers("Aerowerk");
            Click(Tuning + "TuningModelsFrame/IndexOfButton - 0");
            Shows(Tuning + "TuningModelsFrame", "Aerowerk Street");

            // After going back, the models frame still holds the single maker of my-car mode.
            Click("Canvas/TuningPanel/BackButtonToBrands");
            Makers("Aerowerk");
            // All-cars mode: brand 1 lists both makers, and the first one still offers the same
            // kit.
            Click("Canvas/TuningPanel/AllCarsButton");
            Click(Tuning + "TuningBrandsFrame/IndexOfButton - 1");
            Makers("Aerowerk", "Carbonline");
            Click(Tuning + "TuningModelsFrame/IndexOfButton - 0");
            Shows(Tuning + "TuningModelsFrame", "Aerowerk Street");
            Click(Tuning + "TuningModelsFrame/IndexOfButton - 0");
            // No closes the box and leaves the kit list as it was.
            Click("Canvas/TuningMessageBox/Panel/ButtonNo");
            Assert.False(Find("Canvas/TuningMessageBox").activeSelf);
            Shows(Tuning + "TuningModelsFrame", "Aerowerk Street");
            // Sixty frames give any wrongly started download time to land before the car is
            // checked.
            Run("frames 60");
            Installed("25555(Clone)");
            // A tuningId of 0 in the saved car means no kit was saved.
            Assert.Equal(0, Saved.tuningId);
        }

        [Fact]
        public void AKitWhoseDownloadFailsLeavesTheCarAndTheSavedCarAndFreesTheButtons()
        {
            MainScene();
            // The saved car from before the failed attempt, compared after it.
            var before = PlayerPrefs.GetString("saveCarJson");
            // Keeps the fixture's address so it can be put back.
            var url = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9/"); // the makers' list cannot be fetched
            // The address is restored in finally, so a failed wait cannot leave later requests
            // aimed at the closed port. The models frame still opens, with no makers.
            try { Click(Tuning + "TuningBrandsFrame/IndexOfButton - 1"); Until(() => Find(Tuning + "TuningModelsFrame").activeSelf, "the empty makers' list"); }
            finally { System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", url); }
            // Going back and opening brand 1 again fetches the makers from the fixture's server.
            Click("Canvas/TuningPanel/BackButton");
            Click(Tuning + "TuningBrandsFrame/IndexOfButton - 1");
            // Maker 1 offers a single kit.
            Click(Tuning + "TuningModelsFrame/IndexOfButton - 1");
            Shows(Tuning + "TuningModelsFrame", "Carbonline Cross");
            Click(Tuning + "TuningModelsFrame/IndexOfButton - 0");
            Click("Canvas/TuningMessageBox/Panel/ButtonYes");
            // Once the loader is gone the attempt has ended, so the car and the saved JSON are
            // checked only after that.
            Until(() => GameObject.Find("Loader(Clone)") == null, "loader gone", 3000);
            Installed("25671(Clone)");
            // The saved car JSON must be the same string as before the attempt.
            Assert.Equal(before, PlayerPrefs.GetString("saveCarJson"));
            Assert.Null(Object.FindObjectOfType<LogicHandler>().CurrentTuningAerodynamics);

            // Another kit from the other maker then installs normally, which shows the buttons
            // were freed.
            Click("Canvas/TuningPanel/BackButtonToBrands");
            Makers("Aerowerk", "Carbonline");
            Click(Tuning + "TuningModelsFrame/IndexOfButton - 0");
            Shows(Tuning + "TuningModelsFrame", "Aerowerk Street");
            Click(Tuning + "TuningModelsFrame/IndexOfButton - 0");
            Click("Canvas/TuningMessageBox/Panel/ButtonYes");
            Installed("7003(Clone)");
        }
    }
}
