// Stand-in for the game's server: the catalogue (cars, rims, body kits, brakes, banners) and the answers computed from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ApiServer
{
    /// <summary>
    /// Reads data/catalog.json and builds the items of the catalogue calls. Each answer object has exactly
    /// the field names and JSON types of the game class that parses it (JsonUtility reads public fields by name).
    /// </summary>
    public sealed class Catalog
    {
        readonly JsonObject cat;
        readonly JsonArray marks; // car brands, from the static API_getUMarksList.json

        /// <summary>URL paths (no host) of every image named in the data; each is answered with the blank PNG.</summary>
        public readonly HashSet<string> ImagePaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public Catalog(string dataDir)
        {
            cat = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "catalog.json"))).AsObject();
            string staticDir = Path.Combine(dataDir, "storage", "json", "data");
            marks = JsonNode.Parse(File.ReadAllText(Path.Combine(staticDir, "API_getUMarksList.json")))["items"].AsArray();
            CollectImages(cat);
            foreach (string f in Directory.GetFiles(staticDir, "*.json"))
                CollectImages(JsonNode.Parse(File.ReadAllText(f)));
        }

        void CollectImages(JsonNode n)
        {
            if (n is JsonObject o) foreach (var kv in o) CollectImages(kv.Value);
            else if (n is JsonArray a) foreach (var x in a) CollectImages(x);
            else if (n is JsonValue v && v.TryGetValue(out string s) && s.StartsWith("http") && (s.EndsWith(".png") || s.EndsWith(".jpg")))
                ImagePaths.Add(new Uri(s).AbsolutePath);
        }

        // ---- helpers
        IEnumerable<JsonNode> All(string section) => cat[section].AsArray();
        JsonNode Find(string section, int id) => All(section).FirstOrDefault(x => I(x, "id") == id);
        JsonNode Mark(int id) => marks.FirstOrDefault(m => S(m, "id") == id.ToString());
        static int I(JsonNode n, string k) => n?[k] == null ? 0 : n[k].GetValue<int>();
        static long L(JsonNode n, string k) => n?[k] == null ? 0 : n[k].GetValue<long>();
        static string S(JsonNode n, string k) => n?[k] == null ? "" : n[k].GetValue<string>();
        static bool B(JsonNode n, string k) => n?[k] != null && (n[k].GetValueKind() == JsonValueKind.True
            || (n[k].GetValueKind() == JsonValueKind.Number && n[k].GetValue<int>() != 0));
        static JsonArray Arr(IEnumerable<JsonNode> items) => new JsonArray(items.ToArray());
        static IEnumerable<int> Ids(JsonNode n, string k) => n[k].AsArray().Select(x => x.GetValue<int>());

        public static int Arg(IDictionary<string, string> q, string k) => q.TryGetValue(k, out string v) && int.TryParse(v, out int i) ? i : 0;
        public static string Str(IDictionary<string, string> q, string k) => q.TryGetValue(k, out string v) ? v ?? "" : "";

        /// <summary>Android copies live under bundlesAndr/ and disksAndr/; the server answers those with the same files.</summary>
        static string Andr(string url) => url.Replace("/storage/bundles/", "/storage/bundlesAndr/").Replace("/storage/disks/", "/storage/disksAndr/");

        /// <summary>JsonImage (all strings). Image files are named "&lt;imageId&gt;-&lt;width&gt;-&lt;height&gt;.png".</summary>
        static JsonObject Img(string src, string udate)
        {
            string[] p = Path.GetFileNameWithoutExtension(src).Split('-');
            return new JsonObject { ["id"] = p[0], ["src"] = src, ["title"] = "", ["width"] = p.Length > 2 ? p[1] : "",
                ["height"] = p.Length > 2 ? p[2] : "", ["udate"] = udate };
        }

        static JsonObject Salon(string url, long udate) => new JsonObject { ["bundleIOS"] = url, ["udateIOS"] = udate.ToString(),
            ["bundleAndr"] = url == "" ? "" : Andr(url), ["udateAndr"] = udate.ToString() };

        /// <summary>OemWheelStruct: the stock rim of a body or kit; brandlogo is the car brand's logo.</summary>
        JsonObject OemWheel(int rimId, int markaId)
        {
            JsonNode r = Find("wheels", rimId), m = Mark(markaId);
            string bundle = S(r, "bundle");
            return new JsonObject {
                ["OEM_wheel_id"] = r == null ? 0 : rimId, ["OEM_wheel_minD"] = I(r, "minD"), ["OEM_wheel_maxD"] = I(r, "maxD"),
                ["bundleOEM"] = bundle, ["udateOEM"] = L(r, "udate"), ["bundleOEMAndr"] = Andr(bundle), ["udateOEMAndr"] = L(r, "udate"),
                ["brandlogo"] = new JsonObject { ["id"] = markaId, ["src"] = S(m, "image"), ["title"] = S(m, "name"),
                    ["width"] = 200, ["height"] = 200, ["udate"] = L(m, "udate") } };
        }

        // ---- bodies
        public bool HasBody(int id) => Find("bodies", id) != null;

        /// <summary>CarsButtonsPanel.CarKuzov (generations, saved cars): sizes float, distances string, flags bool.</summary>
        public JsonObject CarKuzov(int id)
        {
            JsonNode b = Find("bodies", id);
            if (b == null) return new JsonObject();
            string bundle = S(b, "bundle");
            long ud = L(b, "udate");
            JsonArray size = b["size"].AsArray();
            return new JsonObject {
                ["marks_id"] = I(b, "marka_id"), ["id"] = id, ["name"] = S(b, "name"), ["bundle"] = bundle, ["bundleAndr"] = Andr(bundle),
                ["Salon"] = Salon(S(b, "salon"), ud), ["size_len"] = (float)size[0].GetValue<int>(), ["size_width"] = (float)size[1].GetValue<int>(),
                ["size_height"] = (float)size[2].GetValue<int>(), ["front_os"] = I(b, "front_os").ToString(), ["rear_os"] = I(b, "rear_os").ToString(),
                ["front_indent"] = I(b, "front_indent").ToString(), ["front2rear"] = I(b, "front2rear").ToString(), ["image"] = S(b, "image"),
                ["udate"] = ud.ToString(), ["parketnik"] = B(b, "parketnik"), ["interior"] = B(b, "interior"), ["tuningId"] = 0, ["isTuning"] = false,
                ["OEMWheel"] = OemWheel(I(b, "oem"), I(b, "marka_id")) };
        }

        /// <summary>GetUKuzov: one CarKuzovClient (KuzovClient with int fields, and its stock rim as a Wheel), or null.</summary>
        public JsonArray KuzovClient(int id)
        {
            JsonNode b = Find("bodies", id);
            if (b == null) return null;
            string bundle = S(b, "bundle");
            JsonArray size = b["size"].AsArray();
            var k = new JsonObject { ["marks_id"] = I(b, "marka_id"), ["model_id"] = I(b, "model_id"), ["name"] = S(b, "name"),
                ["bundle"] = bundle, ["bundleAndr"] = Andr(bundle), ["parketnik"] = I(b, "parketnik"), ["interior"] = I(b, "interior"),
                ["size_len"] = size[0].GetValue<int>(), ["size_width"] = size[1].GetValue<int>(), ["size_height"] = size[2].GetValue<int>() };
            foreach (string f in new[] { "front_os", "rear_os", "front_indent", "front2rear" }) k[f] = I(b, f);
            k["image"] = S(b, "image");
            k["udate"] = L(b, "udate").ToString();
            JsonNode rim = Find("wheels", I(b, "oem"));
            return new JsonArray(new JsonObject { ["kuzov_id"] = id, ["kuzov"] = k, ["wheel_id"] = I(b, "oem"),
                ["wheel"] = rim == null ? new JsonObject() : Rim(rim, true) });
        }

        /// <summary>getUGenerationsList: CarModelBody[] of a brand (marka_id), optionally of one model/class (model_id); 0 = any.</summary>
        public JsonArray Generations(IDictionary<string, string> q)
        {
            int marka = Arg(q, "marka_id"), model = Arg(q, "model_id");
            return Arr(All("gens").Where(g => (marka == 0 || I(g, "marka_id") == marka) && (model == 0 || I(g, "model_id") == model)).Select(g =>
            {
                var o = new JsonObject { ["id"] = I(g, "id").ToString() };
                foreach (string f in new[] { "name", "start_year", "end_year", "minfrd", "maxfrd", "minrrd", "maxrrd" }) o[f] = S(g, f);
                o["kuzovs"] = Arr(Ids(g, "kuzovs").Select(id => (JsonNode)CarKuzov(id)));
                o["kuzovsclis"] = new JsonArray();
                return (JsonNode)o;
            }));
        }

        // ---- rims
        /// <summary>
        /// apiDisk.CarDisk (bool flags, "forged") or, for GetUKuzov, CarsButtonsPanel.Wheel (int flags, the same value as "forget").
        /// OEM rims are the ones whose catalogue entry lists bodies.
        /// </summary>
        JsonObject Rim(JsonNode r, bool wheelClass)
        {
            bool oem = r["kuzovs"] != null;
            string bundle = S(r, "bundle");
            var o = new JsonObject { ["id"] = I(r, "id"), ["mader_id"] = I(r, "mader_id"), ["mader_name"] = S(Find("wheelMakers", I(r, "mader_id")), "title"),
                ["bundle"] = bundle, ["bundleAndr"] = Andr(bundle), ["iscustom"] = wheelClass ? (JsonNode)(oem ? 0 : 1) : (JsonNode)!oem,
                ["metod"] = S(r, "metod"), [wheelClass ? "forget" : "forged"] = S(r, "forged"), ["model"] = S(r, "model"),
                ["colname"] = S(r, "colname"), ["colname2"] = S(r, "colname2"), ["isconf"] = wheelClass ? (JsonNode)1 : (JsonNode)true,
                ["udate"] = L(r, "udate") };
            foreach (string f in new[] { "minD", "maxD", "minW", "maxW" }) o[f] = I(r, f);
            o["image"] = Img(S(r, "image"), L(r, "udate").ToString());
            return o;
        }

        /// <summary>
        /// Rim selection shared by getUWheelsList and getUBrandsList topic 1. oem=1: stock rims (of kuzov_id when given);
        /// oem=0: aftermarket rims for a body, or every rim when kuzov_id is 0. Then maker (mader_id) and diameter
        /// range (startD..finishD, a rim fits when its minD..maxD overlaps it; an inverted range matches nothing).
        /// </summary>
        IEnumerable<JsonNode> Rims(IDictionary<string, string> q)
        {
            int kuzov = Arg(q, "kuzov_id"), oem = Arg(q, "oem"), mader = Arg(q, "mader_id");
            int from = q.ContainsKey("startD") ? Arg(q, "startD") : 0, to = q.ContainsKey("finishD") ? Arg(q, "finishD") : 99;
            return All("wheels").Where(r =>
            {
                bool isOem = r["kuzovs"] != null;
                bool pick = oem == 1 ? isOem && (kuzov == 0 || Ids(r, "kuzovs").Contains(kuzov)) : kuzov == 0 || !isOem;
                return pick && (mader == 0 || I(r, "mader_id") == mader) && I(r, "minD") <= to && I(r, "maxD") >= from;
            });
        }

        public JsonArray Wheels(IDictionary<string, string> q) => Arr(Rims(q).Select(r => (JsonNode)Rim(r, false)));

        public JsonObject Disk(int id)
        {
            JsonNode r = Find("wheels", id);
            return r != null ? Rim(r, false)
                : new JsonObject { ["id"] = 0, ["mader_name"] = "", ["bundle"] = "", ["bundleAndr"] = "", ["model"] = "", ["colname"] = "" };
        }

        // ---- body kits and brakes (getUTuningsList)
        JsonArray KuzovRefs(JsonNode item) => Arr(Ids(item, "kuzovs").Select(id => Find("bodies", id)).Where(b => b != null).Select(b =>
            (JsonNode)new JsonObject { ["marka_id"] = I(b, "marka_id"), ["model_id"] = I(b, "model_id"), ["kuzov_id"] = I(b, "id") }));

        /// <summary>Kits by maker (brand_id), body (kuzov_id) and car brand (marka_id); 0 or below = any (the game sends -2 for "my car").</summary>
        IEnumerable<JsonNode> Kits(IDictionary<string, string> q)
        {
            int brand = Arg(q, "brand_id"), kuzov = Arg(q, "kuzov_id"), marka = Arg(q, "marka_id");
            return All("kits").Where(k => (brand <= 0 || I(k, "brand_id") == brand) && Ids(k, "kuzovs").Any(b =>
                (kuzov <= 0 || b == kuzov) && (marka <= 0 || I(Find("bodies", b), "marka_id") == marka)));
        }

        /// <summary>TuningsButtonsPanel.TuningAerodynamics.</summary>
        JsonObject Kit(JsonNode k)
        {
            string bundle = S(k, "bundle");
            long ud = L(k, "udate");
            int marka = I(Find("bodies", Ids(k, "kuzovs").First()), "marka_id");
            return new JsonObject { ["id"] = I(k, "id"), ["topic_id"] = 2, ["brand_id"] = I(k, "brand_id"),
                ["brand_name"] = S(Find("kitMakers", I(k, "brand_id")), "title"), ["artikul"] = S(k, "artikul"), ["title"] = S(k, "title"),
                ["description"] = S(k, "description"), ["bundle"] = bundle, ["bundleAndr"] = Andr(bundle), ["parketnik"] = B(k, "parketnik"),
                ["interior"] = B(k, "interior"), ["udate"] = ud, ["kuzovs"] = KuzovRefs(k), ["image"] = Img(S(k, "image"), ud.ToString()),
                ["OEMWheel"] = OemWheel(I(k, "oem"), marka), ["Salon"] = Salon(S(k, "salon"), ud) };
        }

        public JsonObject Kit(int id)
        {
            JsonNode k = Find("kits", id);
            return k != null ? Kit(k) : new JsonObject { ["id"] = 0, ["title"] = "", ["bundle"] = "", ["bundleAndr"] = "", ["kuzovs"] = new JsonArray() };
        }

        /// <summary>Calipers by maker (brand_id) and body (kuzov_id; a caliper listing no bodies fits every car).</summary>
        IEnumerable<JsonNode> Calipers(IDictionary<string, string> q)
        {
            int brand = Arg(q, "brand_id"), kuzov = Arg(q, "kuzov_id");
            return All("brakes").Where(c => (brand == 0 || I(c, "brand_id") == brand)
                && (kuzov == 0 || !Ids(c, "kuzovs").Any() || Ids(c, "kuzovs").Contains(kuzov)));
        }

        /// <summary>Garage.GarageApiAnswers.TuningBrakes.</summary>
        JsonObject Caliper(JsonNode c)
        {
            string bundle = S(c, "bundle");
            long ud = L(c, "udate");
            return new JsonObject { ["id"] = I(c, "id"), ["topic_id"] = 5, ["brand_id"] = I(c, "brand_id"),
                ["brand_name"] = S(Find("brakeMakers", I(c, "brand_id")), "title"), ["artikul"] = S(c, "artikul"), ["title"] = S(c, "title"),
                ["description"] = S(c, "description"), ["bundle"] = bundle, ["bundleAndr"] = Andr(bundle), ["udate"] = ud,
                ["kuzovs"] = KuzovRefs(c), ["image"] = Img(S(c, "image"), ud.ToString()) };
        }

        public JsonObject Brake(int id)
        {
            JsonNode c = Find("brakes", id);
            return c != null ? Caliper(c) : new JsonObject { ["id"] = 0, ["title"] = "", ["bundle"] = "", ["bundleAndr"] = "", ["kuzovs"] = new JsonArray() };
        }

        /// <summary>getUTuningsList: topic_id 5 lists brake calipers, anything else body kits.</summary>
        public JsonArray Tunings(IDictionary<string, string> q) => Arg(q, "topic_id") == 5
            ? Arr(Calipers(q).Select(c => (JsonNode)Caliper(c))) : Arr(Kits(q).Select(k => (JsonNode)Kit(k)));

        // ---- makers (getUBrandsList)
        /// <summary>topic_id 1 rim makers (apiDisk.CarDiskBrand), 2 kit makers (TuningBrand2), 5 brake makers (BrandBrakes); null for another topic.
        /// A maker is listed when it has an item matching the same filters as the item lists; cnt counts those items.</summary>
        public JsonArray Brands(IDictionary<string, string> q)
        {
            switch (Arg(q, "topic_id"))
            {
                case 1:
                    return Makers("wheelMakers", Rims(q), "mader_id", (m, n) => new JsonObject { ["id"] = I(m, "id").ToString(), ["cnt"] = n.ToString(),
                        ["title"] = S(m, "title"), ["udate"] = S(m, "udate"), ["image"] = Img(S(m, "image"), S(m, "udate")) });
                case 2:
                    return Makers("kitMakers", Kits(q), "brand_id", (m, n) => new JsonObject { ["id"] = I(m, "id").ToString(), ["name"] = S(m, "title"),
                        ["udate"] = S(m, "udate"), ["useclass"] = "0", ["title"] = S(m, "title"), ["image"] = Img(S(m, "image"), S(m, "udate")),
                        ["cnt"] = n.ToString() });
                case 5:
                    return Makers("brakeMakers", Calipers(q), "brand_id", (m, n) => new JsonObject { ["id"] = I(m, "id"), ["title"] = S(m, "title"),
                        ["udate"] = S(m, "udate"), ["cnt"] = n.ToString(), ["image"] = Img(S(m, "image"), S(m, "udate")) });
                default:
                    return null;
            }
        }

        JsonArray Makers(string section, IEnumerable<JsonNode> items, string key, Func<JsonNode, int, JsonObject> make)
        {
            var counts = items.GroupBy(x => I(x, key)).ToDictionary(g => g.Key, g => g.Count());
            return Arr(All(section).Where(m => counts.ContainsKey(I(m, "id"))).Select(m => (JsonNode)make(m, counts[I(m, "id")])));
        }

        /// <summary>getBanners: BanerImage.BanerApiImage[], stored in that shape.</summary>
        public JsonArray Banners() => Arr(All("banners").Select(b => b.DeepClone()));
    }
}
