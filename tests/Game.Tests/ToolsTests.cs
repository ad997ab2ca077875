/*
 * Checks the main scene's tool panels through the running game: language switching and how it
 * persists, first-start language choice, the music player, the quality buttons, the cache size
 * display and clearing, failed-request handling, stale-cache wiping when the server's update stamp
 * changes, and the developer menu. Each test first waits for the main scene with its car through
 * MainScene. It then clicks, toggles or restarts through Run and asserts on UI text, PlayerPrefs
 * keys and cache files. Tests that change the device language or the server address restore them
 * in finally blocks so later tests see the shared defaults.
 */
using System;
using System.IO;
using System.Linq;
using UI.Dialog;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ToolsTests : GameTest
    {
        public ToolsTests(ServerFixture f) : base(f) { }

        /// <summary>
        /// Ready means the languages panel exists and the car container holds exactly one car; 1500
        /// is this wait's limit.
        /// </summary>
        void MainScene() => Until(() => Find("Canvas/LanguagesPanel") != null && Find("CarRoot/CarContainer").transform.childCount == 1, "main scene with its car", 1500);
        static string Text(string path) => Find(path).GetComponent<Text>().text;
        /// <summary>
        /// A button counts as lit when its child named On is active.
        /// </summary>
        static bool Lit(string path) => Find(path + "/On").activeSelf;
        /// <summary>
        /// Returns the label of each button in the open dialog, in panel order, so index 0 is the
        /// confirm button and index 1 is cancel, as the English case at the end of this class
        /// shows.
        /// </summary>
        static string[] DialogButtons() => UnityEngine.Object.FindObjectOfType<DialogWindow>().ButtonsPanel.Cast<Transform>().Select(b => b.GetChild(0).GetComponent<Text>().text).ToArray();
        /// <summary>
        /// The 20 frames after the press give the dialog time to act and close before the next
        /// assertion.
        /// </summary>
        void DialogClick(int i) { UnityEngine.Object.FindObjectOfType<DialogWindow>().ButtonsPanel.GetChild(i).GetComponent<Button>().Press(); Run("frames 20"); }

        [Fact]
        public void RussianThenEnglishRetranslatesLabelsAndDialogsAndSurvivesRestart()
        {
            MainScene();
            Assert.Equal("Language", Text("Canvas/LanguagesPanel/Title"));
            // Opening the feedback panel first means its labels exist when the language changes.
            Run("click Canvas/Buttons/FeedbackButton", "frames 15");
            Run("click \"Canvas/LanguagesPanel/Buttons/Русский (RU)\"");
            Assert.Equal("Язык", Text("Canvas/LanguagesPanel/Title"));
            Assert.Equal("E-mail*", Text("Canvas/FeedBackPanel/EmailLabel")); // a plain text set by code stays
            Assert.Equal("Очистить кэш", Text("Canvas/CachePanel/ClearButton/Text"));
            // The first cloned quality button is the low level and the second, [1], the high one.
            Assert.Equal("Низкое", Text("Canvas/QualityPanel/Buttons/QualityButton(Clone)/Text"));
            Assert.Equal((int)Language.RU, PlayerPrefs.GetInt("SavedLanguage"));

            // After a restart the title must still be Russian, which shows the choice is read back
            // from SavedLanguage.
            Run("restart");
            MainScene();
            Assert.Equal("Язык", Text("Canvas/LanguagesPanel/Title"));
            // The delete-all confirmation is used only to see that dialog buttons are translated
            // too; pressing cancel keeps the saved prefs.
            Run("click Canvas/DevPanel/DevButton", "click Canvas/DevPanel/DevMenu/PlayerPrefsTools/DeleteAll", "frames 5");
            Assert.Equal(new[] { "Продолжить", "Отмена" }, DialogButtons());
            DialogClick(1);

            Run("click \"Canvas/LanguagesPanel/Buttons/English (EU)\"");
            Assert.Equal("Language", Text("Canvas/LanguagesPanel/Title"));
            Assert.Equal("High", Text("Canvas/QualityPanel/Buttons/QualityButton(Clone)[1]/Text"));
            Assert.Equal((int)Language.EU, PlayerPrefs.GetInt("SavedLanguage"));
        }

        [Fact]
        public void AFirstStartTakesTheDeviceLanguageOrTheDefaultOneWhereThatHasNoTable()
        {
            try
            {
                // Russian has a table and shows a Russian title. French and Dutch both fall back
                // to the English title.
                foreach (var (device, title) in new[] { (SystemLanguage.Russian, "Язык"), (SystemLanguage.French, "Language"), (SystemLanguage.Dutch, "Language") })
                {
                    Application.systemLanguage = device;
                    // Clearing the prefs removes SavedLanguage, so the restart is treated as a
                    // first start and the device language decides.
                    PlayerPrefs.DeleteAll();
                    Run("restart");
                    MainScene();
                    Assert.Equal(title, Text("Canvas/LanguagesPanel/Title"));
                }
                var map = LanguagesManager.Instance.SystemToLang;
                // Dutch does map to NL, yet the loop above showed an English title, so the
                // fallback comes from NL having no table rather than from a missing mapping.
                Assert.Equal((Language.NL, Language.DE), (map[SystemLanguage.Dutch], map[SystemLanguage.German]));
            }
            finally { Application.systemLanguage = SystemLanguage.English; }
        }

        [Fact]
        public void MusicOffStopsOnPlaysNextMovesAndLightsItsButton()
        {
            MainScene();
            var source = Find("Canvas/MusicPanel").GetComponent<AudioSource>();
            Assert.True(source.isPlaying);
            Assert.Equal("Track1", source.clip.name);
            Assert.True(Lit("Canvas/MusicPanel/Tracks/Track1"));
            Run("toggle Canvas/MusicPanel/MusicToggle off");
            Assert.False(source.isPlaying);
            Assert.False(Lit("Canvas/MusicPanel/Tracks/Track1"));
            Run("click Canvas/MusicPanel/NextButton");
            // Next while music is off only moves the selection and does not start playback.
            Assert.False(source.isPlaying);
            Run("toggle Canvas/MusicPanel/MusicToggle on", "click Canvas/MusicPanel/NextButton");
            Assert.True(source.isPlaying);
            Assert.Equal("Track2", source.clip.name);
            Assert.True(Lit("Canvas/MusicPanel/Tracks/Track2"));
            Assert.False(Lit("Canvas/MusicPanel/Tracks/Track1"));
            // Two more presses from Track2 land on Track1, so the list wraps round after a third
            // track.
            Run("click Canvas/MusicPanel/NextButton", "click Canvas/MusicPanel/NextButton");
            Assert.Equal("Track1", source.clip.name);
        }

        [Fact]
        public void QualityButtonPerUserLevelSetsThatLevel()
        {
            MainScene();
            // One button per user quality level, here two.
            Assert.Equal(2, Find("Canvas/QualityPanel/Buttons").transform.childCount);
            Run("click \"Canvas/QualityPanel/Buttons/QualityButton(Clone)\"");
            Assert.Equal("user Low", QualitySettings.names[QualitySettings.GetQualityLevel()]);
            Assert.True(Lit("Canvas/QualityPanel/Buttons/QualityButton(Clone)"));
            Assert.False(Lit("Canvas/QualityPanel/Buttons/QualityButton(Clone)[1]"));
            Run("click \"Canvas/QualityPanel/Buttons/QualityButton(Clone)[1]\"");
            Assert.Equal("user High", QualitySettings.names[QualitySettings.GetQualityLevel()]);
        }

        [Fact]
        public void CacheShowsTheDownloadedSizeAndClearEmptiesIt()
        {
            MainScene();
            string cache = Path.Combine(Application.persistentDataPath, "cache"), requests = CacheManagerUI.requestCachePath;
            // Waits until the downloaded car and rim files total over 4096 bytes and at least one
            // cached request answer exists, so both directories have something to clear.
            Until(() => Directory.GetFiles(cache).Sum(f => new FileInfo(f).Length) > 4096 && Directory.Exists(requests) && Directory.GetFiles(requests).Length > 0, "car and rims cached");
            Run("click Canvas/CachePanel/RefreshButton");
            Assert.NotEqual("0.0", Text("Canvas/CachePanel/CacheSize"));
            // The unit label is shown separately from the number.
            Assert.Contains(Text("Canvas/CachePanel/CacheNote"), new[] { "KB", "MB" });
            Run("click Canvas/CachePanel/ClearButton");
            Assert.Empty(Directory.GetFiles(cache));
            Assert.Empty(Directory.GetFiles(requests));
            Assert.Equal("0.0", Text("Canvas/CachePanel/CacheSize"));
            Assert.Equal("B", Text("Canvas/CachePanel/CacheNote"));

            var ui = UnityEngine.Object.FindObjectOfType<CacheManagerUI>();
            // Each case gives the unit and the divider SizeNotation must return. 3000 bytes give
            // KB with 1024, 3 MiB give MB with 2^20, and 3 GiB give GB with 2^30. The int shifts
            // are widened to double for the comparison.
            foreach (var (bytes, unit, divider) in new[] { (3000L, "KB", 1024.0), (3L << 20, "MB", 1 << 20), (3L << 30, "GB", 1 << 30) })
            {
                Assert.Equal(unit, ui.SizeNotation(bytes, out var d));
                Assert.Equal(divider, d);
            }
        }

        [Fact]
        public void AFailedAnswerIsAskedForAgainAndStaysAFailure()
        {
            MainScene();
            var data = new System.Collections.Generic.List<CarsButtonsPanel.CarKuzovClient[]>();
            // Requests run as coroutines, so they are hosted on the scene's CacheManagerUI
            // component. The loop asks for the same car id twice and keeps each answer's Data.
            System.Collections.IEnumerator Twice()
            {
                for (var i = 0; i < 2; i++) { var r = ApiFactory.GetKuzov(out _, "99999"); yield return r.MakeRequest(); data.Add(r.Data); }
            }
            Find("CacheManager").GetComponent<CacheManagerUI>().StartCoroutine(Twice());
            Until(() => data.Count == 2, "two answers");
            // Both answers must be null, so the failed first answer is not stored and handed back
            // as data on the second request.
            Assert.Equal(new CarsButtonsPanel.CarKuzovClient[][] { null, null }, data);
        }

        [Fact]
        public void ChangedUpdateStampOnTheServerWipesCachedAnswersAtNextStart()
        {
            // The server data is copied to a fresh temp directory because this test edits
            // API_getUpdate.json and must not change the shared fixture's files.
            var data = Path.Combine(Path.GetTempPath(), "game-tests-server-" + Guid.NewGuid().ToString("N"));
            foreach (var f in Directory.GetFiles(Server.DataDir, "*", SearchOption.AllDirectories))
            {
                var to = Path.Combine(data, Path.GetRelativePath(Server.DataDir, f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            // Port 0 lets the system pick a free port; the real address is read back from
            // server.Url.
            var server = ApiServer.Server.Start("http://127.0.0.1:0/", data);
            try
            {
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
                // The answer is waited for in frames, which run faster than a request when nothing else is loading.
                void StampsRead() { Until(() => UnityEngine.Object.FindObjectOfType<CacheManagerUI>()?.lastUpdate?.items?.update_wheels > 0, "update stamps read", 30000); Run("frames 2"); }
                // The first StampsRead lets the update stamps from the private server be read
                // before the stale file is planted.
                StampsRead();
                var stale = CacheManagerUI.requestCachePath + "stale";
                Directory.CreateDirectory(CacheManagerUI.requestCachePath);
                // A made-up cached answer that must survive while the stamp is unchanged and be
                // wiped once it changes.
                File.WriteAllText(stale, "{}");
                Run("restart");
                StampsRead();
                Assert.True(File.Exists(stale));

                var update = Path.Combine(data, "storage/json/data/API_getUpdate.json");
                // Raises update_wheels by one in the copied answer, so the next start sees a
                // changed stamp.
                File.WriteAllText(update, File.ReadAllText(update).Replace("\"update_wheels\":1506686415", "\"update_wheels\":1506686416"));
                using (var printed = new ConsoleCapture())
                {
                    Run("restart");
                    StampsRead();
                    // The captured console output must show the rim brand list for car 25671 being
                    // requested again, since its cached answer is gone.
                    Until(() => printed.ToString().Contains("/api/getUBrandsList/?topic_id=1&kuzov_id=25671"), "the rim makers fetched again");
                }
                Assert.False(File.Exists(stale));
                // The new stamp is stored, so the start after this one would not wipe the cache
                // again.
                Assert.Equal("1506686416", PlayerPrefs.GetString("update_wheels"));
            }
            finally
            {
                // Points the game back at the shared server before stopping this one and deleting
                // its data.
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
                server.Stop();
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void TestModeSendsRequestsToTheTestAddressAndDeleteAllAsksFirst()
        {
            MainScene();
            // The log button is hidden until test mode is turned on.
            Assert.False(Find("Canvas/LogConsole/LogButton").activeSelf);
            Run("click Canvas/DevPanel/DevButton");
            Assert.True(Find("Canvas/DevPanel").GetComponent<DevPanel.DevPanel>().MenuVisible);
            Until(() => Find("Canvas/DisksPanel/DisksRoot/BrandsFrame")?.transform.childCount == 2, "rim brand buttons");
            Run("click Canvas/DevPanel/DevMenu/TestButton", "click \"Canvas/DisksPanel/DisksRoot/BrandsFrame/IndexOfButton - 0\"");
            Until(() => Find("Canvas/DisksPanel/DisksRoot/DisksFrame")?.transform.childCount > 0, "the brand's rims from the server");
            Assert.Contains("https://test.autostudio.example/api/getUWheelsList/", Text("Canvas/LogConsole/LogWindow/LogText"));
            // Test-mode answers are cached under a file name built from the test URL with the
            // scheme and punctuation dropped.
            Assert.Contains(Directory.GetFiles(CacheManagerUI.requestCachePath), f => Path.GetFileName(f).StartsWith("testautostudioexampleapigetUWheelsList"));

            Assert.True(PlayerPrefs.HasKey("saveCarJson"));
            Run("click Canvas/DevPanel/DevMenu/PlayerPrefsTools/DeleteAll", "frames 5");
            Assert.Equal(new[] { "Continue", "Cancel" }, DialogButtons());
            // Cancel, the second button, must leave saveCarJson in place. Continue, on the second
            // attempt, removes it.
            DialogClick(1);
            Assert.True(PlayerPrefs.HasKey("saveCarJson"));
            Run("click Canvas/DevPanel/DevMenu/PlayerPrefsTools/DeleteAll", "frames 5");
            DialogClick(0);
            Assert.False(PlayerPrefs.HasKey("saveCarJson"));
            Run("click Canvas/DevPanel/DevMenu/CloseButton");
            Assert.False(Find("Canvas/DevPanel/DevMenu").activeSelf);
        }
    }
}
