// Stand-in of the Windows Phone platform: Microsoft.Phone.Shell (application service lifecycle, Start tiles kept in the data folder, application bar, system tray).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { public bool IsApplicationInstancePreserved { get; internal set; } }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    // The lifetime object of App.xaml; the host raises its events.
    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());
        /// <summary>
        /// IsApplicationInstancePreserved is always true here, so an app's code for coming back
        /// after tombstoning never runs; the platform sets it to false when the instance was not
        /// kept.
        /// </summary>
        internal void RaiseActivated() => Activated?.Invoke(this, new ActivatedEventArgs { IsApplicationInstancePreserved = true });
        internal void RaiseDeactivated() => Deactivated?.Invoke(this, new DeactivatedEventArgs());
        internal void RaiseClosing() => Closing?.Invoke(this, new ClosingEventArgs());
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
        public int? Count { get; set; }
        public string BackTitle { get; set; }
        public Uri BackBackgroundImage { get; set; }
        public string BackContent { get; set; }
    }

    // Tiles of the phone's Start screen: the application tile first, then the pinned ones; kept in DataFolder/tiles.json.
    public sealed class ShellTile
    {
        internal sealed class Saved
        {
            public string Uri { get; set; }
            public string Title { get; set; }
            public string BackgroundImage { get; set; }
            public string BackTitle { get; set; }
            public string BackBackgroundImage { get; set; }
            public string BackContent { get; set; }
            public int? Count { get; set; }
        }

        readonly string _uri;
        ShellTile(string uri) { _uri = uri; }

        public Uri NavigationUri => new Uri(_uri, UriKind.Relative);

        public static IEnumerable<ShellTile> ActiveTiles => Load().Select(t => new ShellTile(t.Uri)).ToList();

        internal static List<Saved> Load()
        {
            var file = StandIn.Phone.DataPath("tiles.json");
            var list = File.Exists(file) ? JsonSerializer.Deserialize<List<Saved>>(File.ReadAllText(file)) : new List<Saved>();
            if (list.Count == 0) list.Add(new Saved { Uri = "/" });
            return list;
        }

        static void Store(List<Saved> list) => File.WriteAllText(StandIn.Phone.DataPath("tiles.json"), JsonSerializer.Serialize(list, new JsonSerializerOptions { WriteIndented = true }));

        static void Fill(Saved s, ShellTileData data)
        {
            if (data.Title != null) s.Title = data.Title;
            if (data is StandardTileData d)
            {
                if (d.BackgroundImage != null) s.BackgroundImage = d.BackgroundImage.OriginalString;
                if (d.BackTitle != null) s.BackTitle = d.BackTitle;
                if (d.BackBackgroundImage != null) s.BackBackgroundImage = d.BackBackgroundImage.OriginalString;
                if (d.BackContent != null) s.BackContent = d.BackContent;
                if (d.Count != null) s.Count = d.Count;
            }
        }

        /// <summary>
        /// Only the list in tiles.json changes and a line is printed; the platform also sends the
        /// user to the Start screen, deactivating the app.
        /// </summary>
        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            var list = Load();
            var uri = navigationUri.OriginalString;
            if (list.Any(t => t.Uri == uri)) throw new InvalidOperationException("Tiles can only be created when the application is in the foreground");
            var s = new Saved { Uri = uri };
            Fill(s, initialData);
            list.Add(s);
            Store(list);
            StandIn.Phone.Print("[tile] pinned " + uri + " \"" + s.Title + "\"");
        }

        public void Update(ShellTileData data)
        {
            var list = Load();
            var s = list.First(t => t.Uri == _uri);
            Fill(s, data);
            Store(list);
            StandIn.Phone.Print("[tile] updated " + _uri + " \"" + s.Title + "\"");
        }

        public void Delete()
        {
            if (_uri == "/") throw new InvalidOperationException("The application tile cannot be deleted");
            var list = Load();
            list.RemoveAll(t => t.Uri == _uri);
            Store(list);
            StandIn.Phone.Print("[tile] deleted " + _uri);
        }
    }

    public enum ApplicationBarMode { Default, Minimized }

    public interface IApplicationBarMenuItem
    {
        bool IsEnabled { get; set; }
        string Text { get; set; }
        event EventHandler Click;
    }

    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        double Opacity { get; set; }
        ApplicationBarMode Mode { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    /// <summary>
    /// Buttons takes any number of items here, whereas the platform's bar rejects a fifth button;
    /// there are no colour properties or StateChanged event either.
    /// </summary>
    public class ApplicationBar : IApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public double Opacity { get; set; } = 1;
        public ApplicationBarMode Mode { get; set; }
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { }
        public ApplicationBarMenuItem(string text) { Text = text; }
        public bool IsEnabled { get; set; } = true;
        public string Text { get; set; }
        public event EventHandler Click;
        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public ApplicationBarIconButton() { }
        public ApplicationBarIconButton(Uri iconUri) { IconUri = iconUri; }
        public Uri IconUri { get; set; }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        public static bool GetIsVisible(DependencyObject element) => (bool)element.GetValue(IsVisibleProperty);
        public static void SetIsVisible(DependencyObject element, bool isVisible) => element.SetValue(IsVisibleProperty, isVisible);
    }
}
