using System.Collections.Generic;
using TouchInput = Pelvavik.TouchInput.TouchInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.iOS;
using Xunit;

namespace Game.Tests
{
    public class CameraTests : GameTest
    {
        public CameraTests(ServerFixture f) : base(f) { }

        void CarShown()
        {
            Until(() => SceneManager.GetActiveScene().name == "diskKonfig", "main scene");
            // Children under FL mean the rims are mounted.
            Until(() => GameObject.Find("FL")?.transform.childCount > 0 && Find("CarRoot/CarContainer/25671(Clone)") != null, "the saved car with its rims");
        }

        [Fact]
        public void DragOrbitsPinchZoomsWithinLimitsAndCloseUpFliesToNearestWheelAndBack()
        {
            CarShown();
            var rig = Find("camTarget").transform;
            var rot = rig.GetComponent<Rotation>();
            var cam = rot.Camera;
            Run("frames 300"); // the start's auto-turn has caught up
            var yaw = rig.eulerAngles.y;
            // A 300-pixel sideways drag must turn the rig 60 to 180 degrees; DeltaAngle counts
            // across 360, so 350 to 10 is 20.
            Run("drag 200 1500 500 1500 10", "frames 60");
            Assert.InRange(Mathf.DeltaAngle(yaw, rig.eulerAngles.y), 60, 180);
            Assert.InRange(rig.eulerAngles.x, 1, 46);

            Assert.Equal(0.3f, rot.zoomSens);
            Run("pinch 200 300 10");
            Assert.Equal(30, cam.fieldOfView, 1);
            Run("pinch 200 900 10");
            // Exact values show the field of view stops at 15 when zoomed in and at 80 when zoomed
            // out.
            Assert.Equal(15, cam.fieldOfView);
            Run("pinch 900 200 10");
            Assert.Equal(80, cam.fieldOfView);

            Vector3 pos = rig.position, camPos = cam.transform.localPosition;
            Run("toggle Canvas/CloseUpToggle on", "frames 60");
            var wheel = rot.nearestWheel.transform;
            Assert.Contains(wheel.name, new[] { "FL", "FR", "BL", "BR" });
            // The rig sits one unit against the wheel's right and 0.3 behind its forward, to
            // within 0.02.
            Assert.True(Vector3.Distance(wheel.position - wheel.right - 0.3f * wheel.forward, rig.position) < 0.02f);
            Assert.True(cam.transform.localPosition.magnitude < 0.02f);
            Assert.Equal(60, cam.fieldOfView, 1);
            Run("toggle Canvas/CloseUpToggle off", "frames 30");
            // Leaving the close-up puts the rig, camera and field of view back where they were.
            Assert.True(Vector3.Distance(pos, rig.position) < 0.05f && Vector3.Distance(camPos, cam.transform.localPosition) < 0.1f);
            Assert.Equal(80, cam.fieldOfView, 1);
        }

        [Fact]
        public void TouchInputReportsTapDragPinchAndSpaceWithMouseAsPinch()
        {
            CarShown();
            var input = TouchInput.Instance;
            var seen = new List<string>();
            input.OnTap += e => seen.Add("tap");
            input.OnDrag += e => seen.Add("drag " + e.phase);
            input.OnPinch += e => seen.Add(e.data.Distance > 0 ? "spread" : "close");
            Run("touch 200 200");
            // A touch without movement still opens and ends a drag around the tap.
            Assert.Equal(new[] { "drag Begin", "tap", "drag End" }, seen);
            seen.Clear();
            Run("drag 200 200 400 200 3");
            // Three steps give two Proceed events between Begin and End.
            Assert.Equal(new[] { "drag Begin", "drag Proceed", "drag Proceed", "drag End" }, seen);
            seen.Clear();
            Run("pinch 200 400 3");
            Assert.Equal(new[] { "spread", "spread", "spread" }, seen);
            seen.Clear();
            // With Space held, a mouse drag is read as a pinch; one frame lets the key register
            // first.
            Input.Press(KeyCode.Space);
            Run("frames 1", "drag 400 800 200 600 3");
            Input.Release(KeyCode.Space);
            Assert.Equal(new[] { "spread", "spread" }, seen);
        }

        [Fact]
        public void OpenArFromNativeAppPlacesCarByTapResizesBySliderAndMovesByDrag()
        {
            CarShown();
            GameObject car = Find("CarRoot"), ui = Find("Canvas");
            var ad = car.GetComponent<EnableAd>();
            Run("send ClientMediator OpenAr 25671");
            Assert.True(ad.isEnabled);
            Assert.Same(Find("ArCamera").GetComponent<Camera>(), Camera.main);
            Assert.Equal((false, false, 0f), (Find("Scene").activeSelf, Find("CarRoot/CarContainer").activeSelf, ui.GetComponent<CanvasGroup>().alpha));

            Run("frames 3");
            var cross = GameObject.Find("crosshair");
            var floor = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
            Assert.True(cross.activeSelf && Find("OverlayCanvas/FingerTapIcon").activeSelf);
            // The crosshair lies on the floor and on the screen-centre ray: the cross product with
            // the unit direction is the distance from that ray.
            Assert.True(Mathf.Abs(cross.transform.position.y) < 0.01f && Vector3.Cross(floor.direction, cross.transform.position - floor.origin).magnitude < 0.01f);

            var at = cross.transform.position;
            Run("touch 540 960");
            // Unity's == makes a destroyed crosshair equal null.
            Assert.True(ad.isPlacedCar && Find("CarRoot/CarContainer").activeSelf && cross == null);
            Assert.Equal(at, car.transform.position);
            // The scale grows with distance from the camera, e.g. 3 units gives 0.05 + 0.95 * 3 /
            // 6 = 0.525.
            var scale = 0.05f + 0.95f * Vector3.Distance(Camera.main.transform.position, at) / 6;
            Assert.Equal(scale, car.transform.localScale.x, 3);
            Assert.Equal(scale, Find("OverlayCanvas/ArSizePanel/SliderArSize").GetComponent<Slider>().value, 3);
            Assert.NotNull(Find("Canvas/TwoFingersRotate(Clone)"));
            Assert.Equal(1, PlayerPrefs.GetInt("RunCount"));

            Run("slider OverlayCanvas/ArSizePanel/SliderArSize 0.25", "frames 1");
            Assert.Equal(Vector3.one * 0.25f, car.transform.localScale);
            var wheel = Find("CarRoot/Disks/FL").transform;
            Assert.Equal(0.25f * wheel.localScale.x, wheel.lossyScale.x, 3); // the wheels are scaled with the car
            // A scale of 0.25 reads as 1 to 1 / 0.25, shown "1:4.0".
            Assert.Equal("1:4.0", Find("OverlayCanvas/ArSizePanel/SizeText").GetComponent<Text>().text);

            Run("drag 300 700 700 600 10");
            var ray = Camera.main.ScreenPointToRay(new Vector3(660, 610)); // the last point held down
            // The car sits where the ray meets the floor at y = 0, at distance -origin.y /
            // direction.y.
            Assert.True(Vector3.Distance(ray.GetPoint(-ray.origin.y / ray.direction.y), car.transform.position) < 0.01f);

            var yaw = car.transform.eulerAngles.y;
            Run("twist 45");
            // A 45-degree twist turns the car 5.625 degrees the other way.
            Assert.Equal(-45 * 0.125f, Mathf.DeltaAngle(yaw, car.transform.eulerAngles.y), 2);

            Run("frames 150");
            // The two-finger hint is gone after 150 frames.
            Assert.Null(Find("Canvas/TwoFingersRotate(Clone)"));
            Run("click OverlayCanvas/BackAr");
            Assert.Equal((false, true, true, 1f), (ad.isEnabled, Find("Scene").activeSelf, Find("camTarget/Main Camera").activeSelf, ui.GetComponent<CanvasGroup>().alpha));
            Assert.False(Find("InteriorRoot").activeSelf); // the salon view and its camera stay off in the car view
            Assert.Equal((Vector3.zero, Vector3.one), (car.transform.position, car.transform.localScale));

            // OpenAr is sent at once after the restart, during the load screen.
            Run("restart", "send ClientMediator OpenAr 25671");
            Until(() => Find("CarRoot")?.GetComponent<EnableAd>().isEnabled == true, "AR view asked for during the load screen");
            Assert.NotNull(Find("CarRoot/CarContainer/25671(Clone)"));
        }
    }
}
