// Stand-in of the Windows Phone platform: System.Windows.Controls.Primitives (buttons, range controls, Selector, Popup).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        protected virtual void OnClick() => Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        internal override void OnTapped(GestureEventArgs e) { if (IsEnabled) OnClick(); }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false));
        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        /// <summary>
        /// This only flips between true and false and raises Click. The platform ToggleButton also
        /// raises Checked and Unchecked and can cycle through null when three-state.
        /// </summary>
        protected override void OnClick() { IsChecked = IsChecked != true; base.OnClick(); }
    }

    public abstract class RangeBase : Control
    {
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeBase), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), null);
        public double Maximum { get => Get<double>(MaximumProperty); set => SetValue(MaximumProperty, value); }
        /// <summary>
        /// Value is stored as given, and this stub has no Minimum. The platform RangeBase keeps
        /// Value between Minimum and Maximum.
        /// </summary>
        public double Value { get => Get<double>(ValueProperty); set => SetValue(ValueProperty, value); }
        public new event RoutedPropertyChangedEventHandler<double> ValueChanged;

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp == ValueProperty) ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>((double)oldValue, (double)newValue) { OriginalSource = this });
        }
    }

    public sealed class ScrollBar : RangeBase
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ScrollBar), new PropertyMetadata(Orientation.Horizontal));
        public Orientation Orientation { get => Get<Orientation>(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public ScrollBar() { Maximum = 0; }
    }

    public abstract class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector), new PropertyMetadata(-1));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), null);
        bool _syncing;
        public int SelectedIndex { get => Get<int>(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public event SelectionChangedEventHandler SelectionChanged;

        internal int ContainerIndex(DependencyObject c) { int i = 0; foreach (var x in Containers) { if (x == c) return i; i++; } return -1; }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (_syncing || (dp != SelectedIndexProperty && dp != SelectedItemProperty)) return;
            object oldItem, newItem;
            _syncing = true;
            try
            {
                if (dp == SelectedIndexProperty)
                {
                    int i = (int)newValue;
                    oldItem = SelectedItem;
                    newItem = i >= 0 && i < Items.Count ? Items[i] : null;
                    if (newItem == null && i != -1) SelectedIndex = -1;
                    SelectedItem = newItem;
                }
                else
                {
                    oldItem = oldValue; newItem = newValue;
                    int i = newItem == null ? -1 : Items.IndexOf(newItem);
                    if (i < 0) SelectedItem = newItem = null;
                    SelectedIndex = i;
                }
                int k = 0;
                foreach (var c in Containers) { if (c is ListBoxItem li) li.IsSelected = k == SelectedIndex; k++; }
            }
            finally { _syncing = false; }
            if (!Equals(oldItem, newItem))
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(oldItem == null ? new object[0] : new[] { oldItem }, newItem == null ? new object[0] : new[] { newItem }) { OriginalSource = this });
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (SelectedItem != null && !Items.Contains(SelectedItem)) SelectedItem = null;
            else if (SelectedItem != null && Items.IndexOf(SelectedItem) != SelectedIndex) { _syncing = true; SelectedIndex = Items.IndexOf(SelectedItem); _syncing = false; }
        }
    }

    public sealed class Popup : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Popup), null);
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(Popup), null);

        // Popups open now, oldest first (the host shows them over the page).
        internal static List<Popup> OpenPopups = new List<Popup>();
        // The host: a popup has opened.
        internal static event Action<Popup> Opened;

        public UIElement Child { get => Get<UIElement>(ChildProperty); set => SetValue(ChildProperty, value); }
        public bool IsOpen { get => Get<bool>(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        internal override IEnumerable<DependencyObject> LogicalChildren => Child == null ? Enumerable.Empty<DependencyObject>() : new DependencyObject[] { Child };
        internal override IEnumerable<DependencyObject> LoadedChildren => IsOpen ? LogicalChildren : Enumerable.Empty<DependencyObject>();
        internal override bool ChildrenLoaded => IsLoaded && IsOpen;

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp == ChildProperty)
            {
                if (oldValue != null) RemoveLogical((DependencyObject)oldValue);
                if (newValue != null) AddLogical((DependencyObject)newValue);
            }
            else if (dp == IsOpenProperty)
            {
                if ((bool)newValue)
                {
                    lock (OpenPopups) OpenPopups.Add(this);
                    if (!IsLoaded) RaiseLoaded(); else (Child as FrameworkElement)?.RaiseLoaded();
                    Opened?.Invoke(this);
                }
                else
                {
                    lock (OpenPopups) OpenPopups.Remove(this);
                    (Child as FrameworkElement)?.RaiseUnloaded();
                    if (Parent == null) RaiseUnloaded();
                }
            }
        }
    }
}
