/*
 * Checks the car interior. It covers opening the interior from the installed body, picking a node
 * by touch, its textures and colours, and the back, drag and exit controls. It also checks the
 * interior button's link to the installed body or kit, and the input checks in InteriorNode.SetTC
 * and SetupInterior. OpenInterior installs the default body by clicks and opens its salon under
 * InteriorRoot; Marks and Mat then read the mark renderers and the node materials there. Touches
 * and drags are given in screen pixels through host commands, with frames run after each.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class InteriorTests : GameTest
    {
        public InteriorTests(ServerFixture f) : base(f) { }

        const string Panel = "Canvas/InteriorMenu/InteriorPanel", Interior = "InteriorRoot/Salon_25671(Clone)/Root";

        /// <summary>Installs the Regera body (25671, whose interior the server has) by clicks, and opens its interior.</summary>
        void OpenInterior(bool open = true)
        {
            // Brand, class, model, Yes, then the interior button. With open false the last click
            // is skipped, so another body can be installed first.
            foreach (var b in new[] { "CarsPanel/BrandsFrame/IndexOfButton - 0", "CarsPanel/ClassesFrame/IndexOfButton - 1",
                "CarsPanel/ModelsFrame/IndexOfButton - 0|0", "CarsMessageBox/Panel/ButtonYes", "InteriorButton" }.Take(open ? 5 : 4))
            {
                // Each button must be active before it is clicked, and ten frames run before each
                // click.
                Until(() => Find("Canvas/" + b)?.activeInHierarchy == true, b);
                Run("frames 10", $"click \"Canvas/{b}\"");
            }
            // With open true the salon must exist; otherwise the interior button must be shown.
            Until(() => open ? Find(Interior) != null : Find("Canvas/InteriorButton").activeSelf, "the interior or its button");
        }

        /// <summary>
        /// The renderers of all marks in the salon.
        /// </summary>
        MeshRenderer[] Marks => Find(Interior + "/Marks").GetComponentsInChildren<MeshRenderer>();
        /// <summary>
        /// The material shared by a node's renderer, named after the chosen texture and colour.
        /// </summary>
        Material Mat(string node) => Find(Interior + "/Salon/" + node).GetComponent<MeshRenderer>().sharedMaterial;

        [Fact]
        public void InteriorShowsMarksTexturesAndColoursRecolourTheNodeBackClosesDragTurnsAndExitShowsTheCar()
        {
            OpenInterior();
            // The installed car is hidden while the interior is open.
            var car = Find("CarRoot/CarContainer").transform.GetChild(0).gameObject;
            Assert.False(car.activeSelf);
            Assert.True(Find(Panel).activeInHierarchy);
            Assert.All(Marks, m => Assert.True(m.enabled && m.sharedMaterial.name == "Mark"));

            // A touch on a node hides every mark and fills the panel with that node's textures and
            // colours, marking the current texture as selected.
            Run("touch 540 406", "frames 2");
            Assert.All(Marks, m => Assert.False(m.enabled));
            var screen = HostCommands.Print(Find(Panel));
            foreach (var s in new[] { "TextureName \"Leather\"", "[image Leather_selected]", "[image Alcantara]", "[image Leather_Black]", "[image Leather_Beige]" })
                Assert.Contains(s, screen);
            Assert.True(Find(Panel + "/BackButton").activeSelf);

            // Colour button [1] of the current texture puts beige on the seats.
            Run($"click \"{Panel}/Colors/ColorButton(Clone)[1]\"");
            Assert.Equal("Leather_Beige", Mat("Seats").name);
            // Texture [1] replaces the colour buttons with its own after a frame.
            Run($"click \"{Panel}/Textures/TextureButton(Clone)[1]\"", "frames 1");
            Assert.Contains("[image Alcantara_Grey]", HostCommands.Print(Find(Panel)));
            Run($"click \"{Panel}/Colors/ColorButton(Clone)\"");
            Assert.Equal("Alcantara_Grey", Mat("Seats").name);
            // Only the chosen node changes; the dashboard keeps its material.
            Assert.Equal("Leather_Black", Mat("Dashboard").name);

            Run($"click {Panel}/BackButton", "frames 1");
            // Back removes all texture and colour buttons and shows the marks again.
            Assert.Equal(0, Find(Panel + "/Textures").transform.childCount + Find(Panel + "/Colors").transform.childCount);
            Assert.False(Find(Panel + "/BackButton").activeSelf);
            Assert.All(Marks, m => Assert.True(m.enabled));

            var cam = Find(Interior + "/CameraPivot/Camera").transform;
            // A 200-pixel drag to the right leaves the camera yaw between 340 and 350 degrees.
            Run("drag 540 900 740 900", "frames 30");
            var yaw = cam.localEulerAngles.y;
            Assert.InRange(yaw, 340f, 350f);
            Run("frames 30");
            // After 30 more frames the yaw is the same, so the turn has stopped.
            Assert.Equal(yaw, cam.localEulerAngles.y);
            Engine.FrameTime = 0.1f; // at 10 frames a second the ease-out ends at once, and never grows
            try { Run("drag 540 900 740 900", "frames 2"); yaw = cam.localEulerAngles.y; Run("frames 10"); }
            finally { Engine.FrameTime = 1f / 30; }
            Assert.Equal(yaw, cam.localEulerAngles.y);

            Run("click Canvas/InteriorMenu/ExitButton");
            // Exit shows the car and hides the interior root; opening the interior again keeps the
            // chosen seat material.
            Assert.True(car.activeSelf);
            Assert.False(Find("InteriorRoot").activeSelf);
            Run("click Canvas/InteriorButton");
            Assert.False(car.activeSelf);
            Assert.Equal("Alcantara_Grey", Mat("Seats").name);
        }

        [Fact]
        public void TheButtonFollowsTheSalonOfTheInstalledBodyOrKitAndAKitsInteriorFlagSetsTheTint()
        {
            // Stops at the interior button so that another body can be installed.
            OpenInterior(false);
            Run("send ClientMediator LoadCar 25555");
            var button = Find("Canvas/InteriorButton");
            // The download's own handler, which sets the button, runs after the car is in place, at the latest a frame later.
            Until(() => Find("CarRoot/CarContainer/25555(Clone)") != null && !button.activeSelf, "car 25555 with no interior button");

            var rc = RootContainer.RC;
            var tint = rc.carContainer.sliderTonirovo4ka;
            // A kit with an interior and a salon bundle shows the button and makes the tint slider
            // interactable, at 0.
            rc.interiorMenu.TuningInstalled(new TuningsButtonsPanel.TuningAerodynamics { interior = true, Salon = new SalonData { bundleIOS = "https://x/interior/1" } });
            Assert.True(button.activeSelf && tint.interactable);
            Assert.Equal(0, tint.value);
            // A kit without an interior hides the button and locks the tint slider at 1.
            rc.interiorMenu.TuningInstalled(new TuningsButtonsPanel.TuningAerodynamics { interior = false, Salon = new SalonData { bundleIOS = "" } });
            Assert.False(button.activeSelf || tint.interactable);
            Assert.Equal(1, tint.value);
        }

        [Fact]
        public void SetTcChecksAllBeforeChangingAndTheCustomSwitchAndAnInvalidSalonHideThePanel()
        {
            OpenInterior();
            var rc = RootContainer.RC;
            // A touch on no node leaves the marks on.
            Run("touch 540 100", "frames 2");
            Assert.All(Marks, m => Assert.True(m.enabled));
            // The dashboard's one child node counts it as an end of path: a colour covers the child too.
            Run("touch 540 1237", "frames 2", $"click \"{Panel}/Colors/ColorButton(Clone)[1]\"");
            Assert.Equal(("Leather_Beige", "Leather_Beige"), (Mat("Dashboard").name, Mat("Dashboard/Console").name));

            var seats = Find(Interior + "/Salon/Seats").GetComponent<InteriorNode>();
            var leather = seats.AvailableTextures[0].texture;
            var grey = seats.AvailableTextures[1].AvailableColors[0];
            // The first texture with a colour taken from the second texture is refused, and so is
            // a null colour.
            Assert.Throws<ArgumentException>(() => seats.SetTC(leather, grey));
            Assert.Throws<ArgumentNullException>(() => seats.SetTC(leather, null));
            // Neither refused call changed the node: there is no current texture, and the seats
            // keep their material.
            Assert.Null(seats.CurrentTexture);
            Assert.Equal("Leather_Black", Mat("Seats").name);

            var group = Find(Panel).GetComponent<CanvasGroup>();
            // The custom switch turned off makes the panel non-interactable; turned on, it
            // restores it.
            Run("toggle Canvas/InteriorMenu/CustomToggle off");
            Assert.False(group.interactable);
            Run("toggle Canvas/InteriorMenu/CustomToggle on");
            Assert.True(group.interactable);

            var salon = rc.interiorPanel.currentSalon;
            // Setting up the salon that is already shown keeps its camera active.
            rc.interiorPanel.SetupInterior(salon);
            Assert.True(Find(Interior + "/CameraPivot/Camera").activeSelf);
            // A salon with an empty bundle hides the current salon and clears installedSalon; the
            // panel locks after a frame.
            rc.interiorPanel.SetupInterior(new SalonData { bundleIOS = "" });
            Run("frames 1");
            Assert.False(group.interactable);
            Assert.False(Find("InteriorRoot/Salon_25671(Clone)").activeSelf);
            Assert.Null(rc.interiorPanel.interiorRoot.installedSalon);

            // Choosing the hidden salon again shows it with its camera; a salon asked for just before, whose download ends later, is not put over it.
            var camera = Find(Interior + "/CameraPivot/Camera");
            rc.interiorPanel.SetupInterior(salon);
            Assert.True(Find("InteriorRoot/Salon_25671(Clone)").activeSelf && camera.activeSelf);
            // A new SalonData with the same bundle starts a download, and the original salon is
            // chosen straight after it.
            rc.interiorPanel.SetupInterior(new SalonData { bundleIOS = salon.bundleIOS, udateIOS = salon.udateIOS });
            rc.interiorPanel.SetupInterior(salon);
            // The downloader holding no objects means that download has ended.
            Until(() => BundleDownloader.Single.Objects.Count == 0, "the other salon's download ends");
            Run("frames 5");
            Assert.Same(salon, rc.interiorPanel.interiorRoot.interiorObject.Salon);
            Assert.True(camera != null && camera.activeInHierarchy);
        }
    }
}
