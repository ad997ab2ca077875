/*
 * Checks the wheel setup panel on the default car 25671. The sliders change wheel offset, camber,
 * ride height and window tint, and the settings survive a restart. The door, spoiler and all-parts
 * buttons open and close their animators. The offset and ride-height limits follow the car root's
 * scale. The combined offset slider applies only while its toggle is on. Stepped wheel spinning
 * moves the grid and raises the spoiler, and stopping restores the pose. The constructor waits for
 * the car to stand on its wheels, so every test starts from that state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class WheelSetupTests : GameTest
    {
        public WheelSetupTests(ServerFixture f) : base(f)
        {
            // The car object, a rim on the front-left wheel, and that wheel above 0.3 in y
            // together mean the car is fully placed; 3000 is this wait's limit.
            Until(() => Find("CarRoot/CarContainer/25671(Clone)") != null && Find("CarRoot/Disks/FL/diskFL0") != null && Wheel("FL").position.y > 0.3f, "car on its wheels", 3000);
        }

        const string S = "Canvas/Settings/", Car = "CarRoot/CarContainer/25671(Clone)/";
        static Transform Wheel(string w) => Find("CarRoot/Disks/" + w).transform;
        /// <summary>
        /// Reads the State of the Animator on a named pivot under the car's body, which the tests
        /// compare with UP or DOWN.
        /// </summary>
        static string State(string pivot) => Find(Car + "Body/" + pivot).GetComponent<Animator>().State;

        [Fact]
        public void SlidersMoveTiltLowerAndTintThenSurviveARestartAndTheCarsPartsOpenAndClose()
        {
            Run($"slider {S}SliderViletFront 0.04", $"slider {S}SliderRazval 5", $"slider {S}SliderPosadka 0.05", $"slider {S}SliderTonirovka 0.6", "frames 2");
            // Front offset 0.04 moves the front wheels out from ±0.8 to ±0.84. The rear wheels
            // stay at ±0.8 because the back slider was left at 0.
            Assert.Equal(-0.84f, Wheel("FL").position.x, 3);
            Assert.Equal(0.84f, Wheel("FR").position.x, 3);
            Assert.Equal(-0.8f, Wheel("BL").position.x, 3);
            // Camber 5 tilts the front-left wheel by -5 degrees, which eulerAngles reports as 355.
            Assert.Equal(355f, Wheel("FL").eulerAngles.z, 2);
            Assert.Equal(-0.05f, Find(Car + "Body").transform.localPosition.y, 3);
            // Moving the sliders also changes this part's z scale to 0.89.
            Assert.Equal(0.89f, Find(Car + "Wheels/brake_FL/stoyka_FL").transform.localScale.z, 3);
            Assert.Equal(0.6f, Find(Car + "Body/tone-glass").GetComponent<Renderer>().sharedMaterial.color.a, 3);
            // Reset puts ride height back to 0. The slider is then set to 0.03 so the restart
            // below has a nonzero value to restore.
            Run($"click {S}ResetPosadkaButton", "frames 1");
            Assert.Equal(0f, Find(Car + "Body").transform.localPosition.y, 3);
            Run($"slider {S}SliderPosadka 0.03", "frames 1");

            // Each button is pressed twice. The first press must put all its pivots in UP and the
            // second back in DOWN.
            foreach (var (button, pivots) in new[] { ("DoorsButton", new[] { "DoorsPivot", "HoodPivot" }), ("SpoilerButton", new[] { "SPOILER_ANIMATION" }), ("AllButton", new[] { "AllPivot" }) })
                foreach (var state in new[] { "UP", "DOWN" })
                {
                    Run("click Canvas/CarControls/" + button);
                    Assert.All(pivots, p => Assert.Equal(state, State(p)));
                }

            Run("restart");
            Until(() => Find("CarRoot/CarContainer/25671(Clone)") != null && Wheel("FL").position.x < -0.83f, "saved offset on the car again", 3000);
            // After the restart the sliders read back front 0.04, back 0, camber 5 and ride height
            // 0.03, matching what was set before.
            Assert.Equal(new[] { 0.04f, 0f, 5f, 0.03f }, new[] { "SliderViletFront", "SliderViletBack", "SliderRazval", "SliderPosadka" }
                .Select(n => HostCommands.Get<Slider>(S + n).value));
            Assert.Equal(355f, Wheel("FL").eulerAngles.z, 2);
        }

        [Fact]
        public void OffsetAndRideHeightLimitsFollowTheContainerScale()
        {
            // Doubling the car root's scale must change the slider limits to the values asserted
            // below.
            Find("CarRoot").transform.localScale = Vector3.one * 2;
            Run("frames 1");
            foreach (var n in new[] { "SliderViletFront", "SliderViletBack" })
            {
                Assert.Equal(-0.04f, HostCommands.Get<Slider>(S + n).minValue, 4);
                Assert.Equal(0.16f, HostCommands.Get<Slider>(S + n).maxValue, 4);
            }
            Assert.Equal(-2f / 9, HostCommands.Get<Slider>(S + "SliderPosadka").minValue, 4);
            Assert.Equal(0.1f, HostCommands.Get<Slider>(S + "SliderPosadka").maxValue, 4);
        }

        [Fact]
        public void AllSliderMovesFrontAndBackOnlyWhileToggledAndBackSliderOnlyTheRearWheels()
        {
            Run($"slider {S}SliderViletAll 0.05", $"slider {S}SliderViletBack 0.03", "frames 1");
            // Without the toggle, the all slider moves nothing: the front wheels stay at ±0.8. The
            // back slider moves only the rear wheels, to ±0.83.
            Assert.Equal(new[] { -0.8f, 0.8f, -0.83f, 0.83f }, new[] { "FL", "FR", "BL", "BR" }.Select(w => (float)System.Math.Round(Wheel(w).position.x, 3)));
            Run($"toggle {S}ToggleViletAll on", "frames 1");
            // Turning the toggle on copies 0.05 into both the front and back sliders, moving all
            // four wheels to ±0.85. The value is also saved as saveViletAll.
            Assert.Equal(new[] { 0.05f, 0.05f }, new[] { "SliderViletFront", "SliderViletBack" }.Select(n => HostCommands.Get<Slider>(S + n).value));
            Assert.Equal(new[] { -0.85f, 0.85f, -0.85f, 0.85f }, new[] { "FL", "FR", "BL", "BR" }.Select(w => (float)System.Math.Round(Wheel(w).position.x, 3)));
            Assert.Equal(0.05f, PlayerPrefs.GetFloat("saveViletAll"));

            // A scene whose combine toggle is on from the start keeps the saved front and back offsets.
            Run($"toggle {S}ToggleViletAll off", $"slider {S}SliderViletFront 0.02", $"slider {S}SliderViletBack 0.03", "frames 1");
            // Forces the toggle on as soon as the scene with build index 1 loads, before its saved
            // values are applied. The handler is removed in finally so it cannot affect other
            // tests.
            System.Action<Scene, LoadSceneMode> on = (s, m) => { if (s.buildIndex == 1) HostCommands.Get<Toggle>(S + "ToggleViletAll").isOn = true; };
            SceneManager.sceneLoaded += on;
            try { Run("restart"); Until(() => Find(Car + "Body") != null && Wheel("FL").position.y > 0.3f, "car on its wheels again"); }
            finally { SceneManager.sceneLoaded -= on; }
            Run("frames 2");
            Assert.Equal(new[] { 0.02f, 0.03f }, new[] { "SliderViletFront", "SliderViletBack" }.Select(n => HostCommands.Get<Slider>(S + n).value));
            // Front 0.02 and back 0.03 keep the left wheels at -0.82 and -0.83 instead of taking
            // the combined value.
            Assert.Equal(new[] { -0.82f, -0.83f }, new[] { "FL", "BL" }.Select(w => (float)System.Math.Round(Wheel(w).position.x, 3)));
        }

        [Fact]
        public void SpinStepsSlowThenFastMovingTheGridAndRaisingTheSpoilerAndStopRestoresThePose()
        {
            var fl = Wheel("FL");
            var grid = Find("Grid").transform;
            var pose = fl.rotation;
            // Each press of the rotate button raises the spin one step. Per frame, the first step
            // turns the wheel 5 degrees and moves the grid 0.025 back with the spoiler down. The
            // second step turns 10 degrees and moves 0.05 with the spoiler raised. Two frames
            // double both amounts.
            foreach (var (degrees, metres, spoiler) in new[] { (5f, 0.025f, "DOWN"), (10f, 0.05f, "UP") })
            {
                Run($"click {S}RotateButton");
                // Camber cannot be changed while the wheels spin.
                Assert.False(HostCommands.Get<Slider>(S + "SliderRazval").interactable);
                Quaternion r = fl.rotation; float z = grid.localPosition.z;
                Run("frames 2");
                Assert.Equal(2 * degrees, Quaternion.Angle(r, fl.rotation), 2);
                Assert.Equal(-2 * metres, grid.localPosition.z - z, 4);
                Assert.Equal(spoiler, State("SPOILER_ANIMATION"));
            }
            Run($"click {S}StopButton", "frames 2");
            var stopped = grid.localPosition.z;
            Run("frames 2");
            // Two more frames leave the grid where it stopped, so the movement has really ended.
            Assert.Equal(stopped, grid.localPosition.z);
            Assert.Equal(0f, Quaternion.Angle(pose, fl.rotation), 2);
            Assert.Equal("DOWN", State("SPOILER_ANIMATION"));
            Assert.True(HostCommands.Get<Slider>(S + "SliderRazval").interactable);
        }
    }
}
