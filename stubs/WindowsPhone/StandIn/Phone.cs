// Stand-in of the phone itself: data folder, output of the tagged lines, network type and the user's message box answers (set by the host).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Windows;
using Microsoft.Phone.Net.NetworkInformation;

namespace Microsoft.Phone.StandIn
{
    public static class Phone
    {
        static string _data;
        static TextWriter _out = TextWriter.Synchronized(Console.Out);
        static readonly BlockingCollection<MessageBoxResult> _answers = new BlockingCollection<MessageBoxResult>();

        public static string DataFolder
        {
            get => _data ??= Path.GetFullPath("phone-data");
            set => _data = Path.GetFullPath(value);
        }

        public static TextWriter Out { get => _out; set => _out = TextWriter.Synchronized(value ?? TextWriter.Null); }

        public static NetworkInterfaceType Network { get; set; } = NetworkInterfaceType.Wireless80211;

        // Requests in flight (the phone's WebClient; other stand-ins may count theirs): the host waits for them after a command.
        static int _work;
        public static int PendingWork => Volatile.Read(ref _work);
        public static void BeginWork() => Interlocked.Increment(ref _work);
        public static void EndWork() => Interlocked.Decrement(ref _work);

        // The text of the message box waiting for an answer, else null.
        public static string OpenMessageBox { get; private set; }

        // The box is closed at once, so that the host then waits for what the answer sets off.
        public static void Answer(bool ok)
        {
            OpenMessageBox = null;
            _answers.Add(ok ? MessageBoxResult.OK : MessageBoxResult.Cancel);
        }

        internal static MessageBoxResult WaitAnswer(string text)
        {
            OpenMessageBox = text;
            try { return _answers.Take(); }
            finally { OpenMessageBox = null; }
        }

        // A new start of the app on the same process: settings and pending answers are forgotten.
        internal static void Reset()
        {
            while (_answers.TryTake(out _)) { }
            _work = 0;
            System.IO.IsolatedStorage.IsolatedStorageSettings.Reset();
        }

        internal static void Print(string line) => _out.WriteLine(line);

        internal static string DataPath(string name)
        {
            var p = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(p));
            return p;
        }
    }
}
