// Stand-in of the Windows Phone platform: System.Windows.UIElement and FrameworkElement (tree, Loaded/Unloaded, names; no layout).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public abstract class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), null);
        public static readonly DependencyProperty RenderTransformOriginProperty = DependencyProperty.Register("RenderTransformOrigin", typeof(Point), typeof(UIElement), null);
        public static readonly DependencyProperty CacheModeProperty = DependencyProperty.Register("CacheMode", typeof(CacheMode), typeof(UIElement), null);
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));

        public Visibility Visibility { get => Get<Visibility>(VisibilityProperty); set => SetValue(VisibilityProperty, value); }
        public double Opacity { get => Get<double>(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Transform RenderTransform { get => Get<Transform>(RenderTransformProperty); set => SetValue(RenderTransformProperty, value); }
        public Point RenderTransformOrigin { get => Get<Point>(RenderTransformOriginProperty); set => SetValue(RenderTransformOriginProperty, value); }
        public CacheMode CacheMode { get => Get<CacheMode>(CacheModeProperty); set => SetValue(CacheModeProperty, value); }
        public bool IsHitTestVisible { get => Get<bool>(IsHitTestVisibleProperty); set => SetValue(IsHitTestVisibleProperty, value); }

        public event EventHandler<GestureEventArgs> Tap;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;

        /// <summary>
        /// The empty body runs no measure or arrange pass, unlike the platform's UpdateLayout,
        /// which lays out the element and its children before returning.
        /// </summary>
        public void UpdateLayout() { }

        internal virtual UIElement VisualParentElement => null;

        // Host: a tap on this element, bubbling to its ancestors until handled.
        internal void RaiseTap()
        {
            var a = new GestureEventArgs { OriginalSource = this };
            for (var e = this; e != null && !a.Handled; e = e.VisualParentElement)
            {
                e.Tap?.Invoke(e, a);
                if (!a.Handled) e.OnTapped(a);
            }
        }

        internal virtual void OnTapped(GestureEventArgs e) { }

        /// <summary>
        /// GotFocus and LostFocus reach only this element here, whereas on the platform they are
        /// routed events that bubble to the ancestors.
        /// </summary>
        internal void RaiseGotFocus() => GotFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        internal void RaiseLostFocus() => LostFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        internal void RaiseManipulationStarted(UIElement source) => ManipulationStarted?.Invoke(this, new ManipulationStartedEventArgs { OriginalSource = source });
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), null);
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(""));

        static FrameworkElement() { DataContextProperty.Inherits = true; }

        // Code-side bindings (FrameworkElement.SetBinding) are applied by the XAML runtime when it sets this hook.
        internal static Func<FrameworkElement, DependencyProperty, Binding, BindingExpression> BindingHook;

        ResourceDictionary _resources;
        DependencyObject _parent;

        public double Width { get => Get<double>(WidthProperty); set => SetValue(WidthProperty, value); }
        public double Height { get => Get<double>(HeightProperty); set => SetValue(HeightProperty, value); }
        /// <summary>
        /// ActualWidth and ActualHeight give only the set Width or Height, or 0 when unset (NaN),
        /// unlike the platform, which reports the size from the last layout pass; a stretched
        /// element with no Width reads 0 here.
        /// </summary>
        public double ActualWidth => double.IsNaN(Width) ? 0 : Width;
        public double ActualHeight => double.IsNaN(Height) ? 0 : Height;
        public Thickness Margin { get => Get<Thickness>(MarginProperty); set => SetValue(MarginProperty, value); }
        public HorizontalAlignment HorizontalAlignment { get => Get<HorizontalAlignment>(HorizontalAlignmentProperty); set => SetValue(HorizontalAlignmentProperty, value); }
        public VerticalAlignment VerticalAlignment { get => Get<VerticalAlignment>(VerticalAlignmentProperty); set => SetValue(VerticalAlignmentProperty, value); }
        public object DataContext { get => GetValue(DataContextProperty); set => SetValue(DataContextProperty, value); }
        public Style Style { get => Get<Style>(StyleProperty); set => SetValue(StyleProperty, value); }
        public object Tag { get => GetValue(TagProperty); set => SetValue(TagProperty, value); }
        public string Name { get => Get<string>(NameProperty); set => SetValue(NameProperty, value); }
        public ResourceDictionary Resources { get => _resources ??= new ResourceDictionary(); set => _resources = value; }
        public DependencyObject Parent => _parent;

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event SizeChangedEventHandler SizeChanged;
        public event EventHandler LayoutUpdated;

        /// <summary>
        /// While BindingHook is unset this returns null and binds nothing, unlike the platform,
        /// which always attaches the binding and returns its expression.
        /// </summary>
        public BindingExpression SetBinding(DependencyProperty dp, Binding binding) => BindingHook?.Invoke(this, dp, binding);

        public object FindName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            FrameworkElement scope = this;
            for (var e = this; e != null; e = e._parent as FrameworkElement)
                if (e.NameScope != null) { scope = e; break; }
            if (scope.NameScope != null && scope.NameScope.TryGetValue(name, out var o)) return o;
            return Search(scope, name, scope);
        }

        static object Search(FrameworkElement e, string name, FrameworkElement scope)
        {
            if (e != scope && e.NameScope != null) return e.Name == name ? e : null;
            if (e.Name == name) return e;
            foreach (var c in e.LogicalChildren)
            {
                if (c is FrameworkElement fe) { var r = Search(fe, name, scope); if (r != null) return r; }
            }
            return null;
        }

        // Tree hooks shared by the platform stand-in, the XAML runtime and the host.
        internal Dictionary<string, object> NameScope;
        internal bool IsLoaded;
        // A part of a control's default template (the host may show its children in its place).
        internal bool IsTemplatePart;
        internal virtual IEnumerable<DependencyObject> LogicalChildren => Enumerable.Empty<DependencyObject>();
        internal virtual IEnumerable<DependencyObject> LoadedChildren => LogicalChildren;
        internal virtual bool ChildrenLoaded => IsLoaded;
        internal override DependencyObject InheritanceParent => _parent;
        internal override UIElement VisualParentElement => _parent as UIElement;

        internal void SetParent(DependencyObject p)
        {
            if (_parent == p) return;
            _parent = p;
            if (!HasLocalValue(DataContextProperty)) NotifyDataContext();
        }

        // Makes child a logical child of this element: parent set, loaded at once if this element's children are.
        internal void AddLogical(DependencyObject child)
        {
            if (child is FrameworkElement fe) { fe.SetParent(this); if (ChildrenLoaded) fe.RaiseLoaded(); }
        }

        internal void RemoveLogical(DependencyObject child)
        {
            if (child is FrameworkElement fe) { if (fe._parent == this) fe.SetParent(null); fe.RaiseUnloaded(); }
        }

        internal void RaiseLoaded()
        {
            if (IsLoaded) return;
            IsLoaded = true;
            OnLoadedInternal();
            Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            if (!IsLoaded) return;
            foreach (var c in LoadedChildren.ToArray()) (c as FrameworkElement)?.RaiseLoaded();
            // LayoutUpdated is raised once, posted after Loaded and only if a handler is already
            // attached, whereas the platform raises it after every layout pass.
            if (LayoutUpdated != null) Dispatcher.Post(() => { if (IsLoaded) RaiseLayoutUpdated(); });
        }

        internal void RaiseUnloaded()
        {
            if (!IsLoaded) return;
            IsLoaded = false;
            Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            foreach (var c in LogicalChildren.ToArray()) (c as FrameworkElement)?.RaiseUnloaded();
        }

        internal virtual void OnLoadedInternal() { }

        internal void RaiseLayoutUpdated() => LayoutUpdated?.Invoke(this, EventArgs.Empty);
        /// <summary>
        /// PreviousSize is always the default empty size here, unlike the platform, which passes
        /// the size the element had before the change.
        /// </summary>
        internal void RaiseSizeChanged() => SizeChanged?.Invoke(this, new SizeChangedEventArgs(default, new Size(ActualWidth, ActualHeight)) { OriginalSource = this });

        // Raised when the effective DataContext of this element changes (own value or inherited).
        internal event Action<FrameworkElement> DataContextChanged;

        void NotifyDataContext()
        {
            DataContextChanged?.Invoke(this);
            foreach (var c in LogicalChildren.ToArray())
                if (c is FrameworkElement fe && !fe.HasLocalValue(DataContextProperty)) fe.NotifyDataContext();
        }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp == DataContextProperty) NotifyDataContext();
            else if (dp == StyleProperty) (newValue as Style)?.ApplyTo(this);
        }
    }
}
