// Stand-in for the engine: shaders, materials, textures, sprites and render targets as state holders (nothing is drawn), GL, QualitySettings, ScreenCapture.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Shaders, materials and textures keep only properties, sizes and pixel arrays: materials
    /// store values by property name, textures hold pixels that SetPixels or ReadPixels fill, and
    /// EncodeToPNG writes real PNG bytes.
    /// </summary>
    public sealed class Shader : Object
    {
        internal readonly HashSet<string> props = new HashSet<string>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly List<string> ids = new List<string>();
        // Properties of the shaders the scripts ask for by name.
        static readonly Dictionary<string, string[]> builtIn = new Dictionary<string, string[]>
        {
            ["Standard"] = new[] { "_Color", "_MainTex", "_Glossiness", "_Metallic", "_BumpMap", "_OcclusionMap", "_EmissionColor", "_EmissionMap" },
            ["Beffio/Car Paint Opaque"] = new[] { "_Color", "_Color_2", "_MainTex", "_DiffuseColor", "_DiffuseMap", "_MatCapLookup", "_ReflectionMap" },
        };
        Shader() { }
        /// <summary>
        /// Any name gives a shader here, made on first request, whereas Unity returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => name == null ? null : Get(name, null);
        /// <summary>The one shader of this name; the property names are added to what it declares.</summary>
        internal static Shader Get(string name, IEnumerable<string> declared)
        {
            if (!shaders.TryGetValue(name, out var s))
            {
                shaders[name] = s = new Shader { name = name };
                if (builtIn.TryGetValue(name, out var p)) s.props.UnionWith(p);
            }
            if (declared != null) s.props.UnionWith(declared);
            return s;
        }
        public static int PropertyToID(string name) { var i = ids.IndexOf(name); if (i < 0) { ids.Add(name); i = ids.Count - 1; } return i; }
        internal static string NameOf(int id) => ids[id];
    }

    public class Material : Object
    {
        internal Dictionary<string, object> props = new Dictionary<string, object>();
        internal HashSet<string> keywords = new HashSet<string>();
        internal Renderer owner;
        public Shader shader { get; set; }
        public int renderQueue = 2000;

        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source) { name = source.name; shader = source.shader; renderQueue = source.renderQueue; CopyPropertiesFromMaterial(source); }
        internal override Object CloneAsset() => new Material(this);

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        /// <summary>
        /// HasProperty is also true here for any name stored through a setter, while Unity answers
        /// from the shader alone.
        /// </summary>
        public bool HasProperty(string n) => shader != null && shader.props.Contains(n) || props.ContainsKey(n);
        public void SetColor(string n, Color c) => props[n] = (Vector4)c;
        public void SetColor(int id, Color c) => SetColor(Shader.NameOf(id), c);
        /// <summary>What SetColor stored; white for a colour the shader declares but nobody set, clear for one it lacks.</summary>
        public Color GetColor(string n) => props.TryGetValue(n, out var v) && v is Vector4 c ? c : HasProperty(n) ? Color.white : Color.clear;
        public Color GetColor(int id) => GetColor(Shader.NameOf(id));
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Texture GetTexture(string n) => props.TryGetValue(n, out var v) ? v as Texture : null;
        public void SetFloat(string n, float f) => props[n] = f;
        public float GetFloat(string n) => props.TryGetValue(n, out var v) && v is float f ? f : 0;
        public void SetInt(string n, int i) => SetFloat(n, i);
        public int GetInt(string n) => (int)GetFloat(n);
        public void EnableKeyword(string k) => keywords.Add(k);
        public void CopyPropertiesFromMaterial(Material m) { props = new Dictionary<string, object>(m.props); keywords = new HashSet<string>(m.keywords); }
        /// <summary>
        /// SetPass always returns true here, and nothing is prepared for drawing.
        /// </summary>
        public bool SetPass(int pass) => true;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum SpriteMeshType { FullRect, Tight }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        Color[] px = new Color[0];
        byte[] png;
        internal Sprite sprite;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The format and mipChain arguments are ignored here, and pixels are always held as Color
        /// values.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { name = ""; Resize(width, height); }
        internal override Object CloneAsset() { var t = (Texture2D)base.CloneAsset(); t.px = (Color[])px.Clone(); return t; }
        void Resize(int w, int h) { width = w; height = h; px = new Color[Math.Max(0, w) * Math.Max(0, h)]; png = null; }

        int At(int x, int y)
        {
            int W(int v, int n) => wrapMode == TextureWrapMode.Repeat ? (v % n + n) % n : Mathf.Clamp(v, 0, n - 1);
            return W(y, height) * width + W(x, width);
        }
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != px.Length) throw new ArgumentException("SetPixels: the array size does not match the texture");
            colors.CopyTo(px, 0); png = null;
        }
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        /// <summary>
        /// Compress does nothing here, while Unity's Compress converts the texture to a compressed
        /// format.
        /// </summary>
        public void Compress(bool highQuality) { }
        /// <summary>Copies from the active render target, which holds only the colour it was cleared to.</summary>
        public void ReadPixels(Rect r, int destX, int destY, bool recalculateMipMaps = true)
        {
            var c = RenderTexture.active?.cleared ?? Color.black;
            for (var y = 0; y < (int)r.height; y++) for (var x = 0; x < (int)r.width; x++)
                if (x + destX < width && y + destY < height) px[(y + destY) * width + x + destX] = c;
            png = null;
        }

        /// <summary>Takes the size of a PNG (from its header) or a JPEG (from its frame marker); the pixels stay blank.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                Resize(BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20)));
                png = (byte[])data.Clone();
                return true;
            }
            if (data[0] != 0xFF || data[1] != 0xD8) return false;
            for (var i = 2; i + 8 < data.Length && data[i] == 0xFF;)
            {
                int m = data[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { Resize(data[i + 7] << 8 | data[i + 8], data[i + 5] << 8 | data[i + 6]); break; }
                i += 2 + (data[i + 2] << 8 | data[i + 3]);
            }
            return true;
        }
        /// <summary>A real PNG of the pixels (the loaded PNG's own bytes while nothing was drawn since).</summary>
        public byte[] EncodeToPNG() => png != null ? (byte[])png.Clone() : Png.Encode(width, height, (x, y) => px[y * width + x]);
    }

    public class RenderTexture : Texture
    {
        internal Color cleared = Color.black;
        public RenderTexture(int width, int height, int depth) { name = ""; this.width = width; this.height = height; }
        public static RenderTexture active;
        /// <summary>
        /// Each call makes a new texture here, with no pooling as in Unity, and ReleaseTemporary
        /// only clears active when it was the released texture.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture t) { if (active == t) active = null; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
            => new Sprite { name = texture?.name ?? "", texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit };
    }

    /// <summary>Immediate-mode drawing: nothing is drawn; Clear sets the colour the active render target holds.</summary>
    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1) { if (clearColor && RenderTexture.active != null) RenderTexture.active.cleared = backgroundColor; }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void TexCoord3(float x, float y, float z) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }
    public static class QualitySettings
    {
        /// <summary>The quality levels; the settings screen offers those whose name starts with "user ".</summary>
        public static string[] names = { "Very Low", "Low", "Medium", "High", "user Low", "user High" };
        static int level = 5;
        public static ColorSpace activeColorSpace = ColorSpace.Gamma;
        public static int GetQualityLevel() => Math.Min(level, names.Length - 1);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, names.Length - 1);
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank PNG of the screen's size; a relative path goes under persistentDataPath.</summary>
        public static void CaptureScreenshot(string path, int superSize = 1)
        {
            // The superSize argument is ignored here, while Unity multiplies the capture's
            // resolution by it.
            path = Path.Combine(Application.persistentDataPath, path);
            File.WriteAllBytes(path, Png.Encode(Screen.width, Screen.height, (x, y) => Color.black));
            Console.WriteLine($"[renderer] screenshot {path}");
        }
    }

    static class Png
    {
        internal static byte[] Encode(int w, int h, Func<int, int, Color32> pixel)
        {
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + 4 * w];
                for (var y = h - 1; y >= 0; y--)
                {
                    for (var x = 0; x < w; x++) { var c = pixel(x, y); row[1 + 4 * x] = c.r; row[2 + 4 * x] = c.g; row[3 + 4 * x] = c.b; row[4 + 4 * x] = c.a; }
                    zs.Write(row);
                }
            }
            var head = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(head, w); BinaryPrimitives.WriteInt32BigEndian(head.AsSpan(4), h);
            head[8] = 8; head[9] = 6;
            var s = new MemoryStream();
            s.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(s, "IHDR", head); Chunk(s, "IDAT", z.ToArray()); Chunk(s, "IEND", new byte[0]);
            return s.ToArray();
        }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(b, data.Length); s.Write(b);
            var body = type.Select(ch => (byte)ch).Concat(data).ToArray();
            s.Write(body);
            uint crc = ~0u;
            foreach (var x in body) { crc ^= x; for (var k = 0; k < 8; k++) crc = crc >> 1 ^ 0xEDB88320u & (uint)-(int)(crc & 1); }
            BinaryPrimitives.WriteUInt32BigEndian(b, ~crc); s.Write(b);
        }
    }
}
