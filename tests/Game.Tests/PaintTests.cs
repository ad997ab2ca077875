/*
 * Checks car-body and rim painting on the saved car 25671: the colour and mode a panel sets, how
 * modes cycle, which wheel parts a pick reaches and how paint is saved to PlayerPrefs and restored
 * after a restart. Body and RimParts gather the painted renderers and the classified rim parts,
 * and Look and RimLooks reduce them to a "material #RRGGBBAA" text that asserts compare. Ready
 * waits until the car and its four rims are fully built, and each test and each restart starts
 * with it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class PaintTests : GameTest
    {
        public PaintTests(ServerFixture f) : base(f) { }

        const string Car = "Canvas/CarPaintPanel/", Rim = "Canvas/DiskPaintPanel/";

        /// <summary>
        /// Only renderers whose names start with "c-paint" count as body paint; with no car
        /// container the result is an empty array, so Until can keep polling.
        /// </summary>
        static Renderer[] Body() => Find("CarRoot/CarContainer")?.GetComponentsInChildren<Renderer>().Where(r => r.name.StartsWith("c-paint")).ToArray() ?? new Renderer[0];
        static DiskPart[] RimParts() => Find("CarRoot/Disks")?.GetComponentsInChildren<DiskPart>().Where(p => p.Part != DiskPart.DiskPartEnum.Unknown).ToArray() ?? new DiskPart[0];
        static string Hex(Color c) => "#" + ColorUtility.ToHtmlStringRGBA(c);
        /// <summary>
        /// Unity names a material copy with a " (Instance)" suffix, which is removed so a copy
        /// compares equal to its source name.
        /// </summary>
        static string Look(Renderer r) => r.sharedMaterial.name.Replace(" (Instance)", "") + " " + Hex(r.sharedMaterial.color);
        /// <summary>Each wheel part's material and colour, by wheel and part name.</summary>
        static Dictionary<string, string> RimLooks() => RimParts().ToDictionary(p => p.transform.parent.parent.name + "/" + p.name, p => Look(p.GetComponent<Renderer>()));
        static string Mode() => Find(Car + "ModeName").GetComponent<LangString>().text;

        /// <summary>
        /// Twenty-eight classified parts means seven per wheel on four wheels, and four Windows
        /// means one per wheel.
        /// </summary>
        static void Ready() => Until(() => Body().Length == 5 && Find("CarRoot/CarContainer").transform.GetChild(0).name == "25671(Clone)"
            && RimParts().Length == 28 && RimParts().Count(p => p.name == "Window") == 4, "the saved car with its rims");

        [Fact]
        public void BodyColourShowsOnEveryPaintPartSecondColourOnChameleonAndARestartBringsThemBack()
        {
            Ready();
            Run("click Canvas/CarPaintButton", $"color {Car}FirstColorPicker #2040C0");
            Assert.All(Body(), r => Assert.Equal("Matte #2040C0FF", Look(r)));
            Run($"click {Car}ModePlus", $"click {Car}ModePlus", $"click {Car}ColorButtons/SecondColorButton", $"color {Car}SecondColorPicker #00FF00");
            Assert.All(Body(), r => Assert.Equal("Chameleon #2040C0FF", Look(r)));
            // The chameleon's second colour goes to the "_Color_2" property, not to the main
            // colour.
            Assert.Equal("#00FF00FF", Hex(Body()[0].sharedMaterial.GetColor("_Color_2")));
            Run($"color {Car}Glass/GlassColorPicker #FF000080");
            // The glass colour goes to a separate glass material, and the body keeps its chameleon
            // look.
            Assert.Equal("#FF000080", Hex(RootContainer.RC.carContainer.matToneGlass.color));
            Assert.All(Body(), r => Assert.Equal("Chameleon #2040C0FF", Look(r)));

            Run("frames 2", "restart");
            Ready();
            Assert.All(Body(), r => Assert.Equal("Chameleon #2040C0FF", Look(r)));
            Assert.Equal(LanguagesManager.GetString("#_Chameleon"), Mode());
            Run("click Canvas/CarPaintButton");
            // After a restart the first picker shows the saved colour again, as seen in the
            // panel's printed dump.
            Assert.Contains("FirstColorPicker [colour #2040C0FF]", HostCommands.Print(Find("Canvas/CarPaintPanel")));
        }

        [Fact]
        public void ModeStepsFollowTheLabelsAndWrapBothWays()
        {
            Ready();
            Run("click Canvas/CarPaintButton", $"click {Car}Textures/carbon");
            Assert.Equal(LanguagesManager.GetString("#_Matte"), Mode());
            var steps = new List<string>();
            for (var i = 0; i < 7; i++)
            {
                Run($"click {Car}ModePlus");
                Assert.Equal("carbon", Body()[0].sharedMaterial.mainTexture.name);
                steps.Add(Body()[0].sharedMaterial.name + " " + Mode() + (Find(Car + "ColorButtons/SecondColorButton").activeSelf ? " 2" : ""));
            }
            // The "#_" keys are replaced by their localized strings; only Chameleon shows the
            // second colour button, and the seventh step wraps from Gloss back to Matte.
            Assert.Equal(new[] { "Metal #_metallic", "Chameleon #_Chameleon 2", "Chrome #_Crome", "ChromeMatte #_CromeMatte", "Carbon #_Carbon", "Gloss #_Glosy", "Matte #_Matte" }
                .Select(s => System.Text.RegularExpressions.Regex.Replace(s, "#_\\w+", k => LanguagesManager.GetString(k.Value))), steps);
            // Going down twice from Matte passes Gloss and lands on Carbon, so ModeMinus wraps the
            // same cycle backwards.
            Run($"click {Car}ModeMinus", $"click {Car}ModeMinus");
            Assert.All(Body(), r => Assert.Equal("Carbon", r.sharedMaterial.name));
            Assert.Equal(LanguagesManager.GetString("#_Carbon"), Mode());
            Run($"click {Car}Textures/NoTexture");
            Assert.Null(Body()[0].sharedMaterial.mainTexture);
        }

        [Fact]
        public void FirstPicksOnWindowAndLipPaintThosePartsOfAllFourWheelsRestartBringsThemBackResetRestoresTheRim()
        {
            Ready();
            var before = RimLooks();
            // Expected looks: every Lip takes the given look, every Window takes the matte blue,
            // and all other parts keep their start look.
            Dictionary<string, string> Painted(string lip) => before.ToDictionary(kv => kv.Key, kv => kv.Key.EndsWith("/Lip") ? lip : kv.Key.EndsWith("/Window") ? "Matte #0080FFFF" : kv.Value);
            Run("click Canvas/DiskPaintButton", $"click {Rim}Parts/Window", $"color {Rim}DiskColorPicker #0080FF",
                $"click {Rim}Parts/Lip", $"click {Rim}GlossyButton", $"color {Rim}DiskColorPicker #FF8000");
            Assert.Equal(Painted("Glossy #FF8000FF"), RimLooks());
            // Matte applies only to the selected part, the Lip, shown by its "PartSelected"
            // sprite, while the Window keeps its paint.
            Run($"click {Rim}MatteButton");
            Assert.Equal("PartSelected", Find(Rim + "Parts/Lip").GetComponent<Image>().sprite.name);
            Assert.Equal("PartNormal", Find(Rim + "Parts/Window").GetComponent<Image>().sprite.name);
            var painted = Painted("Matte #FF8000FF");
            // Exactly the four Lips take the matte orange, so the pick reached every wheel.
            Assert.Equal(4, painted.Count(kv => kv.Value == "Matte #FF8000FF"));
            Assert.Equal(painted, RimLooks());

            Run("frames 2", "restart");
            Ready();
            // Rim paint is put back after the rims are rebuilt, so the test waits for the four
            // matte orange Lips.
            Until(() => RimParts().Length == 28 && RimLooks().Count(kv => kv.Value == "Matte #FF8000FF") == 4, "the saved rim paint");
            Assert.Equal(painted, RimLooks());
            // A new colour on one part keeps the other parts' restored paint in the saved set.
            Run("click Canvas/DiskPaintButton", $"click {Rim}Parts/Window", $"color {Rim}DiskColorPicker #00FF00");
            // The Lip's restored paint stays in the saved JSON after the Window is repainted: part
            // 3 with mode 3, Matte, and #FF8000FF packed into a signed int.
            Assert.Contains("{\"part\":3,\"color\":-8388353,\"mode\":3}", PlayerPrefs.GetString("savedDiskPaint"));

            Run($"click {Rim}ResetButton");
            // Reset brings back each part's own material and deletes the saved key.
            Until(() => RimParts().Length == 28 && RimLooks().All(kv => before[kv.Key] == kv.Value), "the rim's own materials");
            Assert.False(PlayerPrefs.HasKey("savedDiskPaint"));
        }

        [Fact]
        public void PartsAreKnownByNamePrefixAndButtonsShowOnlyTheRimsParts()
        {
            Ready();
            var dpc = RootContainer.RC.painterController;
            Run("click Canvas/DiskPaintButton");

            var rim = new GameObject("rim");
            // Names are matched by prefix: "Lip_outer" and "Lip2" become Lip, "Window" and
            // "Spoke_Insert" match their parts, and "Brakes_caliper" and "bolt" match none, which
            // gives four parts in all.
            foreach (var n in new[] { "Lip_outer", "Lip2", "Window", "Spoke_Insert", "Brakes_caliper", "bolt" })
            {
                var part = new GameObject(n);
                part.transform.SetParent(rim.transform);
                part.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            }
            Assert.True(dpc.InstallDisk(rim, false));
            var parts = dpc.Painters.Last().MyParts;
            Assert.Equal(new[] { "Lip_outer", "Lip2" }, parts[DiskPart.DiskPartEnum.Lip].Select(p => p.name));
            Assert.Single(parts[DiskPart.DiskPartEnum.Window]);
            Assert.Single(parts[DiskPart.DiskPartEnum.Spoke_Insert]);
            Assert.Empty(parts[DiskPart.DiskPartEnum.Spoke_Face]);
            Assert.Equal(4, parts.Values.Sum(l => l.Count));
            // Once the built rim is installed, only the Lip and Window buttons are active.
            Assert.Equal(new[] { "Lip", "Window" }, Find(Rim + "Parts").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        }

        [Fact]
        public void PaintIsSavedAsPackedRgbaWithModeNumbersAlsoAfterTheInstalledRimsCardWasOpened()
        {
            Ready();
            Run("click Canvas/CarPaintButton", $"color {Car}FirstColorPicker #2040C0", $"click {Car}ModeMinus",
                "click Canvas/DiskPaintButton", $"click {Rim}Parts/Spoke_Face", $"color {Rim}DiskColorPicker #FF8000", $"click {Rim}ChromeButton");
            // The second click closes the card opened by the first, and the Lip is then set to
            // Matte.
            Run("click Canvas/Settings/CurrentDiskButton", "click Canvas/Settings/CurrentDiskButton", $"click {Rim}Parts/Lip", $"click {Rim}MatteButton", "frames 1");
            // #2040C0 with full alpha is saved as one int, 0x2040C0FF.
            Assert.Equal(0x2040C0FF, PlayerPrefs.GetInt("saveColorRGBA"));
            // One step down from Matte is Gloss, so the saved mode is Glossy.
            Assert.Equal((int)PaintMode.Glossy, PlayerPrefs.GetInt("saveColorMode"));
            // A mode picked for a part with no colour yet is saved with the part's own colour (#F2F2F2).
            Assert.Equal("{\"diskId\":0,\"paints\":[{\"part\":6,\"color\":-8388353,\"mode\":1},{\"part\":3,\"color\":-218959105,\"mode\":3}]}",
                PlayerPrefs.GetString("savedDiskPaint"));
        }
    }
}
