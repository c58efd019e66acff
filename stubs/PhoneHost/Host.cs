// Stand-in of the phone's host (the start): runs the app on the UI thread and turns input lines into the user's touches and keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.StandIn;
using Microsoft.Xna.Framework.Media;

namespace PhoneHost
{
    public static class Host
    {
        // Longest wait for the app to settle after a command.
        public static int SettleMs = 10000;

        static volatile bool _ended;

        static TextWriter Out => Phone.Out;

        public static int Run(TextReader input, TextWriter output, string phoneData)
        {
            Phone.Out = output;
            Phone.DataFolder = phoneData;
            Phone.Reset();
            var net = Path.Combine(Phone.DataFolder, "network");
            Phone.Network = File.Exists(net) && File.ReadAllText(net).Trim() == "none" ? NetworkInterfaceType.None : NetworkInterfaceType.Wireless80211;
            var asm = Assembly.Load("SeldaDex.0");
            var appType = asm.GetTypes().Single(t => t.IsSubclassOf(typeof(Application)));
            Directory.SetCurrentDirectory(Path.GetDirectoryName(asm.Location));
            _ended = false;
            Action<Exception> ended = Exit;
            UIThread.Terminated += ended;
            Popup.Opened += Opened;
            try
            {
                UIThread.Start();
                UIThread.Invoke(() => Activator.CreateInstance(appType));
                Post(() =>
                {
                    PhoneApplicationService.Current?.RaiseLaunching();
                    Frame(appType)?.Navigate(StartPage());
                });
                Settle();
                string line;
                Task<string> next = null;
                while (!_ended && (line = NextLine(input, ref next)) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    // A trailing & does not wait for what the command sets off (the next touch comes at once).
                    bool wait = !line.EndsWith("&");
                    var parts = line.TrimEnd('&').Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    if (parts[0] == "quit") break;
                    try { Command(appType, parts); }
                    catch (Exception ex) { Out.WriteLine("[host] " + ex.Message); }
                    if (wait) Settle();
                }
                if (!_ended)
                {
                    if (Phone.OpenMessageBox == null) { Post(() => PhoneApplicationService.Current?.RaiseClosing()); Settle(); }
                    if (!_ended) Exit(null);
                }
                return 0;
            }
            finally
            {
                UIThread.Terminated -= ended;
                Popup.Opened -= Opened;
                UIThread.Stop();
            }
        }

        // The next input line, or null once the app has ended meanwhile.
        static string NextLine(TextReader input, ref Task<string> next)
        {
            next ??= Task.Run(input.ReadLine);
            while (!next.Wait(100)) if (_ended) return null;
            var line = next.Result;
            next = null;
            return line;
        }

        static void Exit(Exception ex)
        {
            if (_ended) return;
            _ended = true;
            Out.WriteLine(ex == null ? "[exit]" : "[exit] " + ex.GetType().Name + ": " + ex.Message);
        }

        // A popup is printed with the texts it shows once the work that opened it has set them.
        static void Opened(Popup p) => Post(() =>
        {
            if (!p.IsOpen) return;
            var texts = Tree(p, false).Select(e => e is TextBlock t ? t.Text : (e as TextBox)?.Text).Where(t => !string.IsNullOrEmpty(t));
            Out.WriteLine("[popup] " + string.Join(" | ", texts).Replace("\n", "\\n"));
        });

        static Uri StartPage()
        {
            var page = "MainPage.xaml";
            if (File.Exists("Properties/WMAppManifest.xml"))
                page = XDocument.Load("Properties/WMAppManifest.xml").Descendants().FirstOrDefault(e => e.Name.LocalName == "DefaultTask")?.Attribute("NavigationPage")?.Value ?? page;
            return new Uri("/" + page.TrimStart('/'), UriKind.Relative);
        }

        static PhoneApplicationFrame Frame(Type appType) =>
            appType.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(p => typeof(PhoneApplicationFrame).IsAssignableFrom(p.PropertyType))?.GetValue(null) as PhoneApplicationFrame
            ?? Application.Current?.RootVisual as PhoneApplicationFrame;

        static void Post(Action a) => System.Windows.Deployment.Current.Dispatcher.BeginInvoke(a);

        // Waits until the UI thread is idle and no request is in flight for a short while, an answer is awaited, or the app ended.
        static void Settle()
        {
            var sw = Stopwatch.StartNew();
            long quiet = -1;
            while (sw.ElapsedMilliseconds < SettleMs && !_ended && Phone.OpenMessageBox == null)
            {
                if (UIThread.WaitIdle(50) && Phone.PendingWork <= 0)
                {
                    if (quiet < 0) quiet = sw.ElapsedMilliseconds;
                    else if (sw.ElapsedMilliseconds - quiet >= 150) return;
                    Thread.Sleep(10);
                }
                else quiet = -1;
            }
        }

        // Runs a on the UI thread unless a message box holds it (then the state is read as it stands).
        static void OnUI(Action a)
        {
            if (Phone.OpenMessageBox != null) a(); else UIThread.Invoke(a);
        }

        static void Command(Type appType, string[] p)
        {
            var frame = Frame(appType);
            switch (p[0])
            {
                case "show": OnUI(() => Show(frame)); break;
                case "tap":
                    {
                        // The element is picked by name, or by type and index, in the shown tree
                        // rather than by a touch point as on a real screen, so overlapping
                        // elements and hit testing play no part.
                        var e = p.Length > 2 && int.TryParse(p[2], out var n) ? OfType(frame, p[1], n) : Named(frame, Arg(p, 1));
                        Post(() => e.RaiseTap());
                        break;
                    }
                case "drag":
                case "flick":
                case "doubletap":
                case "pinch":
                    {
                        // The element as tap finds it: NAME, or TYPE N when the last argument is a number.
                        var rest = string.Join(" ", p.Skip(1)).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        int need = p[0] == "doubletap" ? 0 : p[0] == "pinch" ? 1 : 2;
                        if (rest.Length < need + 1) throw new InvalidOperationException(p[0] + ": missing argument");
                        var target = rest.Length > need + 1 && int.TryParse(rest[1], out var k) ? OfType(frame, rest[0], k) : Named(frame, rest[0]);
                        var v = rest.Skip(rest.Length - need).Select(x => double.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                        Post(() =>
                        {
                            switch (p[0])
                            {
                                case "drag": GestureListener.RaiseDrag(target, v[0], v[1]); break;
                                case "flick": GestureListener.RaiseFlick(target, v[0], v[1]); break;
                                case "doubletap": GestureListener.RaiseDoubleTap(target); break;
                                default: GestureListener.RaisePinch(target, v[0]); break;
                            }
                        });
                        break;
                    }
                case "text":
                    {
                        var box = Named(frame, Arg(p, 1)) as TextBox ?? throw new InvalidOperationException(p[1] + " is not a TextBox");
                        var value = p.Length > 2 ? p[2] : "";
                        if (box.MaxLength > 0 && value.Length > box.MaxLength) value = value.Substring(0, box.MaxLength);
                        Post(() => { box.Focus(); box.Text = value; });
                        break;
                    }
                case "select":
                    {
                        var sel = Named(frame, Arg(p, 1)) as Selector ?? throw new InvalidOperationException(p[1] + " is not a Pivot, ListBox or ListPicker");
                        int i = int.Parse(Arg(p, 2));
                        Post(() => sel.SelectedIndex = i);
                        break;
                    }
                case "scroll":
                    {
                        var e = Named(frame, Arg(p, 1));
                        var list = Tree(e, true).OfType<ListBox>().FirstOrDefault();
                        var viewer = Tree(e, true).OfType<ScrollViewer>().FirstOrDefault();
                        if (list == null && viewer == null) throw new InvalidOperationException(p[1] + " has no list");
                        Post(() => { if (list != null) list.ScrollToEnd(); else viewer.ScrollToEnd(); });
                        break;
                    }
                case "appbar":
                case "menu":
                    {
                        var bar = (frame?.Content as PhoneApplicationPage)?.ApplicationBar;
                        var items = bar == null || !bar.IsVisible ? null : p[0] == "appbar" ? bar.Buttons : bar.MenuItems;
                        int i = int.Parse(Arg(p, 1));
                        if (items == null || i < 0 || i >= items.Count) throw new InvalidOperationException("no " + p[0] + " item " + i);
                        // Icon buttons are also cast to ApplicationBarMenuItem here. In the
                        // Windows Phone SDK the icon button does not derive from that class; the
                        // two only share the IApplicationBarMenuItem interface.
                        var item = (ApplicationBarMenuItem)items[i];
                        if (!item.IsEnabled) throw new InvalidOperationException(p[0] + " item " + i + " is disabled");
                        Post(item.RaiseClick);
                        break;
                    }
                case "back":
                    if (Phone.OpenMessageBox != null) { Phone.Answer(false); break; }
                    Post(() =>
                    {
                        if (frame == null || !frame.BackKey()) return;
                        PhoneApplicationService.Current?.RaiseClosing();
                        Exit(null);
                    });
                    break;
                case "tiles":
                    {
                        int i = 0;
                        foreach (var t in ShellTile.Load())
                            Out.WriteLine("[tile] " + i++ + " " + t.Uri + " \"" + t.Title + "\"" + (t.BackTitle == null ? "" : " back \"" + t.BackTitle + "\"") + (t.BackgroundImage == null ? "" : " image " + t.BackgroundImage));
                        break;
                    }
                case "tile":
                    {
                        var tiles = ShellTile.Load();
                        int i = int.Parse(Arg(p, 1));
                        if (i < 0 || i >= tiles.Count) throw new InvalidOperationException("no tile " + i);
                        var uri = i == 0 ? StartPage() : new Uri(tiles[i].Uri, UriKind.Relative);
                        Out.WriteLine("[tile] open " + uri.OriginalString);
                        Post(() => frame.NavigationService.OpenFresh(uri));
                        break;
                    }
                case "pictures":
                    foreach (var pic in new MediaLibrary().Pictures)
                    {
                        var bmp = new BitmapImage();
                        long size;
                        using (var s = pic.GetImage()) { size = s.Length; bmp.SetSource(s); }
                        Out.WriteLine("[picture] " + pic.Name + " " + size + " bytes " + bmp.PixelWidth + "x" + bmp.PixelHeight);
                    }
                    break;
                case "network":
                    // The phone's setting: it stays for later starts on the same data folder.
                    Phone.Network = Arg(p, 1) == "none" ? NetworkInterfaceType.None : NetworkInterfaceType.Wireless80211;
                    Directory.CreateDirectory(Phone.DataFolder);
                    File.WriteAllText(Path.Combine(Phone.DataFolder, "network"), Arg(p, 1) == "none" ? "none" : "wifi");
                    break;
                case "ok":
                case "cancel":
                    {
                        // A box that a late answer from the network brings up is waited for.
                        var sw = Stopwatch.StartNew();
                        while (Phone.OpenMessageBox == null && !_ended && sw.ElapsedMilliseconds < SettleMs) Thread.Sleep(20);
                        if (Phone.OpenMessageBox == null) Out.WriteLine("[host] no message box is open");
                        else Phone.Answer(p[0] == "ok");
                        break;
                    }
                case "wait":
                    Thread.Sleep(int.Parse(Arg(p, 1)));
                    break;
                default:
                    throw new InvalidOperationException("unknown command " + p[0]);
            }
        }

        static string Arg(string[] p, int i) => p.Length > i ? p[i] : throw new InvalidOperationException(p[0] + ": missing argument");

        // What the user sees: the shown page, then the open popups (collapsed parts are left out).
        static IEnumerable<DependencyObject> Roots(PhoneApplicationFrame frame)
        {
            var roots = new List<DependencyObject>();
            if (frame?.Content is DependencyObject page) roots.Add(page);
            lock (Popup.OpenPopups) roots.AddRange(Popup.OpenPopups);
            return roots;
        }

        // The subtree of e; parts hidden as "collapsed" (or also "offscreen", when onScreen) are left out unless all.
        static IEnumerable<DependencyObject> Tree(DependencyObject e, bool all, bool onScreen = true)
        {
            yield return e;
            var hidden = all ? null : Hidden(e);
            if (hidden == "collapsed" || (hidden != null && onScreen)) yield break;
            foreach (var c in Children(e))
                foreach (var d in Tree(c, all, onScreen)) yield return d;
        }

        // Children as the user sees them: an items control shows its item containers, a content control its content.
        static IEnumerable<DependencyObject> Children(DependencyObject e)
        {
            switch (e)
            {
                case ItemsControl ic: return ic.Containers.ToList();
                case ContentControl cc: return cc.ContentVisual == null || cc.Content is string ? new DependencyObject[0] : new DependencyObject[] { cc.ContentVisual };
                case FrameworkElement fe: return fe.LogicalChildren.ToList();
                default: return new DependencyObject[0];
            }
        }

        static IEnumerable<DependencyObject> Visible(PhoneApplicationFrame frame, bool onScreen = true) => Roots(frame).SelectMany(r => Tree(r, false, onScreen)).ToList();

        static UIElement Named(PhoneApplicationFrame frame, string name)
        {
            UIElement found = null;
            // On screen first, then on the other pivot items (as if swiped there).
            OnUI(() => found = Visible(frame).Concat(Visible(frame, false)).OfType<FrameworkElement>().FirstOrDefault(e => e.Name == name));
            return found ?? throw new InvalidOperationException("no element named " + name);
        }

        static UIElement OfType(PhoneApplicationFrame frame, string type, int n)
        {
            UIElement found = null;
            OnUI(() => found = Visible(frame).OfType<UIElement>().Where(e => IsA(e, type)).ElementAtOrDefault(n));
            return found ?? throw new InvalidOperationException("no " + type + " " + n);
        }

        // Why the user cannot see e (collapsed, or a pivot item not selected), else null.
        static string Hidden(DependencyObject e)
        {
            if (e is UIElement u && u.Visibility == Visibility.Collapsed) return "collapsed";
            if (e is PivotItem pi && pi.Parent is Pivot pv && pv.ContainerFromIndex(pv.SelectedIndex) != pi) return "offscreen";
            return null;
        }

        static bool IsA(object o, string type)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType) if (string.Equals(t.Name, type, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        static void Show(PhoneApplicationFrame frame)
        {
            if (frame?.Content is PhoneApplicationPage page)
            {
                Out.WriteLine("page " + frame.CurrentSource?.OriginalString);
                Print(page, 1);
                if (page.ApplicationBar != null && page.ApplicationBar.IsVisible)
                {
                    Bar("appbar", page.ApplicationBar.Buttons);
                    Bar("menu", page.ApplicationBar.MenuItems);
                }
            }
            else Out.WriteLine("page (none)");
            lock (Popup.OpenPopups) foreach (var p in Popup.OpenPopups.ToList()) { Out.WriteLine("popup"); Print(p, 1); }
            if (Phone.OpenMessageBox != null) Out.WriteLine("messagebox " + Phone.OpenMessageBox);
        }

        static void Bar(string kind, IList items)
        {
            for (int i = 0; i < items.Count; i++)
                if (items[i] is ApplicationBarMenuItem m)
                    Out.WriteLine("  " + kind + " " + i + " \"" + m.Text + "\"" + (m is ApplicationBarIconButton b && b.IconUri != null ? " icon " + b.IconUri.OriginalString : "") + (m.IsEnabled ? "" : " disabled"));
        }

        static void Print(DependencyObject e, int depth)
        {
            var line = new string(' ', depth * 2) + e.GetType().Name;
            if (e is FrameworkElement fe && !string.IsNullOrEmpty(fe.Name)) line += " #" + fe.Name;
            var text = e switch
            {
                TextBlock t => t.Text,
                TextBox t => t.Text,
                RichTextBox r => string.Concat(r.Blocks.OfType<System.Windows.Documents.Paragraph>().SelectMany(b => b.Inlines.OfType<System.Windows.Documents.Run>()).Select(x => x.Text)),
                PivotItem pi => pi.Header?.ToString(),
                ContentControl cc when cc.Content is string s => s,
                _ => null
            };
            if (!string.IsNullOrEmpty(text)) line += " \"" + text.Replace("\n", "\\n") + "\"";
            if (e is Image img && img.Source is BitmapSource bs)
                line += " image " + ((bs as BitmapImage)?.UriSource?.OriginalString ?? bs.GetType().Name) + " " + bs.PixelWidth + "x" + bs.PixelHeight;
            if (e is ItemsControl ic) line += " items=" + ic.Items.Count;
            if (e is Selector sel) line += " selected=" + sel.SelectedIndex;
            if (e is ToggleButton tb) line += " checked=" + tb.IsChecked;
            if (e is Control c && !c.IsEnabled) line += " disabled";
            if (e is UIElement ue && ue.Opacity == 0) line += " transparent";
            var hidden = Hidden(e);
            if (hidden != null) line += " " + hidden;
            Out.WriteLine(line);
            if (hidden == "collapsed") return;
            foreach (var ch in Children(e)) Print(ch, depth + 1);
        }
    }
}
