// Stand-in of the Weibo API (oauth2/access_token, statuses, friendships) as the Weibo SDK stand-in calls it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace StandIn.Server
{
    partial class Site
    {
        class WUser { public string Uid, Name, Login, Password; public HashSet<string> Follows; }
        class WStatus { public long Id; public string Uid, Text, Created, Pic; }

        readonly Dictionary<string, (string Type, byte[] Bytes)> uploads = new Dictionary<string, (string, byte[])>(); // URL path -> posted picture
        readonly Dictionary<string, string> clients = new Dictionary<string, string>();
        readonly List<WUser> users = new List<WUser>();
        readonly List<WStatus> statuses = new List<WStatus>();
        readonly Dictionary<string, WUser> tokens = new Dictionary<string, WUser>();
        long lastStatus;

        void LoadWeibo()
        {
            var w = Load("weibo.json");
            foreach (var c in w["clients"].AsObject()) clients[c.Key] = (string)c.Value;
            foreach (var u in w["users"].AsArray())
            {
                users.Add(new WUser
                {
                    Uid = (string)u["uid"], Name = (string)u["screen_name"], Login = (string)u["username"], Password = (string)u["password"],
                    Follows = u["follows"].AsArray().Select(f => (string)f).ToHashSet()
                });
                foreach (var s in u["statuses"].AsArray())
                {
                    var st = new WStatus { Id = (long)s["id"], Uid = (string)u["uid"], Text = (string)s["text"], Created = (string)s["created_at"] };
                    if (s["img"] != null) files[st.Pic = "/pic/" + st.Id + ".jpg"] = (string)s["img"];
                    statuses.Add(st);
                }
            }
            lastStatus = statuses.Select(s => s.Id).DefaultIfEmpty(3600000000000100).Max();
        }

        async Task<Reply> Weibo(HttpRequest q, string p)
        {
            var form = q.HasFormContentType ? await q.ReadFormAsync() : null;
            string P(string k) => form != null && form.ContainsKey(k) ? form[k].ToString() : q.Query.ContainsKey(k) ? q.Query[k].ToString() : null;
            bool post = HttpMethods.IsPost(q.Method);
            if (p == "/oauth2/access_token")
            {
                if (!post) return WErr(p, 10021, "HTTP METHOD is not suported for this request!");
                if (P("client_id") == null || !clients.TryGetValue(P("client_id"), out var secret) || secret != P("client_secret"))
                    return WErr(p, 21324, "invalid_client");
                if (P("grant_type") != "password") return WErr(p, 21328, "unsupported_grant_type");
                WUser who;
                lock (gate) who = users.FirstOrDefault(u => u.Login == P("username") && u.Password == P("password"));
                if (who == null) return WErr(p, 21302, "username or password error!");
                string token = "2.00" + Guid.NewGuid().ToString("N");
                lock (gate) { tokens[token] = who; Save(); }
                // The token is never checked for age here, although expires_in is reported; real
                // Weibo access tokens stop working after that time.
                return Json(new JsonObject { ["access_token"] = token, ["expires_in"] = 157679999, ["remind_in"] = "157679999", ["uid"] = who.Uid });
            }
            string auth = q.Headers.Authorization.ToString(), tok = P("access_token");
            if (auth.StartsWith("OAuth2 ") || auth.StartsWith("Bearer ")) tok = auth.Substring(auth.IndexOf(' ') + 1).Trim();
            WUser me = null;
            lock (gate) if (tok != null) tokens.TryGetValue(tok, out me);
            if (me == null) return WErr(p, 21332, "invalid_access_token");
            string root = q.Scheme + "://" + q.Host;
            if (p == "/2/statuses/home_timeline.json")
            {
                if (post) return WErr(p, 10021, "HTTP METHOD is not suported for this request!");
                lock (gate)
                {
                    var mine = statuses.Where(s => (s.Uid == me.Uid || me.Follows.Contains(s.Uid)) && (P("feature") != "1" || s.Pic != null))
                        .OrderByDescending(s => s.Id).ToList();
                    int count = Math.Min(Num(P("count"), 20), 100);
                    return Json(new JsonObject
                    {
                        ["statuses"] = new JsonArray(mine.Skip((Num(P("page"), 1) - 1) * count).Take(count).Select(s => (JsonNode)StatusJson(s, root)).ToArray()),
                        ["total_number"] = mine.Count
                    });
                }
            }
            if (!post) return WErr(p, 10021, "HTTP METHOD is not suported for this request!");
            switch (p)
            {
                case "/2/statuses/update.json":
                case "/2/statuses/upload.json":
                    string text = P("status") ?? "";
                    if (text.Trim().Length == 0) return WErr(p, 20008, "content is null!");
                    if (text.Length > 140) return WErr(p, 20012, "Text too long, please input text less than 140 characters!");
                    var pic = form?.Files.GetFile("pic");
                    if (p.EndsWith("upload.json") && (pic == null || pic.Length == 0)) return WErr(p, 10016, "miss required parameter (pic)");
                    byte[] bytes = null;
                    if (pic != null) { var ms = new MemoryStream(); await pic.CopyToAsync(ms); bytes = ms.ToArray(); }
                    lock (gate)
                    {
                        var st = new WStatus { Id = ++lastStatus, Uid = me.Uid, Text = text, Created = Now() };
                        if (p.EndsWith("upload.json"))
                        {
                            bool png = pic.ContentType == "image/png";
                            uploads[st.Pic = "/pic/" + st.Id + (png ? ".png" : ".jpg")] = (png ? "image/png" : "image/jpeg", bytes);
                        }
                        statuses.Add(st);
                        Save();
                        return Json(StatusJson(st, root));
                    }
                case "/2/friendships/create.json":
                    lock (gate)
                    {
                        string uid = P("uid"), sn = P("screen_name");
                        var who = users.FirstOrDefault(u => !string.IsNullOrEmpty(uid) ? u.Uid == uid : !string.IsNullOrEmpty(sn) && u.Name == sn);
                        if (who == null) return WErr(p, 20003, "User does not exists!");
                        if (who == me) return WErr(p, 20504, "You can not follow yourself!");
                        if (!me.Follows.Add(who.Uid)) return WErr(p, 20506, "Already followed!");
                        Save();
                        return Json(UserJson(who));
                    }
            }
            // Any path not handled above answers error 10014 here, while the real Weibo API serves
            // many more endpoints, such as users/show and statuses/user_timeline.
            return WErr(p, 10014, "Request api not found!");
        }

        JsonObject StatusJson(WStatus s, string root)
        {
            // A status here carries only these fields, the pictures and the user, whereas a real
            // Weibo status also has fields such as source, reposts_count and comments_count.
            var o = new JsonObject { ["created_at"] = s.Created, ["id"] = s.Id, ["idstr"] = s.Id.ToString(), ["text"] = s.Text };
            if (s.Pic != null)
            {
                // All three sizes point at the same stored picture, unlike Weibo, which serves a
                // small, a medium and an original version.
                o["thumbnail_pic"] = root + s.Pic;
                o["bmiddle_pic"] = root + s.Pic;
                o["original_pic"] = root + s.Pic;
            }
            o["user"] = UserJson(users.First(u => u.Uid == s.Uid));
            return o;
        }

        /// <summary>
        /// Only the id and names are given; a real Weibo user object also carries fields such as
        /// profile_image_url and followers_count.
        /// </summary>
        static JsonObject UserJson(WUser u) => new JsonObject { ["id"] = u.Uid, ["idstr"] = u.Uid, ["screen_name"] = u.Name, ["name"] = u.Name };

        static string Now()
        {
            var n = DateTimeOffset.Now;
            return n.ToString("ddd MMM dd HH:mm:ss ", CultureInfo.InvariantCulture) + (n.Offset < TimeSpan.Zero ? "-" : "+") + n.Offset.ToString("hhmm") + n.ToString(" yyyy", CultureInfo.InvariantCulture);
        }

        // Weibo's error answer: HTTP 400 with {"error","error_code","request"}.
        static Reply WErr(string path, int code, string error) =>
            Json(new JsonObject { ["error"] = error, ["error_code"] = code, ["request"] = path }, 400);
    }
}
