// Stand-in of the phone's UI thread: the host starts it and runs its work on it.
using System;
using System.Threading;
using System.Windows.Threading;

namespace Microsoft.Phone.StandIn
{
    public static class UIThread
    {
        public static event Action<Exception> Terminated;

        public static Dispatcher Dispatcher => Dispatcher.UI;

        public static Dispatcher Start()
        {
            var d = Dispatcher.UI;
            if (d.Running && !d.Stopped) return d;
            if (d.Running || d.Stopped) d = Dispatcher.CreateNew();
            System.Windows.Controls.Primitives.Popup.OpenPopups.Clear();
            d.Running = true;
            d.Thread = new Thread(d.Loop) { IsBackground = true, Name = "UI" };
            d.Thread.Start();
            return d;
        }

        public static void Stop() => Dispatcher.UI.Stop();

        public static bool IsRunning => Dispatcher.UI.Running && !Dispatcher.UI.Stopped;

        public static void Invoke(Action a)
        {
            var d = Dispatcher.UI;
            if (d.CheckAccess()) { a(); return; }
            if (d.Stopped) return;
            using (var done = new ManualResetEventSlim())
            {
                d.Post(() => { try { d.Run(a); } finally { done.Set(); } });
                while (!done.Wait(50)) if (d.Stopped) return;
            }
        }

        public static T Invoke<T>(Func<T> f) { T r = default; Invoke(() => { r = f(); }); return r; }

        public static bool WaitIdle(int ms) => Dispatcher.UI.WaitIdle(ms);

        internal static void RaiseTerminated(Exception ex) => Terminated?.Invoke(ex);
    }
}
