// Stand-in of every server the app and its SDKs call: one HTTP server that is also a forward proxy for their hosts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace StandIn.Server
{
    public static class StandInServer
    {
        public static WebApplication Build(string url, string dataDir) => Build(url, dataDir, null);

        // Routes on the path only, so absolute-form (proxy) and origin-form requests are served alike.
        // With a state file, what the server was given is kept across starts.
        public static WebApplication Build(string url, string dataDir, TextWriter log, string stateFile = null)
        {
            var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
            builder.WebHost.UseKestrelCore().UseUrls(url);
            var app = builder.Build();
            var site = new Site(dataDir) { Log = log, StatePath = stateFile };
            app.Run(async c =>
            {
                var r = await site.Handle(c.Request);
                c.Response.StatusCode = r.Status;
                c.Response.ContentType = r.Type;
                c.Response.ContentLength = r.Body.Length;
                await c.Response.Body.WriteAsync(r.Body);
                if (log != null)
                {
                    string q = c.Request.QueryString.Value;
                    log.WriteLine("[server] {0} {1}{2}{3} -> {4}", c.Request.Method, c.Request.Host, c.Request.Path,
                        q.Length > 80 ? q.Substring(0, 80) + "…" : q, r.Status);
                }
            });
            return app;
        }

        public static void Main(string[] args)
        {
            string url = Environment.GetEnvironmentVariable("ASPNETCORE_URLS") ?? "http://127.0.0.1:8642";
            string data = Path.Combine(AppContext.BaseDirectory, "data"), state = null;
            for (int i = 0; i + 1 < args.Length; i++)
                switch (args[i])
                {
                    case "--urls": url = args[++i]; break;
                    case "--port": url = "http://127.0.0.1:" + args[++i]; break;
                    case "--data": data = args[++i]; break;
                    case "--state": state = args[++i]; break;
                }
            var app = Build(url, data, Console.Out, state);
            Console.WriteLine("[server] listening on " + url);
            app.Run();
        }
    }

    record Reply(int Status, string Type, byte[] Body);

    partial class Site
    {
        readonly string dir;
        public TextWriter Log;
        readonly object gate = new object();
        readonly Dictionary<string, string> files = new Dictionary<string, string>(); // URL path -> picture in data/img
        readonly JsonNode cms;
        readonly string category, verifyKey;
        readonly List<JsonObject> products = new List<JsonObject>();
        readonly Dictionary<string, List<JsonObject>> chapters = new Dictionary<string, List<JsonObject>>();
        readonly Dictionary<string, List<JsonObject>> pages = new Dictionary<string, List<JsonObject>>(); // "pid" or "pid/cid"
        readonly Dictionary<string, string> sessions = new Dictionary<string, string>(); // cms uid -> sid
        long lastUid;
        readonly Dictionary<string, string> dids = new Dictionary<string, string>(); // imei -> device id
        readonly Dictionary<string, List<JsonObject>> channels = new Dictionary<string, List<JsonObject>>();
        readonly Dictionary<string, (string Password, List<JsonObject> Items)> captures = new Dictionary<string, (string, List<JsonObject>)>();
        readonly JsonArray topics, apps, ads;

        public Site(string dataDir)
        {
            dir = dataDir;
            foreach (var f in Directory.GetFiles(Path.Combine(dir, "img")))
                files["/img/" + Path.GetFileName(f)] = Path.GetFileName(f);
            cms = Load("cms.json");
            category = (string)cms["category"];
            verifyKey = (string)cms["verify_key"];
            foreach (var u in cms["users"].AsArray()) sessions[(string)u] = null;
            lastUid = sessions.Keys.Select(long.Parse).DefaultIfEmpty(10000).Max();
            var res = new Uri((string)cms["resfile"]);
            string Res(string rel, string img) { files[res.AbsolutePath + rel] = img; return rel; }
            foreach (var p in cms["products"].AsArray())
            {
                string pid = (string)p["_id"];
                var chs = p["chapters"] as JsonArray;
                products.Add(new JsonObject { ["_id"] = pid, ["name"] = (string)p["name"], ["multiLeveled"] = chs != null ? "Y" : "N", ["previewMap"] = Res(pid + "/" + pid + ".jpg", (string)p["img"]) });
                if (chs == null) { pages[pid] = Pages(pid, pid, p["pages"], res, Res); continue; }
                chapters[pid] = chs.Select((c, i) => new JsonObject
                {
                    ["_id"] = (string)c["_id"], ["productId"] = pid, ["index"] = (i + 1).ToString(), ["name"] = (string)c["name"],
                    ["previewMap"] = Res(pid + "/" + (string)c["_id"] + ".jpg", (string)c["img"])
                }).ToList();
                foreach (var c in chs) pages[pid + "/" + (string)c["_id"]] = Pages(pid, (string)c["_id"], c["pages"], res, Res);
            }
            var feed = Load("feed.json");
            string host = (string)feed["img_host"];
            string Img(string path, string img) { files[path] = img; return host + path; }
            foreach (var ch in feed["channels"].AsObject())
                channels[ch.Key] = ch.Value.AsArray().Select(i => new JsonObject
                {
                    ["weibo_id"] = (string)i["id"], ["furl"] = Img("/feed/t/" + i["id"] + ".jpg", (string)i["img"]),
                    ["surl"] = Img("/feed/o/" + i["id"] + ".jpg", (string)i["img"]),
                    ["ourl"] = Img("/feed/r/" + i["id"] + ((bool?)i["gif"] == true ? ".gif" : ".jpg"), (string)i["img"])
                }).ToList();
            foreach (var a in feed["captures"].AsArray())
                captures[(string)a["account_name"]] = ((string)a["password"], a["items"].AsArray().Select(i => new JsonObject
                {
                    ["weibo_id"] = (string)i["id"], ["murl"] = Img("/feed/m/" + i["id"] + ".jpg", (string)i["img"])
                }).ToList());
            topics = Load("topics.json").AsArray();
            apps = Load("apps.json").AsArray();
            ads = Load("ads.json").AsArray();
            LoadWeibo();
        }

        static List<JsonObject> Pages(string pid, string owner, JsonNode list, Uri res, Func<string, string, string> reg) =>
            list.AsArray().Select((img, i) =>
            {
                string name = owner + "-" + (i + 1).ToString("000") + ".jpg";
                return new JsonObject { ["name"] = name, ["path"] = res + reg(pid + "/" + name, (string)img) };
            }).ToList();

        JsonNode Load(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, name)), null,
            new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });

        public async Task<Reply> Handle(HttpRequest q)
        {
            string p = q.Path.Value ?? "/";
            // The app joins base URLs and paths that both carry the segment: /garravik/garravik/…, /cms/cms/….
            if (p.StartsWith("/garravik/garravik/")) p = p.Substring(9);
            else if (p.StartsWith("/cms/cms/")) p = p.Substring(4);
            var a = q.Query;
            switch (p)
            {
                case "/core/entry": return CmsEntry(a["data"], a["verify"]);
                case "/cms/user/get_did": return Did(a["imei"]);
                case "/garravik/weibo/channel":
                    if (!channels.TryGetValue(a["account_name"].ToString(), out var ch)) return Status("fail");
                    return Status("ok", Page(ch, Num(a["page"], 1), Num(a["count"], 20)));
                case "/garravik/wbcapture/wbcapture":
                    if (!captures.TryGetValue(a["account_name"].ToString(), out var cap) || cap.Password != a["password"]) return Status("fail");
                    return Status("ok", Page(cap.Items, Num(a["page"], 1), Num(a["count"], 18)));
                case "/garravik/manage/apis/wallpaper_show": return Status("ok", Page(topics, Num(a["page"], 1), Num(a["count"], 100)));
                case "/garravik/manage/apis/recommend_apps": return Status("ok", Page(apps, 1, apps.Count));
                case "/garravik/statistc/get_ad_productid": return Status("ok", Page(ads, 1, ads.Count));
                case "/analytics/check_update": return Update(a["version"]);
            }
            if (p.StartsWith("/oauth2/") || p.StartsWith("/2/")) return await Weibo(q, p);
            if (p.StartsWith("/qc_pic/wp/status/cartoon/") && p.EndsWith(".json"))
            {
                // The switch file: the body is exactly "on" or "off", read from data at each request.
                var v = Load("switch.json")[p.Substring(26, p.Length - 31)];
                return v == null ? NotFound : new Reply(200, "text/plain", Encoding.UTF8.GetBytes((string)v));
            }
            return Picture(p) ?? NotFound;
        }

        Reply Picture(string p)
        {
            lock (gate)
                if (uploads.TryGetValue(p, out var up)) return new Reply(200, up.Type, up.Bytes);
            if (!files.TryGetValue(p, out var f)) return null;
            return new Reply(200, "image/jpeg", File.ReadAllBytes(Path.Combine(dir, "img", f)));
        }

        // E1: GET /core/entry?data=<base64 JSON>&verify=<MD5 upper of data+key>, the query decoded as a form ('+' is a space).
        Reply CmsEntry(string data, string verify)
        {
            if (data == null || !string.Equals(verify, Md5(data + verifyKey), StringComparison.OrdinalIgnoreCase))
                return Json(new JsonObject { ["error"] = "bad data or verify" }, 403);
            JsonNode env;
            try { env = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(data))); }
            catch (Exception) { return Json(new JsonObject { ["error"] = "bad data" }, 400); }
            var act = env["actions"]?[0];
            string a = (string)act?["a"];
            var args = act?["args"] as JsonObject ?? new JsonObject();
            string S(string k) => args[k]?.ToString() ?? env[k]?.ToString();
            JsonObject r;
            string sid = null;
            lock (gate)
                switch (a)
                {
                    case "register":
                        string uid = (++lastUid).ToString();
                        sessions[uid] = sid = Guid.NewGuid().ToString("N");
                        r = new JsonObject { ["uid"] = uid };
                        Save();
                        break;
                    case "login":
                        if (!sessions.ContainsKey(S("uid") ?? "")) { r = new JsonObject { ["error"] = "unknown uid" }; break; }
                        sessions[S("uid")] = sid = Guid.NewGuid().ToString("N");
                        r = new JsonObject { ["uid"] = S("uid") };
                        Save();
                        break;
                    case "getlist": r = CmsList(S("parentId") == category || S("cId") == category ? products : null, args); break;
                    case "getsubList": r = CmsList(chapters.GetValueOrDefault(S("pId") ?? ""), args); break;
                    case "getfileList": r = CmsList(pages.GetValueOrDefault(S("pId") ?? ""), args); break;
                    case "getsubFile": r = CmsList(pages.GetValueOrDefault(S("pId") + "/" + S("subId")), args); break;
                    default: r = new JsonObject { ["error"] = "unknown action " + a }; break;
                }
            Log?.WriteLine("[server] cms {0} uid={1} -> {2}", a, env["uid"], r.ToJsonString());
            var ans = new JsonObject();
            if (sid != null) ans["sid"] = sid;
            ans["results"] = new JsonArray(new JsonObject { ["a"] = a, ["r"] = r });
            return Json(ans);
        }

        static JsonObject CmsList(IReadOnlyList<JsonNode> items, JsonObject args)
        {
            items ??= new List<JsonNode>();
            int num = Num(args["num"]?.ToString(), 20);
            return new JsonObject { ["totalPage"] = (items.Count + num - 1) / num, ["data"] = Page(items, Num(args["page"]?.ToString(), 1), num) };
        }

        // E2: a device id per imei, kept.
        Reply Did(string imei)
        {
            if (string.IsNullOrEmpty(imei)) return Status("fail");
            lock (gate)
            {
                if (!dids.TryGetValue(imei, out var did)) { dids[imei] = did = "D-" + (dids.Count + 1).ToString("0000"); Save(); }
                return Json(new JsonObject { ["status"] = "ok", ["data"] = did });
            }
        }

        // Update check for the analytics SDK stand-in:
        // GET /analytics/check_update?appkey=K&version=1.0.0.0 -> {"update":"Yes|No","version":newest,"update_log":…,"path":product id}
        Reply Update(string version)
        {
            if (!Version.TryParse(version ?? "", out var sent)) return Json(new JsonObject { ["error"] = "version missing" }, 400);
            var newest = Load("update.json").AsObject();
            newest["update"] = sent < Version.Parse((string)newest["version"]) ? "Yes" : "No";
            return Json(newest);
        }

        static JsonArray Page(IEnumerable<JsonNode> items, int page, int num) =>
            new JsonArray(items.Skip((page - 1) * num).Take(num).Select(i => i.DeepClone()).ToArray());

        static Reply Status(string status, JsonArray data = null) =>
            Json(new JsonObject { ["status"] = status, ["data"] = data ?? new JsonArray() });

        static int Num(string s, int d) => int.TryParse(s, out var v) && v > 0 ? v : d;

        static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s)));

        static readonly JsonSerializerOptions Opts = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static Reply Json(JsonNode n, int status = 200) => new Reply(status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(n.ToJsonString(Opts)));
        static readonly Reply NotFound = new Reply(404, "text/plain", Encoding.UTF8.GetBytes("not found"));
    }
}
