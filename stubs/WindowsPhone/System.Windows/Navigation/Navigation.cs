// Stand-in of the Windows Phone platform: System.Windows.Navigation (page journal, URI → XAML page by reflection, query strings, navigation events).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.StandIn;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(object content, Uri uri, NavigationMode mode) { Content = content; Uri = uri; NavigationMode = mode; }
        public object Content { get; }
        public Uri Uri { get; }
        public NavigationMode NavigationMode { get; }
        /// <summary>
        /// Fixed at true in this stub; on the platform it is false when the navigation comes from
        /// outside the app.
        /// </summary>
        public bool IsNavigationInitiator => true;
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        internal NavigatingCancelEventArgs(Uri uri, NavigationMode mode) { Uri = uri; NavigationMode = mode; }
        public Uri Uri { get; }
        public NavigationMode NavigationMode { get; }
        /// <summary>
        /// Fixed at true in this stub, so every navigation can be cancelled here; on the platform
        /// some navigations, such as leaving the app, report false.
        /// </summary>
        public bool IsCancelable => true;
        public bool IsNavigationInitiator => true;
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception error) { Uri = uri; Exception = error; }
        public Uri Uri { get; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class JournalEntry : DependencyObject
    {
        internal JournalEntry(Uri source, Page page) { Source = source; Page = page; }
        public Uri Source { get; }
        internal readonly Page Page;
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(Uri uri)
        {
            var s = uri.OriginalString;
            int h = s.IndexOf('#');
            if (h >= 0) s = s.Substring(0, h);
            int q = s.IndexOf('?');
            if (q < 0) return;
            foreach (var pair in s.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int e = pair.IndexOf('=');
                QueryString[Uri.UnescapeDataString(e < 0 ? pair : pair.Substring(0, e))] = e < 0 ? "" : Uri.UnescapeDataString(pair.Substring(e + 1));
            }
        }

        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    // The journal of one frame. Navigate/GoBack ask the leaving page and the frame's Navigating at once; the switch runs next on the UI thread.
    public sealed class NavigationService
    {
        readonly Frame _frame;
        readonly List<JournalEntry> _back = new List<JournalEntry>();
        int _ticket;

        internal NavigationService(Frame frame) { _frame = frame; }

        // True from the page switch until the new page got its Loaded (the frame then keeps its content out of the loaded tree).
        internal bool Switching { get; private set; }

        public Uri Source => CurrentSource;
        public Uri CurrentSource { get; private set; }
        public bool CanGoBack => _back.Count > 0;
        public IEnumerable<JournalEntry> BackStack => Enumerable.Reverse(_back).ToList();

        public JournalEntry RemoveBackEntry()
        {
            if (_back.Count == 0) throw new InvalidOperationException("The back stack is empty.");
            var e = _back[_back.Count - 1];
            _back.RemoveAt(_back.Count - 1);
            return e;
        }

        public bool Navigate(Uri source) => Start(source ?? throw new ArgumentNullException(nameof(source)), NavigationMode.New, null, false);

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("Cannot go back when CanGoBack is false.");
            var entry = _back[_back.Count - 1];
            Start(entry.Source, NavigationMode.Back, entry, false);
        }

        // A start from a tile: the journal is dropped and the page opens as the first one.
        internal void OpenFresh(Uri source) => Start(source, NavigationMode.New, null, true);

        bool Start(Uri uri, NavigationMode mode, JournalEntry entry, bool fresh)
        {
            var e = new NavigatingCancelEventArgs(uri, mode);
            (_frame.Content as Page)?.OnNavigatingFrom(e);
            if (!e.Cancel) _frame.RaiseNavigating(e);
            if (e.Cancel) return false;
            int ticket = ++_ticket;
            _frame.Dispatcher.BeginInvoke(() => { if (ticket == _ticket) Complete(uri, mode, entry, fresh, ticket); });
            return true;
        }

        void Complete(Uri uri, NavigationMode mode, JournalEntry entry, bool fresh, int ticket)
        {
            Page page;
            if (entry != null)
            {
                if (!_back.Remove(entry)) return;
                page = entry.Page;
            }
            else
            {
                try { page = CreatePage(uri); }
                catch (Exception ex)
                {
                    if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                    var f = new NavigationFailedEventArgs(uri, ex);
                    _frame.RaiseNavigationFailed(f);
                    if (!f.Handled) ExceptionDispatchInfo.Throw(ex);
                    return;
                }
                page.NavigationContext = new NavigationContext(uri);
            }
            var old = _frame.Content as Page;
            if (fresh) _back.Clear();
            else if (mode == NavigationMode.New && old != null) _back.Add(new JournalEntry(CurrentSource, old));
            var args = new NavigationEventArgs(page, uri, mode);
            old?.OnNavigatedFrom(args);
            // Prints each completed page switch to the host, which the platform does not do.
            Phone.Print("[navigate] " + (mode == NavigationMode.Back ? "back " : "") + uri.OriginalString);
            CurrentSource = uri;
            page.NavigationService = this;
            Switching = true;
            _frame.Content = page;
            _frame.RaiseNavigated(args);
            page.OnNavigatedTo(args);
            _frame.Dispatcher.BeginInvoke(() =>
            {
                if (ticket != _ticket) return;
                Switching = false;
                if (_frame.IsLoaded && _frame.Content == page) page.RaiseLoaded();
            });
        }

        // "/Path.xaml?q" is the XAML "Path.xaml" of the app, "/Assembly;component/Path.xaml" that of the named assembly (names ignore case).
        static Page CreatePage(Uri uri)
        {
            var path = uri.OriginalString;
            int q = path.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) path = path.Substring(0, q);
            path = path.TrimStart('/');
            var asm = Application.Current.GetType().Assembly;
            int c = path.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (c >= 0) { asm = Application.FindAssembly(path.Substring(0, c)); path = path.Substring(c + 11); }
            using (var s = asm == null ? null : Application.OpenEmbedded(asm, path))
            {
                if (s == null) throw new InvalidOperationException("No XAML was found at the location '" + uri.OriginalString + "'.");
                var cls = XDocument.Load(s).Root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"))?.Value;
                var type = cls == null ? null : asm.GetType(cls);
                if (type == null || !typeof(Page).IsAssignableFrom(type)) throw new InvalidOperationException("The XAML at '" + uri.OriginalString + "' has no page class.");
                return (Page)Activator.CreateInstance(type);
            }
        }
    }
}
