// Stand-in of the Windows Phone platform: System.Windows.Controls base controls, panels, Page and Frame (no layout, no drawing).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(20.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Control), null);
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true));

        public Brush Foreground { get => Get<Brush>(ForegroundProperty); set => SetValue(ForegroundProperty, value); }
        public Brush Background { get => Get<Brush>(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public double FontSize { get => Get<double>(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontFamily FontFamily { get => Get<FontFamily>(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public bool IsEnabled { get => Get<bool>(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }

        internal static Control Focused;

        /// <summary>
        /// Focus here always succeeds and returns true, whatever IsEnabled is or whether the
        /// control is shown; on the phone, Focus returns false when the control cannot take focus.
        /// Only the single static Focused control counts as focused, and the old one gets LostFocus
        /// before the new one gets GotFocus.
        /// </summary>
        public bool Focus()
        {
            if (Focused == this) return true;
            var old = Focused;
            Focused = this;
            old?.RaiseLostFocus();
            RaiseGotFocus();
            return true;
        }

        // Root of the default template (holds the visual state groups), if the control has one.
        internal virtual FrameworkElement TemplateRoot => null;
    }

    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), null);
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), null);
        UIElement _visual;

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => Get<DataTemplate>(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

        // The element shown for Content: itself if a UIElement, else the template's content or a TextBlock.
        internal UIElement ContentVisual => _visual;
        internal override IEnumerable<DependencyObject> LogicalChildren => _visual == null ? Enumerable.Empty<DependencyObject>() : new DependencyObject[] { _visual };

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp != ContentProperty && dp != ContentTemplateProperty) return;
            var old = _visual;
            var c = Content;
            UIElement v;
            if (c is UIElement u) v = u;
            else if (c == null) v = null;
            else if (ContentTemplate != null) { v = ContentTemplate.LoadContent() as UIElement; if (v is FrameworkElement fe) fe.DataContext = c; }
            else v = new TextBlock { Text = c.ToString() };
            if (v != old)
            {
                _visual = v;
                if (old != null) RemoveLogical(old);
                if (v != null) AddLogical(v);
            }
            if (dp == ContentProperty) OnContentChanged(oldValue, newValue);
        }

        protected virtual void OnContentChanged(object oldContent, object newContent) { }
    }

    public class ContentPresenter : ContentControl { }

    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), null);
        public UIElement Content { get => Get<UIElement>(ContentProperty); set => SetValue(ContentProperty, value); }
        internal override IEnumerable<DependencyObject> LogicalChildren => Content == null ? Enumerable.Empty<DependencyObject>() : new DependencyObject[] { Content };

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp != ContentProperty) return;
            if (oldValue != null) RemoveLogical((DependencyObject)oldValue);
            if (newValue != null) AddLogical((DependencyObject)newValue);
        }
    }

    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
    }

    // Navigation itself is done by the phone frame (PhoneApplicationFrame overrides these).
    public class Frame : ContentControl
    {
        public virtual bool Navigate(Uri source) => throw new NotSupportedException();
        public virtual void GoBack() => throw new NotSupportedException();
        public virtual bool CanGoBack => false;
        public virtual Uri Source { get; set; }
        public virtual Uri CurrentSource => Source;
        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;
        internal void RaiseNavigated(NavigationEventArgs e) => Navigated?.Invoke(this, e);
        internal void RaiseNavigating(NavigatingCancelEventArgs e) => Navigating?.Invoke(this, e);
        internal void RaiseNavigationFailed(NavigationFailedEventArgs e) => NavigationFailed?.Invoke(this, e);
    }

    public class UIElementCollection : PresentationFrameworkCollection<UIElement>
    {
        internal UIElementCollection(FrameworkElement owner)
        {
            Added += e => owner.AddLogical(e);
            Removed += e => owner.RemoveLogical(e);
        }
    }

    public abstract class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), null);
        UIElementCollection _children;
        public Brush Background { get => Get<Brush>(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public UIElementCollection Children => _children ??= new UIElementCollection(this);
        internal override IEnumerable<DependencyObject> LogicalChildren => _children ?? Enumerable.Empty<DependencyObject>();
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public RowDefinitionCollection RowDefinitions { get; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; } = new ColumnDefinitionCollection();
        public static int GetRow(FrameworkElement element) => element.Get<int>(RowProperty);
        public static void SetRow(FrameworkElement element, int value) => element.SetValue(RowProperty, value);
        public static int GetColumn(FrameworkElement element) => element.Get<int>(ColumnProperty);
        public static void SetColumn(FrameworkElement element, int value) => element.SetValue(ColumnProperty, value);
        public static int GetRowSpan(FrameworkElement element) => element.Get<int>(RowSpanProperty);
        public static void SetRowSpan(FrameworkElement element, int value) => element.SetValue(RowSpanProperty, value);
    }

    public sealed class RowDefinition : DependencyObject
    {
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(GridLength), typeof(RowDefinition), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
        public GridLength Height { get => Get<GridLength>(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public sealed class ColumnDefinition : DependencyObject
    {
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(GridLength), typeof(ColumnDefinition), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
        public GridLength Width { get => Get<GridLength>(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public sealed class RowDefinitionCollection : PresentationFrameworkCollection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : PresentationFrameworkCollection<ColumnDefinition> { }

    public class StackPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(StackPanel), null);
        public Orientation Orientation { get => Get<Orientation>(OrientationProperty); set => SetValue(OrientationProperty, value); }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), null);
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), null);
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.RegisterAttached("ZIndex", typeof(int), typeof(Canvas), null);
        public static double GetLeft(UIElement element) => element.Get<double>(LeftProperty);
        public static void SetLeft(UIElement element, double length) => element.SetValue(LeftProperty, length);
        public static double GetTop(UIElement element) => element.Get<double>(TopProperty);
        public static void SetTop(UIElement element, double length) => element.SetValue(TopProperty, length);
        public static int GetZIndex(UIElement element) => element.Get<int>(ZIndexProperty);
        public static void SetZIndex(UIElement element, int value) => element.SetValue(ZIndexProperty, value);
    }

    public sealed class Border : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Border), null);
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Border), null);
        public UIElement Child { get => Get<UIElement>(ChildProperty); set => SetValue(ChildProperty, value); }
        public Brush Background { get => Get<Brush>(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        internal override IEnumerable<DependencyObject> LogicalChildren => Child == null ? Enumerable.Empty<DependencyObject>() : new DependencyObject[] { Child };

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp != ChildProperty) return;
            if (oldValue != null) RemoveLogical((DependencyObject)oldValue);
            if (newValue != null) AddLogical((DependencyObject)newValue);
        }
    }

    public sealed class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), null);
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(Image), new PropertyMetadata(Stretch.Uniform));
        public ImageSource Source { get => Get<ImageSource>(SourceProperty); set => SetValue(SourceProperty, value); }
        public Stretch Stretch { get => Get<Stretch>(StretchProperty); set => SetValue(StretchProperty, value); }
        public event EventHandler<RoutedEventArgs> ImageOpened;

        // An image whose source already holds a picture reports it opened, later on the UI thread.
        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp != SourceProperty) return;
            if (oldValue is System.Windows.Media.Imaging.BitmapImage ob) ob.ImageOpened -= Opened;
            if (newValue is System.Windows.Media.Imaging.BitmapImage nb) nb.ImageOpened += Opened;
            if (newValue is System.Windows.Media.Imaging.BitmapSource b && b.PixelWidth > 0 && !(b is System.Windows.Media.Imaging.BitmapImage bi && !bi.Opened))
                Dispatcher.Post(() => { if (Source == b) Opened(b, null); });
        }

        void Opened(object sender, RoutedEventArgs e) => ImageOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
    }

    public sealed class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(""));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBlock), new PropertyMetadata(TextWrapping.NoWrap));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextBlock), new PropertyMetadata(20.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(TextBlock), null);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextBlock), null);
        public string Text { get => Get<string>(TextProperty); set => SetValue(TextProperty, value ?? ""); }
        public TextWrapping TextWrapping { get => Get<TextWrapping>(TextWrappingProperty); set => SetValue(TextWrappingProperty, value); }
        public double FontSize { get => Get<double>(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontFamily FontFamily { get => Get<FontFamily>(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public Brush Foreground { get => Get<Brush>(ForegroundProperty); set => SetValue(ForegroundProperty, value); }
    }

    public class TextChangedEventArgs : RoutedEventArgs { }
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata(""));
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(TextBox), null);
        public static readonly DependencyProperty AcceptsReturnProperty = DependencyProperty.Register("AcceptsReturn", typeof(bool), typeof(TextBox), null);
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBox), new PropertyMetadata(TextWrapping.NoWrap));
        public string Text { get => Get<string>(TextProperty); set => SetValue(TextProperty, value ?? ""); }
        public int MaxLength { get => Get<int>(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public bool AcceptsReturn { get => Get<bool>(AcceptsReturnProperty); set => SetValue(AcceptsReturnProperty, value); }
        public TextWrapping TextWrapping { get => Get<TextWrapping>(TextWrappingProperty); set => SetValue(TextWrappingProperty, value); }
        /// <summary>
        /// SelectAll has an empty body in this stub, so it selects nothing; on the phone it selects
        /// the whole text of the box.
        /// </summary>
        public void SelectAll() { }
        public event TextChangedEventHandler TextChanged;

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp == TextProperty) TextChanged?.Invoke(this, new TextChangedEventArgs { OriginalSource = this });
        }
    }

    public sealed class RichTextBox : Control
    {
        public BlockCollection Blocks { get; } = new BlockCollection();
    }

    public class Button : ButtonBase { }

    public class CheckBox : ToggleButton { }

    public class ProgressBar : RangeBase
    {
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ProgressBar), null);
        public bool IsIndeterminate { get => Get<bool>(IsIndeterminateProperty); set => SetValue(IsIndeterminateProperty, value); }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(System.Collections.IList removedItems, System.Collections.IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public System.Collections.IList AddedItems { get; }
        public System.Collections.IList RemovedItems { get; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
