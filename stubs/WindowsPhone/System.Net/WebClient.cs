// Stand-in of the Windows Phone platform: the phone's System.Net.WebClient (whole answer buffered, completion on the caller's context) and HttpUtility.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace System.Net
{
    public delegate void OpenReadCompletedEventHandler(object sender, OpenReadCompletedEventArgs e);

    public class OpenReadCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly Stream _result;
        internal OpenReadCompletedEventArgs(Stream result, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { _result = result; }
        public Stream Result { get { RaiseExceptionIfNecessary(); return _result; } }
    }

    public class WebClient
    {
        static readonly Dictionary<string, HttpClient> _clients = new Dictionary<string, HttpClient>();
        CancellationTokenSource _cts;

        public bool IsBusy { get; private set; }
        public event OpenReadCompletedEventHandler OpenReadCompleted;

        // One client per proxy setting: http_proxy is read at each request (the default proxy honours it).
        static HttpClient Client()
        {
            var proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY") ?? "";
            lock (_clients)
            {
                if (!_clients.TryGetValue(proxy, out var c))
                {
                    var h = new HttpClientHandler { UseCookies = false, AutomaticDecompression = DecompressionMethods.All };
                    if (proxy != "") h.Proxy = new WebProxy(proxy);
                    _clients[proxy] = c = new HttpClient(h) { Timeout = TimeSpan.FromSeconds(60) };
                }
                return c;
            }
        }

        public void OpenReadAsync(Uri address) => OpenReadAsync(address, null);

        public void OpenReadAsync(Uri address, object userToken)
        {
            if (IsBusy) throw new NotSupportedException("WebClient does not support concurrent I/O operations.");
            IsBusy = true;
            var cts = _cts = new CancellationTokenSource();
            var ctx = SynchronizationContext.Current;
            Microsoft.Phone.StandIn.Phone.BeginWork();
            Task.Run(async () =>
            {
                Stream result = null; Exception error = null;
                try
                {
                    using (var answer = await Client().GetAsync(address, cts.Token))
                    {
                        if (!answer.IsSuccessStatusCode)
                            throw new WebException("The remote server returned an error: " + answer.StatusCode + ".", WebExceptionStatus.ProtocolError);
                        result = new MemoryStream(await answer.Content.ReadAsByteArrayAsync(cts.Token));
                    }
                }
                catch (Exception e) { error = e is WebException ? e : new WebException(e.Message, e); }
                bool cancelled = cts.IsCancellationRequested;
                var args = new OpenReadCompletedEventArgs(cancelled ? null : result, cancelled ? null : error, cancelled, userToken);
                Complete(ctx, () => { if (_cts == cts) IsBusy = false; OpenReadCompleted?.Invoke(this, args); });
            });
        }

        public void CancelAsync()
        {
            _cts?.Cancel();
            IsBusy = false;
        }

        // On the caller's context (the UI thread when started there); else on this worker, an exception going to the app as on the UI thread.
        static void Complete(SynchronizationContext ctx, Action a)
        {
            try
            {
                if (ctx != null) ctx.Post(_ => a(), null);
                else a();
            }
            catch (Exception e)
            {
                var info = ExceptionDispatchInfo.Capture(e);
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => info.Throw());
            }
            finally { Microsoft.Phone.StandIn.Phone.EndWork(); }
        }
    }

    public static class HttpUtility
    {
        public static string UrlEncode(string url) => WebUtility.UrlEncode(url);
    }
}
