/*
 * Drives the main screen through text commands and checks the results in the scene, on the test
 * server and in the printed output. Feedback, swipe panel, size list, native calls, AR hint,
 * download bar, banner, sharing, UI toggling and ad counting each get their own test. Native-side
 * calls show up as printed "[native]" lines that the tests search. Each test first waits for the
 * main scene with MainScene, so no command runs before its buttons exist.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MainScreenTests : GameTest
    {
        public MainScreenTests(ServerFixture f) : base(f) { }

        /// <summary>
        /// The scene counts as ready only once its name matches and the feedback button exists,
        /// because the scene can be active before its UI has been built.
        /// </summary>
        void MainScene() => Until(() => SceneManager.GetActiveScene().name == "diskKonfig" && Find("Canvas/Buttons/FeedbackButton") != null, "main scene");

        [Fact]
        public void FeedbackWithEmailAndTextReachesServerAndShowsSuccessAndADestroyedPanelHearsNoProfile()
        {
            MainScene();
            var panel = Find("Canvas/FeedBackPanel").GetComponent<CanvasGroup>();
            // Fifteen frames let the panel's fade-in finish before its alpha is read.
            Run("click Canvas/Buttons/FeedbackButton", "frames 15");
            Assert.Equal(1, panel.alpha);
            Assert.Equal("E-mail*", Find("Canvas/FeedBackPanel/EmailLabel").GetComponent<Text>().text);
            // The count is taken before sending, so any feedback stored by earlier tests is
            // skipped.
            var before = Server.Feedbacks.Count;
            // SenderType option 1 is expected to arrive as "2" below, so the server gets the
            // dropdown index plus one.
            Run("dropdown Canvas/FeedBackPanel/SenderType 1", "input Canvas/FeedBackPanel/Email me@example.com", "input Canvas/FeedBackPanel/Topic Rims",
                "input Canvas/FeedBackPanel/Text Great wheels", "click Canvas/FeedBackPanel/SendButton");
            // The result dialog is the sign that the server has answered; reading the server's
            // list before this could find it still empty.
            Until(() => Find("Canvas/Dialogs/Dialog(Clone)") != null, "the result dialog");
            // Single fails unless exactly one new feedback arrived, so a double send also fails
            // the test.
            var sent = Server.Feedbacks.Skip(before).Single();
            Assert.Equal(("me@example.com", "Rims", "Great wheels", "2", "APP_TOKEN_PLACEHOLDER"), (sent.Email, sent.Topic, sent.Text, sent.SenderType, sent.AppToken));
            Assert.Equal(LanguagesManager.GetString("#_Success"), Find("Canvas/Dialogs/Dialog(Clone)/Message").GetComponent<Text>().text);
            // After the dialog the panel fades out and its text field is cleared, and the next
            // asserts check both.
            Run("frames 15");
            Assert.Equal(0, panel.alpha);
            Assert.Equal("", Find("Canvas/FeedBackPanel/Text").GetComponent<InputField>().text);

            var email = Find("Canvas/FeedBackPanel/Email").GetComponent<InputField>();
            // Object.Destroy takes effect at the end of the frame, so a frame passes before the
            // token is sent.
            UnityEngine.Object.Destroy(Find("Canvas/FeedBackPanel"));
            // Logging in a fresh user makes a profile arrive, and that profile would fill the
            // e-mail field of a live panel.
            Run("frames 1", "send ClientMediator SetToken " + Server.AddUser(Guid.NewGuid().ToString("N") + "@example.com", "secret1"));
            Until(() => Account.AccountManager.Instance.CurrentUserData != null, "the profile");
            Assert.Equal("me@example.com", email.text); // the destroyed panel is left alone
        }

        [Fact]
        public void FeedbackWithBadEmailOrEmptyTextTurnsThatFieldRedAndSendsNothing()
        {
            MainScene();
            var before = Server.Feedbacks.Count;
            Image email = Find("Canvas/FeedBackPanel/Email").GetComponent<Image>(), text = Find("Canvas/FeedBackPanel/Text").GetComponent<Image>();
            Run("click Canvas/Buttons/FeedbackButton", "frames 15", "input Canvas/FeedBackPanel/Email me@example",
                "click Canvas/FeedBackPanel/SendButton", "frames 30");
            // "me@example" has no dot after the @ and fails the check, so only the e-mail field
            // turns red while the untouched text field stays white.
            Assert.Equal((Color.red, Color.white), (email.color, text.color));
            // With a valid e-mail the empty text is now the field at fault, and still nothing
            // reaches the server and no dialog opens.
            Run("input Canvas/FeedBackPanel/Email me@example.com", "click Canvas/FeedBackPanel/SendButton", "frames 30");
            Assert.Equal((Color.white, Color.red), (email.color, text.color));
            Assert.Equal(before, Server.Feedbacks.Count);
            Assert.Null(Find("Canvas/Dialogs/Dialog(Clone)"));
        }

        [Fact]
        public void SwipePanelFollowsTheDragTopScrollsUpSiteAndExitCallTheNativeAppTheGestureHintStopsAfterFourPlacementsAndTheDownloadBarStartsFromZero()
        {
            // The swipe panel reads touches only when pressure is reported, so the flag is set
            // before the scene is used.
            Input.touchPressureSupported = true; // the swipe panel reads touches on such a device
            MainScene();
            var panel = (RectTransform)Find("Canvas/Settings").transform;
            Run("drag 540 1200 540 1150 5");
            // The panel rests at 150; a 50-pixel drag down leaves it between 100 and 149 while it
            // already moves back.
            Assert.InRange(panel.anchoredPosition.y, 100, 149); // moved down with the finger, going back up
            Run("frames 30");
            Assert.Equal(150, panel.anchoredPosition.y);
            Run("drag 540 1200 540 1000 5");
            // A 200-pixel drag carries the panel past a threshold, and it settles at -124.
            Assert.Equal(-124, panel.anchoredPosition.y);
            Run("drag 540 3 540 3 3"); // a finger held at the bottom edge opens it by one animation
            // Each held frame adds the square of its step, 1, 4, 9, 16 and 25, so -124 + 55 ends
            // at -69.
            Assert.Equal(-124 + 1 + 4 + 9 + 16 + 25, panel.anchoredPosition.y);
            Run("frames 30");
            Assert.Equal(150, panel.anchoredPosition.y);

            var list = (RectTransform)Find("Canvas/DisksPanel/SizeScroll/Content").transform;
            Run("click Canvas/DisksPanel/SizeScroll/Content/Size20", "frames 5");
            // Rows are 357 units apart: Size20 sits five rows down (5 × 357 = 1785), and one step
            // back gives 4 × 357 = 1428.
            Assert.Equal(-1785, list.anchoredPosition.y);
            Run("click Canvas/DisksPanel/SizeScroll/ScrollDownButton", "frames 5");
            Assert.Equal(-1428, list.anchoredPosition.y); // one row back, to 19
            Run("click Canvas/DisksPanel/SizeScroll/ScrollTopButton", "frames 5");
            Assert.Equal(0, list.anchoredPosition.y);

            // Printed returns everything the commands print, so the native openURL and closeApp
            // calls can be checked as text.
            var printed = Printed("click Canvas/Buttons/FeedbackButton", "frames 15", "click Canvas/FeedBackPanel/SiteButton", "click Canvas/Buttons/ExitButton");
            Assert.Contains("[native] openURL(\"https://carviewer.example/\")", printed);
            Assert.Contains("[native] closeApp()", printed);

            Until(() => Find("CarRoot/CarContainer/25671(Clone)") != null, "the saved car");
            // Each pass opens AR and places the car with a touch; the rotate hint and the
            // configure circle show on passes 1 to 4 only, and the fifth placement shows neither.
            for (var i = 1; i <= 5; i++)
            {
                Run("send ClientMediator OpenAr 25671", "frames 3", "touch 540 960");
                Assert.Equal((i < 5, i < 5), (Find("Canvas/TwoFingersRotate(Clone)") != null, Find("OverlayCanvas/ConfigurateButton/Circle").activeSelf));
                Run("click OverlayCanvas/BackAr");
            }

            var percent = Find("Canvas/DownloadProgress/Percent").GetComponent<Text>();
            var shown = new System.Collections.Generic.List<string>();
            // This handler is added after the bar's own handler, so it sees the percent text the
            // bar has just written for each event.
            BundleDownloader.Single.SetupPersistantHandler(e => shown.Add(e.Action + " " + percent.text)); // after the bar's own handler
            Run("send ClientMediator LoadCar 25555");
            Until(() => Find("CarRoot/CarContainer/25555(Clone)") != null, "the new car");
            // The first event is Started and the bar reads 0.0% at that point.
            Assert.Equal("Started 0.0%", shown[0]); // progress events, if the download is slow enough to send them, also read 0 at first
            Assert.Contains("Completed 100.0%", shown);
        }

        [Fact]
        public void BannerMaterialCarriesTheTextureFromTheServersBundleAndARimPictureIsCentredOnItsSprite()
        {
            MainScene();
            var banner = Find("Scene/Banner").GetComponent<MaterialInstance>();
            // The texture comes from a bundle the server sends, so the test waits for it rather
            // than reading it at once.
            Until(() => banner.MyMaterial.mainTexture != null, "the banner texture");
            Assert.Equal("Banner_1", banner.MyMaterial.mainTexture.name);
            // The renderer must use the very material instance the component exposes, not a copy.
            Assert.Same(banner.MyMaterial, banner.GetComponent<MeshRenderer>().sharedMaterial);

            Run("click Canvas/Settings/CurrentDiskButton");
            Image rim = null;
            Until(() => (rim = Find("Canvas/Settings/CurrentDisk/DiskConfig(Clone)/Image")?.GetComponent<Image>())?.sprite != null, "the installed rim's picture");
            // A centred pivot is half the sprite's pixel size, e.g. a 256×256 sprite must have its
            // pivot at (128, 128).
            Assert.Equal(rim.sprite.rect.size / 2, rim.sprite.pivot); // centred: the pivot is given normalized, kept in pixels
        }

        [Fact]
        public void ShareWritesScreenshotCallsNativeShareAndBringsUiBackVideoModeHidesThenRestoresAndOptionsLockArAndUiOff()
        {
            MainScene();
            var ui = Find("Canvas").GetComponent<CanvasGroup>();
            var rotation = Find("camTarget").GetComponent<Rotation>();
            var file = Path.Combine(Application.persistentDataPath, "screenshot.png");
            string printed;
            // Output is captured only around the share flow, which needs about 95 frames to hide
            // the UI, take the screenshot, call the share and bring the UI back.
            using (var capture = new ConsoleCapture())
            {
                Run("click Canvas/Buttons/ShareButton");
                // While sharing, the canvas is hidden, camera rotation and the AR button are off,
                // and the screenshot logo shows.
                Assert.Equal((0f, false, false, true), (ui.alpha, rotation.enabled, Find("Canvas/Buttons/ArButton").activeSelf, Find("OverlayCanvas/ScreenShotLogo").activeSelf));
                Run("frames 95");
                printed = capture.ToString();
            }
            Assert.True(File.Exists(file));
            Assert.Contains("[renderer] screenshot " + file, printed);
            Assert.Contains("[native] parse(\"file://" + file + "\")", printed);
            Assert.Contains("[native] startActivity()", printed);
            Assert.Equal((1f, true, true, false), (ui.alpha, rotation.enabled, Find("Canvas/Buttons/ArButton").activeSelf, Find("OverlayCanvas/ScreenShotLogo").activeSelf));

            // UI off hides the canvas and its buttons and shows the UI-on button on the overlay
            // canvas, which stays visible; UI on reverses all four.
            Run("click Canvas/UiOffButton");
            Assert.Equal((0f, false, false, true), (ui.alpha, Find("Canvas/Buttons/ArButton").activeSelf, Find("Canvas/UiOffButton").activeSelf, Find("OverlayCanvas/UiOnButton").activeSelf));
            Run("click OverlayCanvas/UiOnButton");
            Assert.Equal((1f, true, true, false), (ui.alpha, Find("Canvas/Buttons/ArButton").activeSelf, Find("Canvas/UiOffButton").activeSelf, Find("OverlayCanvas/UiOnButton").activeSelf));

            (bool, bool) Usable() => (Find("Canvas/Buttons/ArButton").GetComponent<Button>().IsInteractable(), Find("Canvas/UiOffButton").GetComponent<Button>().IsInteractable());
            // With the options panel open, both the AR and UI-off buttons are non-interactable,
            // and closing the panel makes them usable again.
            Run("click Canvas/AccountButton", "frames 30");
            Assert.Equal((false, false), Usable()); // not while the options panel shows
            Run("click Canvas/OptionPanel/CloseButton", "frames 30");
            Assert.Equal((true, true), Usable());
        }

        [Fact]
        public void EachCarConfirmCallsTheAdStandInAndStepsTheCounterAndFlagZeroTurnsAdsOff()
        {
            MainScene();
            var platform = Application.platform;
            // The platform is set to Android so the ad path runs, and the finally block restores
            // it even if an assert fails.
            Application.platform = RuntimePlatform.Android;
            try
            {
                // Brand, class and body buttons are created after data arrives, so each is waited
                // for before it is clicked.
                Until(() => Find("Canvas/CarsPanel/BrandsFrame/IndexOfButton - 0") != null, "a brand button");
                Run("click \"Canvas/CarsPanel/BrandsFrame/IndexOfButton - 0\"");
                Until(() => Find("Canvas/CarsPanel/ClassesFrame/IndexOfButton - 1") != null, "a class button");
                Run("click \"Canvas/CarsPanel/ClassesFrame/IndexOfButton - 1\"");
                Until(() => Find("Canvas/CarsPanel/ModelsFrame/IndexOfButton - 0|0") != null, "a body button");
                var rc = RootContainer.RC;
                var confirm = new[] { "click \"Canvas/CarsPanel/ModelsFrame/IndexOfButton - 0|0\"", "click Canvas/CarsMessageBox/Panel/ButtonYes", "frames 30" };
                // The confirm sequence runs twice, so two ad calls are printed and the counter
                // reaches 2.
                var printed = Printed(confirm.Concat(confirm).ToArray());
                Assert.Equal(2, printed.Split('\n').Count(l => l.StartsWith("[native] videoforUnity(\"CarsPanel\")")));
                Assert.Equal(2, rc.SecondAd);
            }
            finally { Application.platform = platform; }

            Assert.Equal("1", File.ReadAllText(Application.persistentDataPath + "noads").Trim());
            Assert.True(RootContainer.RC.showAds);
            // Writing "0" to the flag file and letting 31 frames pass turns ads off, so the flag
            // is read again while the app runs.
            File.WriteAllText(Application.persistentDataPath + "noads", "0");
            Run("frames 31");
            Assert.False(RootContainer.RC.showAds);
        }
    }
}
