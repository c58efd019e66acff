using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using StandIn.Server;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SeldaDex.Tests
{
    // The stand-in servers in this process on a free loopback port, and the stand-in phone started as
    // README's start does (PhoneHost, http_proxy pointing at the servers), with its own data folder.
    public sealed class PhoneSession : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "seldadex-" + Guid.NewGuid().ToString("N"));
        public readonly StringWriter ServerLog = new StringWriter();
        public readonly string Url;
        readonly WebApplication server;

        readonly string serverData, changedData;

        // serverData: the server's data folder, by default the one built beside the tests.
        public PhoneSession(string serverData = null)
        {
            this.serverData = serverData ?? Path.Combine(AppContext.BaseDirectory, "data");
            server = StandInServer.Build("http://127.0.0.1:0", this.serverData, TextWriter.Synchronized(ServerLog));
            server.StartAsync().Wait();
            Url = server.Urls.First();
        }

        // The server runs on a copy of the built data folder that change has edited; the copy goes with the session.
        public PhoneSession(Action<string> change) : this(CopyData(change)) => changedData = serverData;

        static string CopyData(Action<string> change)
        {
            string from = Path.Combine(AppContext.BaseDirectory, "data"), to = Path.Combine(Path.GetTempPath(), "seldadex-data-" + Guid.NewGuid().ToString("N"));
            foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(f.Replace(from, to)));
                File.Copy(f, f.Replace(from, to));
            }
            change(to);
            return to;
        }

        // Runs the phone on these input lines (then quit) and returns what it printed.
        public string Run(params string[] commands)
        {
            var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "PhoneHost.dll") + "\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8, UseShellExecute = false,
            };
            psi.Environment["PHONE_DATA"] = Data;
            psi.Environment["http_proxy"] = Url;
            psi.Environment["WEIBO_API"] = "http://api.weibo.com/";
            using var p = Process.Start(psi);
            var err = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            foreach (var c in commands) p.StandardInput.WriteLine(c);
            p.StandardInput.WriteLine("quit");
            p.StandardInput.Close();
            if (!p.WaitForExit(120000)) { p.Kill(true); throw new TimeoutException(output.Result); }
            return output.Result + err.Result;
        }

        public string IsolatedFile(string name) => File.ReadAllText(Path.Combine(Data, "isolated", name));

        public void Dispose()
        {
            server.StopAsync().Wait();
            try { Directory.Delete(Data, true); } catch (IOException) { }
            if (changedData != null) Directory.Delete(changedData, true);
        }
    }
}
