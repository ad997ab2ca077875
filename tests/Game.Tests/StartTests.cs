/*
 * Drives the game from launch to its main scene and checks what a player sees on the way: the
 * start logo and load percentage, the switch to the diskKonfig scene, the default car with rims on
 * each wheel, and the rim and car brand buttons. A second case checks that a car asked for during
 * loading is kept in PlayerPrefs under NeedToLoadCarId and is installed once the main scene is up.
 */
using System.Linq;
using Client;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        public StartTests(ServerFixture f) : base(f) { }

        [Fact]
        public void LogoFadesLoadScreenCountsAndMainSceneShowsDefaultCarRimsAndBrands()
        {
            var logo = Find("Canvas/StartLogoImage").GetComponent<Image>();
            var loading = Find("Canvas/LoadScene").GetComponent<Text>();
            Run("frames 30");
            Assert.Equal(1, logo.color.a);
            // The pattern accepts one or two digits from 1 to 99, so after 30 frames loading has
            // begun but has not yet reached 100%.
            Assert.Matches(@"^Loading [1-9]\d?%$", loading.text);
            Until(() => logo.color.a < 0.5f, "logo fading");
            Until(() => SceneManager.GetActiveScene().name == "diskKonfig", "main scene");
            // Unity's overloaded == reports a destroyed object as null, so this passes only once
            // the logo has been removed with the start scene.
            Assert.True(logo == null);

            var container = Find("CarRoot/CarContainer").transform;
            Until(() => container.childCount == 1 && container.GetChild(0).name == "25671(Clone)", "the saved default car from the server");
            foreach (var wheel in new[] { "FL", "FR", "BL", "BR" })
                Until(() => GameObject.Find(wheel)?.transform.Cast<Transform>().Any(t => t.name.StartsWith("disk")) == true, "rim on " + wheel);
            Until(() => Find("Canvas/DisksPanel/DisksRoot/BrandsFrame")?.transform.childCount == 2, "rim brand buttons");
            Until(() => Find("Canvas/CarsPanel/BrandsFrame")?.transform.childCount == 2, "car brand buttons");
            var screen = HostCommands.Print();
            Assert.Contains("[image Nordstern]", screen);
            Assert.Contains("[image Aurora]", screen);
            Assert.Contains("[image Vortex Wheels]", screen);
            Assert.Contains("[image Kessel Forged]", screen);
        }

        [Fact]
        public void CarAskedForWhileLoadingIsStoredThenLoadedInTheMainScene()
        {
            Run("send ClientMediator LoadCar 25555");
            Assert.Equal("25555", PlayerPrefs.GetString("NeedToLoadCarId"));
            Until(() => SceneManager.GetActiveScene().name == "diskKonfig", "main scene");
            var container = Find("CarRoot/CarContainer").transform;
            Until(() => container.childCount == 1 && container.GetChild(0).name == "25555(Clone)", "car 25555 installed");
        }
    }
}
