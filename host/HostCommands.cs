// The host's typed commands: they stand in for a finger, a keyboard and the native app around the game.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Turns typed command lines into actions on the running game: each line is split into words,
/// objects are looked up by slash path among the engine's roots, and the change is applied before
/// the engine runs frames. UI commands set components directly, while keys and touches go to Input
/// and the event system one frame at a time. Start has to run before Run is first called, and
/// restart calls it again. Commands that change state run at least one frame afterwards. Failures
/// from Find, Get or parsing are thrown to the caller, and other failures are written as lines that
/// start with "!".
/// </summary>
public class HostCommands
{
    /// <summary>
    /// The help command prints this text unchanged, so a command added to the switch in Run also
    /// needs a line here.
    /// </summary>
    public const string Help =
@"frames N            run N frames (a frame is 1/30 s)
wait PATH [N]       run frames until the object at PATH is active (at most N frames, 600 by default)
print [PATH]        print the active objects (under PATH) with their texts, values, material colours, animator states and transforms
click PATH          click the button at PATH (any other object there gets a finger's tap)
slider PATH VALUE   set the slider at PATH
toggle PATH on|off  set the toggle at PATH
input PATH TEXT     type TEXT into the input field at PATH and end the edit
dropdown PATH N     choose option N (from 0) of the dropdown at PATH
color PATH #RRGGBB  pick a colour in the colour picker at PATH
key KEY             press and release a key (KeyCode name, e.g. F9, Space)
touch X Y           tap the screen at pixel X Y
drag X1 Y1 X2 Y2 [N]  drag one finger from X1 Y1 to X2 Y2 over N frames (10 by default)
pinch D1 D2 [N]     two fingers around the screen centre, from distance D1 to D2 over N frames
twist DEGREES [N]   two fingers turning DEGREES (anticlockwise) around the screen centre over N frames
send OBJECT METHOD [ARG]  send a message to an object, as the native app does
restart             quit and start the game again (PlayerPrefs and the disk cache stay)
help                this list";

    /// <summary>
    /// Destination for print output, help and every "!" message; Program passes Console.Out.
    /// </summary>
    readonly TextWriter output;
    /// <summary>
    /// Static, so it outlasts any one HostCommands instance: scenes are registered once per
    /// process, and every later Start takes the static-reset branch.
    /// </summary>
    static bool registered;

    public HostCommands(TextWriter output) { this.output = output; }

    /// <summary>Registers the scenes once, loads scene 0 and runs its first frame. A start after the first
    /// clears the game's static fields and runs their type initialisers again, as a new process would.</summary>
    public void Start()
    {
        Engine.Reset();
        // Later starts walk every type in the assembly that holds RootContainer, skipping open
        // generic types, whose static fields cannot be read or set without type arguments.
        if (!registered) { GameScenes.Register(); registered = true; }
        else foreach (var t in typeof(RootContainer).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            // Each static field that is neither const nor readonly goes back to its default: a
            // zero-filled value for structs, null for references. Const and readonly fields are
            // not touched by this loop.
            foreach (var f in t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            // Types without a static constructor have no initialiser to run again.
            if (t.TypeInitializer == null) continue;
            // The dynamic method belongs to t and skips visibility checks, so its IL may call the
            // private static constructor directly.
            var init = new System.Reflection.Emit.DynamicMethod("init", null, Type.EmptyTypes, t, true); // reflection would not run it twice
            var il = init.GetILGenerator();
            // The body is a single call to the type initialiser followed by a return.
            il.Emit(System.Reflection.Emit.OpCodes.Call, t.TypeInitializer); il.Emit(System.Reflection.Emit.OpCodes.Ret);
            init.Invoke(null, null);
        }
        // Prefs are reloaded rather than cleared, so saved values carry over a restart.
        PlayerPrefs.Reload();
        SceneManager.LoadNow(0);
        // One frame runs after the load, so the first typed command meets a started scene.
        Engine.RunFrame();
    }

    /// <summary>
    /// Word 0 selects the case. A missing required word makes a[...] throw, and Program reports
    /// that as "! " plus the message. Blank lines and lines whose first word starts with "#" do
    /// nothing, which lets command scripts hold comments.
    /// </summary>
    public void Run(string line)
    {
        var a = Split(line);
        if (a.Length == 0 || a[0].StartsWith("#")) return;
        switch (a[0])
        {
            // With no count, frames runs a single frame.
            case "frames": Engine.Run(Int(a, 1, 1)); break;
            case "wait":
                // Find is called with required false, so a path that does not exist yet is polled
                // instead of throwing. The "! not active" line appears only when RunUntil reports
                // false within the limit, which is 600 frames by default.
                if (!Engine.RunUntil(() => Find(a[1], false)?.activeInHierarchy == true, Int(a, 2, 600))) output.WriteLine("! not active: " + a[1]);
                break;
            // Without a path, print covers every root. With a path it prints only that object's
            // subtree, and Find throws if the path does not exist.
            case "print": output.Write(Print(a.Length > 1 ? Find(a[1]) : null)); break;
            case "click":
                var b = Find(a[1]).GetComponent<Button>();
                // A Button is pressed, and any other object gets an event-system tap. If either
                // call returns false, "! not clickable" is written. One frame then runs whatever
                // the click set off.
                if (!(b != null ? b.Press() : UnityEngine.EventSystems.EventSystem.Tap(Find(a[1])))) output.WriteLine("! not clickable: " + a[1]);
                Engine.RunFrame(); break;
            // Numbers are parsed with the invariant culture, so "0.5" is accepted and "0,5"
            // throws.
            case "slider": Get<Slider>(a[1]).value = Float(a[2]); Engine.RunFrame(); break;
            // Any word other than "on" turns the toggle off; for example "toggle X yes" sets isOn
            // to false.
            case "toggle": Get<Toggle>(a[1]).isOn = a[2] == "on"; Engine.RunFrame(); break;
            case "input":
                var f = Get<InputField>(a[1]);
                // Split leaves the rest of the line in a[2], so text with spaces needs no quotes.
                // With no text, an empty string is typed.
                f.Type(a.Length > 2 ? a[2] : "");
                Engine.RunFrame(); break;
            // If N is missing, option 0 is chosen.
            case "dropdown": Get<Dropdown>(a[1]).value = Int(a, 2, 0); Engine.RunFrame(); break;
            case "color":
                // Strings that Unity's HTML colour parser rejects are thrown, so Program prints
                // them.
                if (!ColorUtility.TryParseHtmlString(a[2], out var col)) throw new ArgumentException("not a colour: " + a[2]);
                Get<uCPf.ColorPicker>(a[1]).color = col; Engine.RunFrame(); break;
            case "key":
                // KeyCode names are parsed ignoring case, so "space" works, and an unknown name
                // throws. Press and release each get a frame of their own, so code that polls
                // key-down and key-up sees each of them once.
                var k = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
                Input.Press(k); Engine.RunFrame(); Input.Release(k); Engine.RunFrame(); break;
            // A tap is a one-frame drag to the same point: Began on the first frame and Ended on
            // the next.
            case "touch": Touch(new Vector2(Float(a[1]), Float(a[2])), new Vector2(Float(a[1]), Float(a[2])), 1); break;
            case "drag": Touch(new Vector2(Float(a[1]), Float(a[2])), new Vector2(Float(a[3]), Float(a[4])), Int(a, 5, 10)); break;
            // The half-offset is (d/2, 0), so the fingers sit d/2 to either side of the centre and
            // their distance moves from D1 to D2. For example, "pinch 200 400" starts 100 px each
            // side and ends 200 px each side. Lift is false, so Ended comes on the last move
            // frame.
            case "pinch": var d1 = Float(a[1]); var d2 = Float(a[2]); TwoFingers(t => new Vector2((d1 + (d2 - d1) * t) / 2, 0), Int(a, 3, 10), false); break;
            // The offset is a 150 px vector turned by deg·t about z, so the fingers stay 300 px
            // apart while they turn. Lift is true, so they hold the final angle for one more
            // frame, which carries Ended.
            case "twist": var deg = Float(a[1]); TwoFingers(t => Quaternion.Euler(0, 0, deg * t) * new Vector3(150, 0), Int(a, 2, 10), true); break;
            case "send":
                // This uses the engine's GameObject.Find, so the Name[N] indices of the host's
                // Find do not apply here.
                var go = GameObject.Find(a[1]) ?? throw new ArgumentException("no object " + a[1]);
                // The argument is passed as a string and, through Split, takes the rest of the
                // line.
                if (a.Length > 3) go.SendMessage(a[2], a[3]); else go.SendMessage(a[2]);
                Engine.RunFrame(); break;
            // Calling Start a second time takes its static-reset branch.
            case "restart": Start(); break;
            case "help": output.WriteLine(Help); break;
            // Unknown commands are reported with a message instead of throwing.
            default: output.WriteLine("! unknown command: " + a[0] + " (help lists them)"); break;
        }
    }

    /// <summary>Words of a command; "double quotes" hold spaces. The last word of input and send takes the rest of the line.</summary>
    static string[] Split(string line)
    {
        var words = new System.Collections.Generic.List<string>();
        // Each match is either a quoted run (group 1, without its quotes) or a run of characters
        // that are not spaces.
        var m = System.Text.RegularExpressions.Regex.Matches(line.Trim(), "\"([^\"]*)\"|(\\S+)");
        for (var i = 0; i < m.Count; i++)
        {
            // The flag is true when the next word would be the text of input (word 3) or the
            // argument of send (word 4).
            var rest = words.Count > 0 && (words[0] == "input" && words.Count == 2 || words[0] == "send" && words.Count == 3);
            // An unquoted word in that position takes itself and everything after it in the
            // trimmed line, keeping inner spaces. For example, "input Chat/Field hello there"
            // gives "input", "Chat/Field", "hello there". A quoted word in that position takes
            // only the quoted text, and any later matches become further words.
            if (rest && !m[i].Groups[1].Success) { words.Add(line.Trim().Substring(m[i].Index)); break; }
            words.Add(m[i].Groups[1].Success ? m[i].Groups[1].Value : m[i].Value);
        }
        return words.ToArray();
    }
    /// <summary>
    /// When index i is past the last word, the default d is returned. A word that is present but is
    /// not an integer throws FormatException.
    /// </summary>
    static int Int(string[] a, int i, int d) => a.Length > i ? int.Parse(a[i], CultureInfo.InvariantCulture) : d;
    static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Finds an object by path from a root ("Canvas/Panel/Button"), inactive ones too; "Name[2]" is the third of that name.</summary>
    public static GameObject Find(string path, bool required = true)
    {
        Transform found = null;
        // The search starts among the engine's root objects. Each later level is the children of
        // the object matched at the level before.
        var level = Engine.Roots.Select(r => r.transform);
        // Slashes at either end are trimmed, so "/Canvas/Panel/" finds the same object as
        // "Canvas/Panel".
        foreach (var part in path.Trim('/').Split('/'))
        {
            // A part ending in "[N]" is split into a name and an index. A part without that suffix
            // uses index 0, the first match in sibling order.
            var m = System.Text.RegularExpressions.Regex.Match(part, @"^(.*)\[(\d+)\]$");
            var name = m.Success ? m.Groups[1].Value : part;
            // Same-named siblings are skipped in order, so "Button[2]" skips two matches and
            // returns the third.
            found = level.Where(x => x.name == name).Skip(m.Success ? int.Parse(m.Groups[2].Value) : 0).FirstOrDefault();
            // A missing part throws when required is true. Otherwise null is returned, which the
            // wait command relies on.
            if (found == null) { if (required) throw new ArgumentException("no object at " + path); return null; }
            // Enumerating a Transform yields its direct children, which become the next level.
            level = found.Cast<Transform>();
        }
        return found.gameObject;
    }
    /// <summary>
    /// Find throws for a missing path. A path whose object lacks the component throws with the
    /// component's type name, such as "no Slider at PATH".
    /// </summary>
    public static T Get<T>(string path) where T : Component => Find(path).GetComponent<T>() ?? throw new ArgumentException($"no {typeof(T).Name} at {path}");

    /// <summary>
    /// Runs frames+1 frames with i going from 0 to frames. On each one the same finger is fed as
    /// the mouse position with button 0, as an Input touch, and as an event-system finger.
    /// Afterwards the touches are cleared and one more frame runs.
    /// </summary>
    static void Touch(Vector2 from, Vector2 to, int frames)
    {
        for (var i = 0; i <= frames; i++)
        {
            // With t = i/frames, "drag 0 0 100 0" over 10 frames puts the finger at x = 0, 10, …,
            // 100. With frames 0 the single frame sits at the end point.
            var p = Vector2.Lerp(from, to, frames == 0 ? 1 : (float)i / frames);
            // The first frame is Began and the last is Ended, which i == 0 wins when frames is 0.
            // Every frame between is Moved.
            var phase = i == 0 ? TouchPhase.Began : i == frames ? TouchPhase.Ended : TouchPhase.Moved;
            // prev is the previous frame's point (the same point on frame 0), so deltaPosition is
            // zero at Began and is each step's movement after that.
            var prev = Vector2.Lerp(from, to, frames == 0 ? 1 : (float)Math.Max(0, i - 1) / frames);
            Input.mousePosition = p;
            // The button goes down on the first frame and up on the last. With frames 0 both
            // happen on the one frame.
            if (i == 0) Input.Press(KeyCode.Mouse0);
            if (i == frames) Input.Release(KeyCode.Mouse0);
            Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = p, deltaPosition = p - prev, phase = phase, tapCount = 1, deltaTime = Time.deltaTime });
            UnityEngine.EventSystems.EventSystem.Finger(phase, p);
            Engine.RunFrame();
        }
        // Clearing the touches and running one more frame lets code see that no fingers remain
        // after the Ended frame.
        Input.SetTouches();
        Engine.RunFrame();
    }

    /// <summary>Two fingers mirrored about the screen centre, the second at the centre plus half(t) as t goes from 0 to 1 over
    /// N frames; with lift they lift a frame after the last move, so a gesture that skips a lifting finger sees all of it.</summary>
    static void TwoFingers(Func<float, Vector2> half, int frames, bool lift)
    {
        // The centre in pixels is taken from the screen size on each call.
        var c = new Vector2(Screen.width / 2f, Screen.height / 2f);
        // With lift, the loop runs one frame beyond frames.
        var end = lift ? frames + 1 : frames;
        for (var i = 0; i <= end; i++)
        {
            // r is this frame's offset and rp the previous frame's. Math.Min clamps the extra lift
            // frame to t = 1, so on that frame r equals rp and the delta is zero. Finger 0 sits at
            // c − r and finger 1 at c + r, so their deltas are opposite.
            Vector2 r = half((float)Math.Min(i, frames) / frames), rp = half((float)Math.Min(Math.Max(0, i - 1), frames) / frames);
            // Both fingers share one phase. When lifting, Ended falls on the extra frame, so the
            // last frame that moves reports Moved.
            var phase = i == 0 ? TouchPhase.Began : i == end ? TouchPhase.Ended : TouchPhase.Moved;
            Input.SetTouches(
                new UnityEngine.Touch { fingerId = 0, position = c - r, deltaPosition = rp - r, phase = phase, deltaTime = Time.deltaTime },
                new UnityEngine.Touch { fingerId = 1, position = c + r, deltaPosition = r - rp, phase = phase, deltaTime = Time.deltaTime });
            Engine.RunFrame();
        }
        Input.SetTouches();
        Engine.RunFrame();
    }

    /// <summary>The screen as text: each active object with its texts, values and material colours.</summary>
    public static string Print(GameObject under = null)
    {
        var sb = new StringBuilder();
        // With no object given, every engine root is printed; otherwise only the subtree of that
        // object.
        foreach (var root in under != null ? new[] { under } : Engine.Roots) PrintTree(root.transform, 0, sb);
        return sb.ToString();
    }
    static void PrintTree(Transform t, int depth, StringBuilder sb)
    {
        // An inactive object hides its whole subtree, because the recursion below never runs for
        // it.
        if (!t.gameObject.activeInHierarchy) return;
        // Each level of depth indents two spaces.
        sb.Append(' ', depth * 2).Append(t.name);
        foreach (var c in t.gameObject.GetComponents<Component>())
            switch (c)
            {
                case Text x when x.enabled: sb.Append($" \"{x.text}\""); break;
                case Slider x: sb.Append($" [slider {x.value:0.###}]"); break;
                case Toggle x: sb.Append(x.isOn ? " [on]" : " [off]"); break;
                case InputField x: sb.Append($" [input \"{x.text}\"]"); break;
                // The label is looked up in options by the current value. An empty option list
                // prints nothing.
                case Dropdown x when x.options.Count > 0: sb.Append($" [dropdown {x.options[x.value].text}]"); break;
                case uCPf.ColorPicker x: sb.Append($" [colour {Hex(x.color)}]"); break;
                // A button adds a mark only when it is not interactable.
                case Button x: if (!x.interactable) sb.Append(" [disabled]"); break;
                case Camera x when x.enabled: sb.Append($" [fov {x.fieldOfView:0.#}]"); break;
                case CanvasGroup x when x.enabled && x.alpha < 1: sb.Append($" [alpha {x.alpha:0.##}]"); break;
                case Animator x when x.enabled && !string.IsNullOrEmpty(x.State): sb.Append($" [state {x.State}]"); break;
                // A playing source shows its clip's name; otherwise "[stopped]".
                case AudioSource x: sb.Append(x.isPlaying ? $" [playing {x.clip.name}]" : " [stopped]"); break;
                case Image x when x.enabled:
                    if (x.sprite != null && !string.IsNullOrEmpty(x.sprite.name)) sb.Append($" [image {x.sprite.name}]");
                    // Alpha is shown when below 1, and the colour when any channel is below 1, so
                    // an opaque white image shows only its sprite.
                    if (x.color.a < 1) sb.Append($" [alpha {x.color.a:0.##}]");
                    if (x.color.r < 1 || x.color.g < 1 || x.color.b < 1) sb.Append($" [colour {Hex(x.color)}]");
                    break;
                case Renderer x when x.enabled:
                    foreach (var m in x.sharedMaterials.Where(m => m != null))
                        sb.Append($" <{m.name}{(m.HasProperty("_Color") ? " " + Hex(m.color) : "")}{(m.mainTexture != null ? " " + m.mainTexture.name : "")}>");
                    break;
            }
        // The local position is left out for a RectTransform whose parent is not a RectTransform,
        // which is a canvas at the root.
        if (t.localPosition != Vector3.zero && (!(t is RectTransform) || t.parent is RectTransform)) sb.Append($" @{t.localPosition}");
        // Rotation and scale are printed only for plain Transforms, not for UI rectangles.
        if (t.localRotation != Quaternion.identity && !(t is RectTransform)) sb.Append($" ^{t.localEulerAngles}");
        if (t.localScale != Vector3.one && !(t is RectTransform)) sb.Append($" x{t.localScale}");
        sb.AppendLine();
        // Children are printed in sibling order, one level deeper.
        foreach (Transform ch in t) PrintTree(ch, depth + 1, sb);
    }
    /// <summary>
    /// Each channel goes through Color32 as two hex digits, red, green, blue and then alpha, so
    /// opaque red prints as #FF0000FF.
    /// </summary>
    static string Hex(Color c) => "#" + ((Color32)c).r.ToString("X2") + ((Color32)c).g.ToString("X2") + ((Color32)c).b.ToString("X2") + ((Color32)c).a.ToString("X2");
}
