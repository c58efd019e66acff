// Stand-in of the Windows Phone platform: System.ComponentModel.BackgroundWorker (the phone's own, in System.Windows):
// DoWork on a pool thread, RunWorkerCompleted on the starter's context; the host waits for the whole run.
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace System.ComponentModel
{
    public delegate void DoWorkEventHandler(object sender, DoWorkEventArgs e);
    public delegate void RunWorkerCompletedEventHandler(object sender, RunWorkerCompletedEventArgs e);

    public class DoWorkEventArgs : CancelEventArgs
    {
        public DoWorkEventArgs(object argument) { Argument = argument; }
        public object Argument { get; }
        public object Result { get; set; }
    }

    public class AsyncCompletedEventArgs : EventArgs
    {
        public AsyncCompletedEventArgs(Exception error, bool cancelled, object userState) { Error = error; Cancelled = cancelled; UserState = userState; }
        public Exception Error { get; }
        public bool Cancelled { get; }
        public object UserState { get; }

        protected void RaiseExceptionIfNecessary()
        {
            if (Error != null) throw new TargetInvocationException("An exception occurred during the operation.", Error);
            if (Cancelled) throw new InvalidOperationException("Operation has been cancelled.");
        }
    }

    public class RunWorkerCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly object _result;
        public RunWorkerCompletedEventArgs(object result, Exception error, bool cancelled) : base(error, cancelled, null) { _result = result; }
        public object Result { get { RaiseExceptionIfNecessary(); return _result; } }
    }

    /// <summary>
    /// There is no ReportProgress, ProgressChanged or WorkerReportsProgress here, unlike the
    /// platform's BackgroundWorker.
    /// </summary>
    public class BackgroundWorker
    {
        public event DoWorkEventHandler DoWork;
        public event RunWorkerCompletedEventHandler RunWorkerCompleted;
        public bool IsBusy { get; private set; }
        public bool CancellationPending { get; private set; }
        public bool WorkerSupportsCancellation { get; set; }

        public void RunWorkerAsync() => RunWorkerAsync(null);

        public void RunWorkerAsync(object argument)
        {
            if (IsBusy) throw new InvalidOperationException("This BackgroundWorker is currently busy and cannot run multiple tasks concurrently.");
            IsBusy = true;
            CancellationPending = false;
            var ctx = SynchronizationContext.Current;
            // The run is counted as pending host work until Finish has run, so the host waits for
            // the completion handler too; the platform class keeps no such count.
            Microsoft.Phone.StandIn.Phone.BeginWork();
            Task.Run(() =>
            {
                var e = new DoWorkEventArgs(argument);
                Exception error = null;
                try { DoWork?.Invoke(this, e); }
                catch (Exception ex) { error = ex; }
                var done = new RunWorkerCompletedEventArgs(e.Cancel ? null : e.Result, error, e.Cancel);
                void Finish()
                {
                    try { IsBusy = false; CancellationPending = false; RunWorkerCompleted?.Invoke(this, done); }
                    catch (Exception ex) when (ctx == null)
                    {
                        // Off the UI thread an exception goes to the app as on the UI thread.
                        var info = ExceptionDispatchInfo.Capture(ex);
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => info.Throw());
                    }
                    finally { Microsoft.Phone.StandIn.Phone.EndWork(); }
                }
                if (ctx != null) ctx.Post(_ => Finish(), null); else Finish();
            });
        }

        public void CancelAsync()
        {
            if (!WorkerSupportsCancellation) throw new InvalidOperationException("This BackgroundWorker states that it doesn't support cancellation. Modify WorkerSupportsCancellation to state that it does support cancellation.");
            CancellationPending = true;
        }
    }
}
