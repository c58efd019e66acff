// Stand-in of the Umeng analytics SDK for Windows Phone: UmengAnalytics prints [umeng] lines and asks the stand-in server for updates.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace UmengSDK
{
    public class UpdateEventArgs : EventArgs
    {
        public bool update { get; set; }
        public bool Handled { get; set; }
        public string VersionName { get; set; }
        public string UpdateLog { get; set; }
        public string ProductID { get; set; }
    }

    public static class UmengAnalytics
    {
        public delegate void UpdateEventHandler(int statusCode, UpdateEventArgs e);
        public static event UpdateEventHandler UpdateEvent;

        static void Log(string line) { Microsoft.Phone.StandIn.Phone.Out.WriteLine("[umeng] " + line); }

        public static void setDebug(bool debug) { }
        /// <summary>
        /// These calls only print a line; the real Umeng SDK records launches, events, pages and
        /// errors and sends them to Umeng's analytics service.
        /// </summary>
        public static void onLaunching(string appKey, params string[] channel) { Log("launching " + appKey + " " + string.Join(",", channel)); }
        public static void onActivated(string appKey, params string[] channel) { Log("activated " + appKey + " " + string.Join(",", channel)); }
        public static void onEvent(string eventId) { Log("event " + eventId); }
        public static void onEvent(string eventId, Dictionary<string, string> attributes) { Log("event " + eventId + " " + string.Join(",", attributes.Select(a => a.Key + "=" + a.Value))); }
        public static void onPageStart(string pageName) { Log("page start " + pageName); }
        public static void onPageEnd(string pageName) { Log("page end " + pageName); }
        public static void reportError(string error) { Log("error " + error); }

        // Asks the stand-in's update check with the manifest's version; UpdateEvent follows later on a pool thread.
        public static void update(string appKey)
        {
            string version = null;
            try { version = (string)XDocument.Load("Properties/WMAppManifest.xml").Descendants().First(x => x.Name.LocalName == "App").Attribute("Version"); }
            catch (Exception) { }
            if (version == null) version = System.Windows.Application.Current.GetType().Assembly.GetName().Version.ToString();
            // The stand-in server answers {"update":"Yes|No","version","update_log","path":product id}.
            string url = "http://www.umeng.com/analytics/check_update?appkey=" + Uri.EscapeDataString(appKey) + "&version=" + Uri.EscapeDataString(version);
            Microsoft.Phone.StandIn.Phone.BeginWork();
            Task.Run(async () =>
            {
                var e = new UpdateEventArgs();
                int status = 0;
                try
                {
                    // With no network the phone reaches no server.
                    if (Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType == Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.None)
                        throw new HttpRequestException("no network");
                    using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                    using (var doc = JsonDocument.Parse(await http.GetStringAsync(url)))
                    {
                        var o = doc.RootElement;
                        e.update = Str(o, "update") == "Yes";
                        e.VersionName = Str(o, "version");
                        e.UpdateLog = Str(o, "update_log");
                        e.ProductID = Str(o, "path");
                    }
                }
                catch (Exception) { status = -1; }
                Log("update " + (status != 0 ? "failed" : e.update ? "Yes " + e.VersionName : "No"));
                var handler = UpdateEvent;
                try { if (handler != null) handler(status, e); }
                finally { Microsoft.Phone.StandIn.Phone.EndWork(); }
            });
        }

        static string Str(JsonElement o, string name)
        {
            JsonElement v;
            return o.TryGetProperty(name, out v) ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : "";
        }
    }
}
