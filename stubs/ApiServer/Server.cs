// Stand-in for the game's server: HTTP on loopback, routing by path, accounts, saved cars, orders (billing stand-in), feedback.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace ApiServer
{
    /// <summary>
    /// Answers the game's calls by URL path only: /api/&lt;call&gt;/ and /apiUser/&lt;call&gt;/ (query and form fields are
    /// merged), files under /storage/ from the data folder, and every image path the data names with a blank PNG.
    /// API answers are always HTTP 200 with {"items":[...],"data":{"status":200,"code":C,"message":M}}; C is 0 on success.
    /// </summary>
    public sealed class Server : IDisposable
    {
        /// <summary>Answer codes. The game checks 2 after Auth (wrong e-mail or password) and 1 after FeedBack; it treats
        /// any other non-zero code as a generic error.</summary>
        public const int BadArgs = 1, WrongLogin = 2, UserExists = 3, BadToken = 4, NotFound = 5, NotPaid = 6, WrongCode = 7;

        public sealed class Feedback { public string AppType, SenderType, Email, Topic, Text, AppToken; }
        sealed class User
        {
            public int Id, LangId;
            public string Email, PasswordHash, RegDate;
            public readonly List<Dictionary<string, string>> Cars = new List<Dictionary<string, string>>();
        }
        sealed class Order { public int Id, UserId, ProductId, Count; public bool Paid; }

        /// <summary>Root URL the server listens on, e.g. "http://127.0.0.1:5080/".</summary>
        public string Url { get; private set; }
        public string DataDir { get; private set; }
        public Catalog Catalog { get; private set; }
        /// <summary>Every feedback stored, in order (each is also printed to stdout).</summary>
        public readonly List<Feedback> Feedbacks = new List<Feedback>();
        /// <summary>Mails the server "sent" (recovery codes, new passwords), as "to: text"; each is also printed.</summary>
        public readonly List<string> Outbox = new List<string>();

        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly object gate = new object();
        readonly Dictionary<string, User> users = new Dictionary<string, User>();      // by lower-case e-mail
        readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        readonly Dictionary<string, User> recoveryCodes = new Dictionary<string, User>();
        readonly List<Order> orders = new List<Order>();
        int nextUser = 1001, nextCar = 1, nextOrder = 1;
        HttpListener listener;
        byte[] blankPng;

        /// <summary>
        /// Starts a server on prefixUrl ("http://127.0.0.1:5080/"; port 0 picks a free port; null or empty reads
        /// GAME_SERVER_URL). dataDir defaults to the data copied next to the running program (ApiServerData/), else the
        /// project's data/ folder.
        /// </summary>
        public static Server Start(string prefixUrl, string dataDir = null)
        {
            if (string.IsNullOrEmpty(prefixUrl)) prefixUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            var uri = new Uri(string.IsNullOrEmpty(prefixUrl) ? "http://127.0.0.1:5080/" : prefixUrl);
            int port = uri.Port;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var s = new Server { DataDir = Path.GetFullPath(dataDir ?? DefaultDataDir()), Url = "http://" + uri.Host + ":" + port + "/" };
            s.Catalog = new Catalog(s.DataDir);
            s.blankPng = File.ReadAllBytes(Path.Combine(s.DataDir, "blank.png"));
            s.listener = new HttpListener();
            s.listener.Prefixes.Add(s.Url);
            s.listener.Start();
            Task.Run(s.Loop);
            return s;
        }

        public static string DefaultDataDir()
        {
            string copied = Path.Combine(AppContext.BaseDirectory, "ApiServerData");
            return File.Exists(Path.Combine(copied, "catalog.json")) ? copied : Path.Combine(SourceDir(), "data");
        }

        static string SourceDir([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

        public void Stop()
        {
            HttpListener l = listener;
            listener = null;
            if (l == null) return;
            try { l.Stop(); l.Close(); } catch (Exception) { }
        }

        public void Dispose() => Stop();

        // ---- billing stand-in, for tests
        /// <summary>Marks every unpaid order of the token's user for productId as paid; returns how many it marked.</summary>
        public int MarkOrdersPaid(string token, int productId = 1)
        {
            lock (gate)
            {
                if (token == null || !tokens.TryGetValue(token, out User u)) return 0;
                var due = orders.Where(o => !o.Paid && o.UserId == u.Id && o.ProductId == productId).ToList();
                due.ForEach(o => o.Paid = true);
                return due.Count;
            }
        }

        /// <summary>Registers (or re-signs in) a user directly and returns a fresh access token.</summary>
        public string AddUser(string email, string password)
        {
            lock (gate)
            {
                email = email.Trim().ToLowerInvariant();
                if (!users.TryGetValue(email, out User u))
                    users[email] = u = new User { Id = nextUser++, Email = email, LangId = 1, RegDate = Now() };
                u.PasswordHash = Md5(password);
                return NewToken(u);
            }
        }

        // ---- HTTP
        async Task Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; } // stopped
                _ = Task.Run(() => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            HttpListenerResponse rs = ctx.Response;
            try
            {
                string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
                string[] parts = path.Trim('/').Split('/');
                int status = 200;
                string type = "application/json";
                byte[] body;
                if (parts.Length >= 2 && (parts[0] == "api" || parts[0] == "apiUser"))
                {
                    Dictionary<string, string> args = ReadArgs(ctx.Request);
                    string json;
                    lock (gate) json = Api(parts[1], args, ctx.Request.Headers["apptoken"]);
                    if (json == null) { status = 404; json = Answer(new JsonArray(), NotFound, "Unknown call " + parts[1]); }
                    body = Encoding.UTF8.GetBytes(json);
                }
                else body = ReadFile(path, out type, out status);
                rs.StatusCode = status;
                rs.ContentType = type;
                rs.ContentLength64 = body.Length;
                rs.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[server] error: " + e);
                try { rs.StatusCode = 500; } catch (Exception) { }
            }
            finally { try { rs.Close(); } catch (Exception) { } }
        }

        byte[] ReadFile(string path, out string type, out int status)
        {
            status = 200;
            type = "application/octet-stream";
            string rel = path.TrimStart('/').Replace("storage/bundlesAndr/", "storage/bundles/").Replace("storage/disksAndr/", "storage/disks/");
            string full = Path.GetFullPath(Path.Combine(DataDir, rel));
            if (rel.StartsWith("storage/") && full.StartsWith(DataDir + Path.DirectorySeparatorChar) && File.Exists(full))
            {
                if (full.EndsWith(".json")) type = "application/json";
                return File.ReadAllBytes(full);
            }
            if (Catalog.ImagePaths.Contains(path) || path.StartsWith("/storage/avatars/")) { type = "image/png"; return blankPng; }
            status = 404;
            type = "text/plain";
            return Encoding.UTF8.GetBytes("not found: " + path);
        }

        /// <summary>Query string plus the form body (urlencoded or multipart/form-data).</summary>
        static Dictionary<string, string> ReadArgs(HttpListenerRequest rq)
        {
            var d = new Dictionary<string, string>();
            ParseQuery(rq.Url.Query.TrimStart('?'), d);
            if (!rq.HasEntityBody) return d;
            string text;
            using (var r = new StreamReader(rq.InputStream, Encoding.UTF8)) text = r.ReadToEnd();
            string ct = rq.ContentType ?? "";
            int b = ct.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (!ct.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) || b < 0) { ParseQuery(text, d); return d; }
            foreach (string part in text.Split("--" + ct.Substring(b + 9).Split(';')[0].Trim('"')))
            {
                int head = part.IndexOf("\r\n\r\n"), n = part.IndexOf("name=\"");
                if (head < 0 || n < 0 || n > head) continue;
                string value = part.Substring(head + 4);
                d[part.Substring(n + 6, part.IndexOf('"', n + 6) - n - 6)] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
            }
            return d;
        }

        static void ParseQuery(string s, Dictionary<string, string> d)
        {
            foreach (string pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                d[Unescape(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
            }
        }

        static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        // ---- answers
        static string Answer(JsonArray items, int code, string message) => new JsonObject { ["items"] = items,
            ["data"] = new JsonObject { ["status"] = 200, ["code"] = code, ["message"] = message } }.ToJsonString(JsonOut);
        static string Ok(JsonArray items) => Answer(items, 0, "");
        static string Ok(params JsonNode[] items) => Answer(new JsonArray(items), 0, "");
        static string Err(int code, string message) => Answer(new JsonArray(), code, message);
        static int Arg(Dictionary<string, string> a, string k) => Catalog.Arg(a, k);
        static string Str(Dictionary<string, string> a, string k) => Catalog.Str(a, k);

        string Api(string call, Dictionary<string, string> a, string appToken)
        {
            JsonArray items;
            User u;
            switch (call.ToLowerInvariant())
            {
                // catalogue (GET /api/...)
                case "getukuzov": return (items = Catalog.KuzovClient(Arg(a, "kuzov_id"))) == null ? Err(NotFound, "Unknown kuzov_id") : Ok(items);
                case "getuwheelslist": return Ok(Catalog.Wheels(a));
                case "getubrandslist": return (items = Catalog.Brands(a)) == null ? Err(BadArgs, "Unknown topic_id") : Ok(items);
                case "getutuningslist": return Ok(Catalog.Tunings(a));
                case "getugenerationslist": return Ok(Catalog.Generations(a));
                case "getbanners": return Ok(Catalog.Banners());
                case "feedback": return SaveFeedback(a, appToken);
                // account (POST /apiUser/...)
                case "reg": return Register(a);
                case "auth":
                    if (!users.TryGetValue(Str(a, "login").Trim().ToLowerInvariant(), out u) || u.PasswordHash != PasswordOf(a))
                        return Err(WrongLogin, "Wrong e-mail or password");
                    return Ok(new JsonObject { ["access_token"] = NewToken(u), ["muser"] = MUser(u) });
                case "getprofile": return (u = UserOf(a)) == null ? Err(BadToken, "Invalid token") : Ok(new JsonObject { ["muser"] = MUser(u) });
                case "sendcode":
                    if (!users.TryGetValue(Str(a, "email").Trim().ToLowerInvariant(), out u)) return Err(WrongLogin, "Unknown e-mail");
                    string code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                    recoveryCodes[code] = u;
                    Mail(u.Email, "password recovery code " + code);
                    return Ok(new JsonArray());
                case "lostpass":
                    if (!recoveryCodes.Remove(Str(a, "code").Trim(), out u)) return Err(WrongCode, "Wrong code");
                    string password = RandomNumberGenerator.GetString("abcdefghjkmnpqrstuvwxyz23456789", 8);
                    u.PasswordHash = Md5(password);
                    Mail(u.Email, "new password " + password);
                    return Ok(new JsonObject { ["access_token"] = NewToken(u), ["muser"] = MUser(u) });
                // garage
                case "adducar": return SaveCar(a, false);
                case "updateucar": return SaveCar(a, true);
                case "getucars":
                    if ((u = UserOf(a)) == null) return Err(BadToken, "Invalid token");
                    return Ok(new JsonArray(u.Cars.Select(c => (JsonNode)CarAnswer(c)).ToArray()));
                case "deleteucar":
                    if ((u = UserOf(a)) == null) return Err(BadToken, "Invalid token");
                    if (u.Cars.RemoveAll(c => c["ucar_id"] == Str(a, "ucar_id")) == 0) return Err(NotFound, "Unknown ucar_id");
                    return Ok(new JsonObject { ["id"] = Arg(a, "ucar_id") });
                // purchases: an order stays unpaid until a test marks it paid (MarkOrdersPaid)
                case "addorder":
                    if ((u = UserOf(a)) == null) return Err(BadToken, "Invalid token");
                    var order = new Order { Id = nextOrder++, UserId = u.Id, ProductId = Arg(a, "productId"),
                        Count = Math.Max(1, Arg(a, "pcount")) };
                    orders.Add(order);
                    return Answer(new JsonArray(new JsonObject { ["order_id"] = order.Id, ["paid"] = 0 }), NotPaid, "Order " + order.Id + " is not paid");
                case "getordercount":
                    if ((u = UserOf(a)) == null) return Err(BadToken, "Invalid token");
                    int productId = Arg(a, "productId");
                    return Ok(new JsonObject { ["product_count"] = orders.Where(o => o.Paid && o.UserId == u.Id && o.ProductId == productId).Sum(o => o.Count) });
                default: return null;
            }
        }

        // ---- accounts
        /// <summary>The game sends the password as its lower-case MD5 hex (with ishash=1).</summary>
        static string PasswordOf(Dictionary<string, string> a) => Str(a, "password").ToLowerInvariant();
        static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
        static string Now() => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        User UserOf(Dictionary<string, string> a) => tokens.TryGetValue(Str(a, "token"), out User u) ? u : null;

        string NewToken(User u)
        {
            string t = Guid.NewGuid().ToString("N");
            tokens[t] = u;
            return t;
        }

        string Register(Dictionary<string, string> a)
        {
            string email = Str(a, "email").Trim().ToLowerInvariant();
            if (!email.Contains('@') || Str(a, "password") == "") return Err(BadArgs, "E-mail and password are required");
            if (users.ContainsKey(email)) return Err(UserExists, "This e-mail is already registered");
            var u = new User { Id = nextUser++, Email = email, PasswordHash = PasswordOf(a), LangId = Arg(a, "lang_id"), RegDate = Now() };
            users[email] = u;
            return Ok(new JsonObject { ["access_token"] = NewToken(u) });
        }

        /// <summary>AccountRequestAnswers.MUser.</summary>
        static JsonObject MUser(User u)
        {
            return new JsonObject { ["id"] = u.Id, ["first_name"] = "", ["last_name"] = "", ["nickname"] = u.Email.Split('@')[0], ["email"] = u.Email,
                ["sex"] = 0, ["phone"] = "", ["bdate"] = "", ["hide_age"] = 0, ["hide_bdate"] = 0, ["about"] = "", ["rdate"] = u.RegDate,
                ["udate"] = u.RegDate, ["lang_id"] = u.LangId, ["country_id"] = 0, ["country_name"] = "", ["city_id"] = 0, ["city_name"] = "",
                ["avatar_url"] = "https://api.velvevo.example/storage/avatars/" + u.Id + ".png", ["wallpaper_url"] = "" };
        }

        void Mail(string to, string text)
        {
            Outbox.Add(to + ": " + text);
            Console.WriteLine("[server] mail to " + to + ": " + text);
        }

        // ---- garage: each car keeps every field the game sent (less the token) under its ucar_id
        string SaveCar(Dictionary<string, string> a, bool update)
        {
            User u = UserOf(a);
            if (u == null) return Err(BadToken, "Invalid token");
            if (!Catalog.HasBody(Arg(a, "kuzov_id"))) return Err(BadArgs, "Unknown kuzov_id '" + Str(a, "kuzov_id") + "'");
            var car = new Dictionary<string, string>(a);
            car.Remove("token");
            if (update)
            {
                int i = u.Cars.FindIndex(c => c["ucar_id"] == Str(a, "ucar_id"));
                if (i < 0) return Err(NotFound, "Unknown ucar_id");
                u.Cars[i] = car;
            }
            else
            {
                car["ucar_id"] = (nextCar++).ToString();
                u.Cars.Add(car);
            }
            return Ok(new JsonObject { ["id"] = Arg(car, "ucar_id") });
        }

        /// <summary>Garage.GarageApiAnswers.GetUCarsAnswer, with the body, rim, kit and brakes filled in from the catalogue.</summary>
        JsonObject CarAnswer(Dictionary<string, string> c)
        {
            int id = Arg(c, "ucar_id");
            var o = new JsonObject { ["id"] = id, ["kuzov_id"] = Arg(c, "kuzov_id"), ["kuzov"] = Catalog.CarKuzov(Arg(c, "kuzov_id")) };
            foreach (string f in new[] { "toneGlass", "razval", "offset_front", "offset_rear", "suspension" })
                o[f] = float.TryParse(Str(c, f).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0f;
            foreach (string f in new[] { "material", "color", "texture" }) o[f] = Str(c, f);
            o["wheel_id"] = Arg(c, "wheel_id");
            o["wheel_diam"] = Arg(c, "wheel_diam");
            o["wheel_paints"] = Paints(c, "wheel_paints", id, true);
            o["wheel"] = Catalog.Disk(Arg(c, "wheel_id"));
            o["tuning_id"] = Arg(c, "tuning_id");
            o["tuning_aerodynamics"] = Catalog.Kit(Arg(c, "tuning_id"));
            o["brake_id"] = Arg(c, "brake_id");
            o["brake_paints"] = Paints(c, "brake_paints", id, false);
            o["tuning_brakes"] = Catalog.Brake(Arg(c, "brake_id"));
            return o;
        }

        /// <summary>Form fields "key[i][part|color|mode]", i from 0 without gaps, as WheelPaint / BrakePaint entries.</summary>
        static JsonArray Paints(Dictionary<string, string> c, string key, int carId, bool withCarId)
        {
            var list = new JsonArray();
            for (int i = 0; c.ContainsKey(key + "[" + i + "][part]"); i++)
            {
                var p = new JsonObject { ["id"] = carId * 100 + i + 1 };
                if (withCarId) p["ucar_id"] = carId;
                foreach (string f in new[] { "part", "color", "mode" }) p[f] = Str(c, key + "[" + i + "][" + f + "]");
                list.Add(p);
            }
            return list;
        }

        // ---- feedback
        string SaveFeedback(Dictionary<string, string> a, string appToken)
        {
            var f = new Feedback { AppType = Str(a, "apptype"), SenderType = Str(a, "sendertype"), Email = Str(a, "email"),
                Topic = Str(a, "topic"), Text = Str(a, "text"), AppToken = appToken };
            if (!f.Email.Contains('@') || f.Text.Trim() == "") return Err(BadArgs, "E-mail and text are required");
            Feedbacks.Add(f);
            Console.WriteLine("[server] feedback #" + Feedbacks.Count + " from " + f.Email + " (sendertype " + f.SenderType + "; " + f.AppType + "): ["
                + f.Topic + "] " + f.Text);
            return Ok(new JsonObject { ["id"] = Feedbacks.Count });
        }
    }
}
