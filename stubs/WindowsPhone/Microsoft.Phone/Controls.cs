// Stand-in of the Windows Phone platform: Microsoft.Phone.Controls (frame and page with navigation and the back key, Pivot, toolkit controls and gesture listener; no drawing).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : Frame
    {
        readonly NavigationService _nav;

        public PhoneApplicationFrame() { _nav = new NavigationService(this); }

        internal NavigationService NavigationService => _nav;
        public override bool Navigate(Uri source) => _nav.Navigate(source);
        public override void GoBack() => _nav.GoBack();
        public override bool CanGoBack => _nav.CanGoBack;
        public override Uri Source { get => _nav.Source; set => _nav.Navigate(value); }
        public override Uri CurrentSource => _nav.CurrentSource;
        public IEnumerable<JournalEntry> BackStack => _nav.BackStack;
        public JournalEntry RemoveBackEntry() => _nav.RemoveBackEntry();

        // While a page is being switched in, it is loaded only after its OnNavigatedTo.
        internal override bool ChildrenLoaded => IsLoaded && !_nav.Switching;
        internal override IEnumerable<DependencyObject> LoadedChildren => _nav.Switching ? Enumerable.Empty<DependencyObject>() : LogicalChildren;

        // Host: the hardware back key. True when nothing is left to go back to (the app closes).
        internal bool BackKey()
        {
            var e = new CancelEventArgs();
            (Content as PhoneApplicationPage)?.RaiseBackKeyPress(e);
            if (e.Cancel) return false;
            if (!CanGoBack) return true;
            GoBack();
            return false;
        }
    }

    /// <summary>
    /// No page transitions are played here, unlike the toolkit's TransitionFrame; it navigates just
    /// as its base frame does.
    /// </summary>
    public class TransitionFrame : PhoneApplicationFrame { }

    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }

    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; } = SupportedPageOrientation.Portrait;
        public PageOrientation Orientation { get; set; } = PageOrientation.Portrait;
        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void RaiseBackKeyPress(CancelEventArgs e)
        {
            OnBackKeyPress(e);
            BackKeyPress?.Invoke(this, e);
        }
    }

    public class Pivot : Selector
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Pivot), null);
        public object Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        protected override bool IsItemItsOwnContainerOverride(object item) => item is PivotItem;
        protected override DependencyObject GetContainerForItemOverride() => new PivotItem();

        // The first item is shown once the pivot is on screen (SelectionChanged is raised for it).
        internal override void OnLoadedInternal()
        {
            base.OnLoadedInternal();
            if (SelectedIndex < 0 && Items.Count > 0) SelectedIndex = 0;
        }
    }

    public class PivotItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(PivotItem), null);
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    }

    public class PerformanceProgressBar : ProgressBar { }

    public class ListPicker : Selector
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ListPicker), null);
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        protected override DependencyObject GetContainerForItemOverride() => new ListBoxItem();
        protected override bool IsItemItsOwnContainerOverride(object item) => item is ListBoxItem;

        // A list picker always shows one of its items.
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (SelectedIndex < 0 && Items.Count > 0) SelectedIndex = 0;
        }
    }

    public static class GestureService
    {
        public static readonly DependencyProperty GestureListenerProperty = DependencyProperty.RegisterAttached("GestureListener", typeof(GestureListener), typeof(GestureService), null);

        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            var l = (GestureListener)obj.GetValue(GestureListenerProperty);
            if (l == null) obj.SetValue(GestureListenerProperty, l = new GestureListener());
            return l;
        }

        public static void SetGestureListener(DependencyObject obj, GestureListener value) => obj.SetValue(GestureListenerProperty, value);
    }

    // The host raises what a finger does on an element: on its listener and its ancestors' listeners, innermost first, until handled.
    public class GestureListener : DependencyObject
    {
        /// <summary>
        /// This listener has no Tap or Hold event, unlike the toolkit's GestureListener, which
        /// raises both.
        /// </summary>
        public event EventHandler<GestureEventArgs> GestureBegin;
        public event EventHandler<GestureEventArgs> GestureCompleted;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<DragStartedGestureEventArgs> DragStarted;
        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;
        public event EventHandler<DragCompletedGestureEventArgs> DragCompleted;
        public event EventHandler<FlickGestureEventArgs> Flick;
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<PinchGestureEventArgs> PinchDelta;
        public event EventHandler<PinchGestureEventArgs> PinchCompleted;

        static void Raise<T>(UIElement source, T e, Func<GestureListener, EventHandler<T>> pick) where T : GestureEventArgs
        {
            e.OriginalSource = source;
            for (var el = source; el != null && !e.Handled; el = el.VisualParentElement)
                if (el.GetValue(GestureService.GestureListenerProperty) is GestureListener l) pick(l)?.Invoke(el, e);
        }

        static void Touch(UIElement source, Action gesture)
        {
            for (var el = source; el != null; el = el.VisualParentElement) el.RaiseManipulationStarted(source);
            Raise(source, new GestureEventArgs(), l => l.GestureBegin);
            gesture();
            Raise(source, new GestureEventArgs(), l => l.GestureCompleted);
        }

        // A drag by (dx, dy) in a few steps over half a second.
        internal static void RaiseDrag(UIElement source, double dx, double dy) => Touch(source, () =>
        {
            const int steps = 4;
            var dir = Math.Abs(dx) >= Math.Abs(dy) ? Orientation.Horizontal : Orientation.Vertical;
            Raise(source, new DragStartedGestureEventArgs(), l => l.DragStarted);
            for (int i = 0; i < steps; i++)
                Raise(source, new DragDeltaGestureEventArgs { HorizontalChange = dx / steps, VerticalChange = dy / steps, Direction = dir }, l => l.DragDelta);
            // Example: dx 100, dy 40 gives Direction Horizontal, four deltas of 25 and 10, then
            // HorizontalChange 100 and HorizontalVelocity 200. That velocity is a fixed figure for
            // half a second, not a measured speed. The toolkit's args also carry VerticalChange
            // and VerticalVelocity, which this type lacks.
            Raise(source, new DragCompletedGestureEventArgs { HorizontalChange = dx, HorizontalVelocity = dx * 2, Direction = dir }, l => l.DragCompleted);
        });

        internal static void RaiseFlick(UIElement source, double vx, double vy) =>
            Touch(source, () => Raise(source, new FlickGestureEventArgs { HorizontalVelocity = vx, VerticalVelocity = vy, Direction = Math.Abs(vx) >= Math.Abs(vy) ? Orientation.Horizontal : Orientation.Vertical }, l => l.Flick));

        internal static void RaiseDoubleTap(UIElement source) => Touch(source, () => Raise(source, new GestureEventArgs(), l => l.DoubleTap));

        internal static void RaisePinch(UIElement source, double ratio) => Touch(source, () =>
        {
            Raise(source, new PinchStartedGestureEventArgs(), l => l.PinchStarted);
            // DistanceRatio moves evenly to ratio: for ratio 2 the deltas are 1.25, 1.5, 1.75 and
            // 2. No TotalAngleDelta is given, unlike the toolkit's PinchGestureEventArgs.
            for (int i = 1; i <= 4; i++) Raise(source, new PinchGestureEventArgs { DistanceRatio = 1 + (ratio - 1) * i / 4 }, l => l.PinchDelta);
            Raise(source, new PinchGestureEventArgs { DistanceRatio = ratio }, l => l.PinchCompleted);
        });
    }

    /// <summary>
    /// There is no GetPosition here, unlike the toolkit's GestureEventArgs, so a handler cannot ask
    /// where the finger was.
    /// </summary>
    public class GestureEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public object OriginalSource { get; internal set; }
    }

    public class DragStartedGestureEventArgs : GestureEventArgs { }

    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
        public double HorizontalChange { get; internal set; }
        public double VerticalChange { get; internal set; }
        public System.Windows.Controls.Orientation Direction { get; internal set; }
    }

    public class DragCompletedGestureEventArgs : GestureEventArgs
    {
        public double HorizontalChange { get; internal set; }
        public double HorizontalVelocity { get; internal set; }
        public System.Windows.Controls.Orientation Direction { get; internal set; }
    }

    /// <summary>
    /// There is no Angle here, unlike the toolkit's FlickGestureEventArgs.
    /// </summary>
    public class FlickGestureEventArgs : GestureEventArgs
    {
        public double HorizontalVelocity { get; internal set; }
        public double VerticalVelocity { get; internal set; }
        public System.Windows.Controls.Orientation Direction { get; internal set; }
    }
    public class PinchStartedGestureEventArgs : GestureEventArgs { }
    public class PinchGestureEventArgs : GestureEventArgs { public double DistanceRatio { get; internal set; } }
}
