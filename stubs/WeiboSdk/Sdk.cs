// Stand-in of the Weibo SDK for Windows Phone: settings, results, commands, SdkNetEngine and ClientOAuth over real HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Hammock;
using Hammock.Web;
using Microsoft.Phone.Net.NetworkInformation;

namespace WeiboSdk
{
    public static class SdkData
    {
        public static string AppKey = "";
        public static string AppSecret = "";
        public static string RedirectUri = "";
    }

    public enum SdkErrCode { SUCCESS, NET_UNUSUAL, SERVER_ERR, TIMEOUT }

    public enum SdkRequestType { FRIENDS_TIMELINE }

    public class SdkResponse
    {
        public SdkErrCode errCode;
        public string specificCode = "";
        public string content = "";
    }

    public class SdkAuthError
    {
        public SdkErrCode errCode;
        public string specificCode = "";
        public string errMessage = "";
    }

    public class SdkAuth2Res
    {
        public string accesssToken;
        public string refleshToken;
        public string expriesIn;
        public string uid;
    }

    public delegate void OAuth2LoginBack(bool isSucess, SdkAuthError err, SdkAuth2Res response);

    public class SdkCmdBase
    {
        public string acessToken;
    }

    public class cmdNormalMessages : SdkCmdBase
    {
        public string count;
        public string page;
        public string feature;
    }

    public class SdkNetEngine
    {
        public delegate void SdkCallBack(SdkRequestType type, SdkResponse response);
        public delegate void RequestBack(SdkResponse response);

        /// <summary>
        /// The WEIBO_API environment variable can point every request elsewhere, unlike the real
        /// SDK, which sends to api.weibo.com.
        /// </summary>
        internal static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("WEIBO_API");
                root = string.IsNullOrEmpty(root) ? "https://api.weibo.com/" : root;
                return root.EndsWith("/") ? root : root + "/";
            }
        }

        public void SendRequest(RestRequest request, SdkCmdBase cmd, RequestBack callback)
        {
            string token = cmd == null ? null : cmd.acessToken;
            Complete(() => Send(request, token), r => callback(r));
        }

        public void RequestCmd(SdkRequestType type, SdkCmdBase cmd, SdkCallBack callback)
        {
            var rest = new RestRequest { Method = WebMethod.Get, Path = "statuses/home_timeline.json" };
            var msg = cmd as cmdNormalMessages;
            if (msg != null)
                foreach (var p in new[] { new WebParameter("count", msg.count), new WebParameter("page", msg.page), new WebParameter("feature", msg.feature) })
                    if (!string.IsNullOrEmpty(p.Value)) rest.Parameters.Add(p);
            Complete(() => Send(rest, cmd.acessToken), r => callback(type, r));
        }

        // Work runs on the thread pool; the result is handed back on the caller's SynchronizationContext (the UI thread).
        internal static void Complete<T>(Func<Task<T>> work, Action<T> done)
        {
            var ctx = SynchronizationContext.Current;
            Microsoft.Phone.StandIn.Phone.BeginWork();
            Task.Run(work).ContinueWith(t =>
            {
                if (ctx != null) ctx.Post(_ => { try { done(t.Result); } finally { Microsoft.Phone.StandIn.Phone.EndWork(); } }, null);
                else try { done(t.Result); } finally { Microsoft.Phone.StandIn.Phone.EndWork(); }
            });
        }

        static async Task<SdkResponse> Send(RestRequest request, string token)
        {
            var ps = request.Parameters.ToList();
            if (string.IsNullOrEmpty(token)) ps.Add(new WebParameter("source", SdkData.AppKey));
            else ps.Add(new WebParameter("access_token", token));
            string url = Root + "2/" + request.Path;
            HttpRequestMessage msg;
            if (request.Method == WebMethod.Get)
                msg = new HttpRequestMessage(HttpMethod.Get, url + "?" + string.Join("&", ps.Select(p => Uri.EscapeDataString(p.Name) + "=" + Uri.EscapeDataString(p.Value ?? ""))));
            else if (request.Files.Count == 0 && request.Fields.Count == 0)
                msg = new HttpRequestMessage(HttpMethod.Post, url) { Content = Form(ps) };
            else
            {
                var multi = new MultipartFormDataContent();
                foreach (var p in request.Fields.Concat(ps)) multi.Add(Part(new StringContent(p.Value ?? ""), p.Name, null));
                foreach (var f in request.Files)
                {
                    byte[] bytes;
                    try
                    {
                        using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                        using (var s = store.OpenFile(f[2], FileMode.Open, FileAccess.Read))
                        using (var m = new MemoryStream()) { s.CopyTo(m); bytes = m.ToArray(); }
                    }
                    catch (Exception) { return new SdkResponse { errCode = SdkErrCode.NET_UNUSUAL }; }
                    var part = new ByteArrayContent(bytes);
                    part.Headers.ContentType = new MediaTypeHeaderValue(f[3]);
                    multi.Add(Part(part, f[0], f[1]));
                }
                msg = new HttpRequestMessage(HttpMethod.Post, url) { Content = multi };
            }
            if (!string.IsNullOrEmpty(token)) msg.Headers.TryAddWithoutValidation("Authorization", "OAuth2 " + token);
            var r = await Call(msg);
            return new SdkResponse { errCode = r.Item1, specificCode = r.Item2, content = r.Item3 };
        }

        static HttpContent Part(HttpContent part, string name, string fileName)
        {
            part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + name + "\"", FileName = fileName == null ? null : "\"" + fileName + "\"" };
            return part;
        }

        internal static FormUrlEncodedContent Form(IEnumerable<WebParameter> ps)
        {
            return new FormUrlEncodedContent(ps.Select(p => new KeyValuePair<string, string>(p.Name, p.Value ?? "")));
        }

        // (code, specific code, content): Weibo's error JSON gives SERVER_ERR with its error_code and error text.
        internal static async Task<Tuple<SdkErrCode, string, string>> Call(HttpRequestMessage msg)
        {
            if (NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.None)
                return Tuple.Create(SdkErrCode.NET_UNUSUAL, "", "");
            try
            {
                using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                using (var answer = await http.SendAsync(msg))
                {
                    string body = await answer.Content.ReadAsStringAsync(), code = "";
                    try
                    {
                        using (var doc = JsonDocument.Parse(body))
                            if ((code = Str(doc.RootElement, "error_code")) != "") body = Str(doc.RootElement, "error");
                    }
                    catch (JsonException) { }
                    if (code == "" && answer.IsSuccessStatusCode) return Tuple.Create(SdkErrCode.SUCCESS, "", body);
                    return Tuple.Create(SdkErrCode.SERVER_ERR, code != "" ? code : ((int)answer.StatusCode).ToString(), body);
                }
            }
            catch (TaskCanceledException) { return Tuple.Create(SdkErrCode.TIMEOUT, "", ""); }
            catch (Exception) { return Tuple.Create(SdkErrCode.NET_UNUSUAL, "", ""); }
        }

        internal static string Str(JsonElement obj, string name)
        {
            JsonElement v;
            if (obj.ValueKind != JsonValueKind.Object || !obj.TryGetProperty(name, out v)) return "";
            return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
        }
    }

    public static class ClientOAuth
    {
        public static void GetAccessToken(string userName, string password, OAuth2LoginBack callback)
        {
            SdkNetEngine.Complete(async () =>
            {
                var msg = new HttpRequestMessage(HttpMethod.Post, SdkNetEngine.Root + "oauth2/access_token")
                {
                    Content = SdkNetEngine.Form(new[] {
                        new WebParameter("client_id", SdkData.AppKey), new WebParameter("client_secret", SdkData.AppSecret),
                        new WebParameter("grant_type", "password"), new WebParameter("username", userName), new WebParameter("password", password) })
                };
                var r = await SdkNetEngine.Call(msg);
                var err = new SdkAuthError { errCode = r.Item1, specificCode = r.Item2, errMessage = r.Item3 };
                if (r.Item1 != SdkErrCode.SUCCESS) return Tuple.Create(err, (SdkAuth2Res)null);
                try
                {
                    using (var doc = JsonDocument.Parse(r.Item3))
                    {
                        var o = doc.RootElement;
                        var res = new SdkAuth2Res
                        {
                            accesssToken = SdkNetEngine.Str(o, "access_token"), refleshToken = SdkNetEngine.Str(o, "refresh_token"),
                            expriesIn = SdkNetEngine.Str(o, "expires_in"), uid = SdkNetEngine.Str(o, "uid")
                        };
                        err.errMessage = "";
                        if (res.accesssToken != "") return Tuple.Create(err, res);
                    }
                }
                catch (JsonException) { }
                err.errCode = SdkErrCode.SERVER_ERR;
                return Tuple.Create(err, (SdkAuth2Res)null);
            }, r => callback(r.Item2 != null, r.Item1, r.Item2));
        }
    }
}
