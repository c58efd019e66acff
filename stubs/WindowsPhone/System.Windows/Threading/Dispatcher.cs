// Stand-in of the Windows Phone platform: System.Windows.Threading (Dispatcher on one UI thread, DispatcherTimer).
using System;
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherOperation { }

    public class Dispatcher
    {
        static Dispatcher _ui = new Dispatcher();
        internal static Dispatcher UI => _ui;
        readonly Queue<Action> _queue = new Queue<Action>();
        internal Thread Thread;
        internal bool Running, Stopped;
        int _busy, _pending;

        internal static Dispatcher CreateNew() { _ui = new Dispatcher(); return _ui; }

        public bool CheckAccess() => Thread.CurrentThread == Thread;
        public DispatcherOperation BeginInvoke(Action a) { Post(a); return new DispatcherOperation(); }
        public DispatcherOperation BeginInvoke(Delegate d, params object[] args) { Post(() => d.DynamicInvoke(args)); return new DispatcherOperation(); }

        internal void Post(Action a)
        {
            if (a == null) throw new ArgumentNullException();
            lock (_queue) { if (Stopped) return; _queue.Enqueue(a); Monitor.PulseAll(_queue); }
        }

        internal void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UISynchronizationContext(this));
            while (true)
            {
                Action a;
                lock (_queue)
                {
                    while (_queue.Count == 0 && !Stopped) Monitor.Wait(_queue);
                    if (Stopped) return;
                    a = _queue.Dequeue(); _busy = 1;
                }
                Run(a);
                lock (_queue) { _busy = 0; Monitor.PulseAll(_queue); }
            }
        }

        internal void Run(Action a)
        {
            try { a(); }
            catch (Exception ex)
            {
                if (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                bool handled = false;
                try { handled = Application.Current != null && Application.Current.RaiseUnhandledException(ex); }
                catch (Exception ex2) { ex = ex2; }
                if (!handled) { Stop(); Microsoft.Phone.StandIn.UIThread.RaiseTerminated(ex); }
            }
        }

        // Outside work that will post back (a download): WaitIdle waits for it too. Call with +1 when it starts, -1 when it has posted its result.
        internal void AddPending(int delta) { lock (_queue) { _pending += delta; Monitor.PulseAll(_queue); } }

        internal void Stop() { lock (_queue) { Stopped = true; _queue.Clear(); Monitor.PulseAll(_queue); } }

        internal bool WaitIdle(int ms)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            lock (_queue)
            {
                while (!Stopped && (_queue.Count > 0 || _busy != 0 || _pending != 0))
                {
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return false;
                    Monitor.Wait(_queue, left);
                }
                return true;
            }
        }
    }

    sealed class UISynchronizationContext : SynchronizationContext
    {
        readonly Dispatcher _d;
        public UISynchronizationContext(Dispatcher d) { _d = d; }
        public override void Post(SendOrPostCallback cb, object state) => _d.Post(() => cb(state));
        public override void Send(SendOrPostCallback cb, object state)
        {
            if (_d.CheckAccess()) cb(state); else Microsoft.Phone.StandIn.UIThread.Invoke(() => cb(state));
        }
        public override SynchronizationContext CreateCopy() => this;
    }

    public class DispatcherTimer
    {
        readonly Dispatcher _d = Dispatcher.UI;
        Timer _timer;
        int _pending;
        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            IsEnabled = true;
            var ms = Math.Max(16, (long)Interval.TotalMilliseconds);
            _timer?.Dispose();
            _timer = new Timer(_ => Fire(), null, ms, ms);
        }

        public void Stop() { IsEnabled = false; _timer?.Dispose(); _timer = null; }

        void Fire()
        {
            if (_d.Stopped) { Stop(); return; }
            if (Interlocked.Exchange(ref _pending, 1) == 1) return;
            _d.Post(() => { _pending = 0; if (IsEnabled) Tick?.Invoke(this, EventArgs.Empty); });
        }
    }
}
