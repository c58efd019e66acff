// Stand-in of the Windows Phone platform: System.Windows.Controls ItemsControl, ListBox and ScrollViewer with the default template parts (ScrollStates group, scroll bars).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Controls
{
    // A template part that shows children owned by another element.
    sealed class PartHost : FrameworkElement
    {
        readonly Func<IEnumerable<DependencyObject>> _children;
        public PartHost(Func<IEnumerable<DependencyObject>> children) { _children = children; IsTemplatePart = true; }
        internal override IEnumerable<DependencyObject> LogicalChildren => _children();
    }

    public sealed class ItemCollection : PresentationFrameworkCollection<object>
    {
        internal ItemsControl Owner;
        internal bool FromSource;
        void Check() { if (Owner?.ItemsSource != null && !FromSource) throw new InvalidOperationException("Operation not supported while ItemsSource is in use."); }
        protected override void InsertItem(int index, object item) { Check(); base.InsertItem(index, item); Owner?.ItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index)); }
        protected override void RemoveItem(int index) { Check(); var o = this[index]; base.RemoveItem(index); Owner?.ItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, o, index)); }
        protected override void SetItem(int index, object item) { Check(); var o = this[index]; base.SetItem(index, item); Owner?.ItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, o, index)); }
        protected override void ClearItems() { Check(); base.ClearItems(); Owner?.ItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)); }

        internal void Reset(IEnumerable source)
        {
            FromSource = true;
            try { Items.Clear(); if (source != null) foreach (var o in source) Items.Add(o); }
            finally { FromSource = false; }
            Owner?.ItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), null);
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), null);
        public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(ItemsControl), null);

        readonly ItemCollection _items = new ItemCollection();
        List<KeyValuePair<object, DependencyObject>> _containers = new List<KeyValuePair<object, DependencyObject>>();

        public ItemsControl() { _items.Owner = this; }

        public ItemCollection Items => _items;
        public IEnumerable ItemsSource { get => Get<IEnumerable>(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => Get<DataTemplate>(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public Style ItemContainerStyle { get => Get<Style>(ItemContainerStyleProperty); set => SetValue(ItemContainerStyleProperty, value); }

        // The item containers, in item order.
        internal IEnumerable<DependencyObject> Containers => _containers.Select(p => p.Value);
        internal override IEnumerable<DependencyObject> LogicalChildren => Containers;

        public DependencyObject ContainerFromIndex(int index) => index >= 0 && index < _containers.Count ? _containers[index].Value : null;

        protected virtual bool IsItemItsOwnContainerOverride(object item) => item is UIElement;
        protected virtual DependencyObject GetContainerForItemOverride() => new ContentPresenter();
        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            if (element is ContentControl cc && cc != item)
            {
                if (!(item is UIElement)) cc.DataContext = item;
                if (ItemContainerStyle != null && cc.Style == null) cc.Style = ItemContainerStyle;
                cc.ContentTemplate = ItemTemplate;
                cc.Content = item;
            }
        }
        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }

        internal override void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            base.OnValueChanged(dp, oldValue, newValue);
            if (dp == ItemsSourceProperty)
            {
                if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= SourceChanged;
                if (newValue is INotifyCollectionChanged n) n.CollectionChanged += SourceChanged;
                _items.Reset((IEnumerable)newValue);
            }
            else if (dp == ItemTemplateProperty) { var all = _containers; _containers = new List<KeyValuePair<object, DependencyObject>>(); foreach (var p in all) if (p.Key != p.Value) RemoveLogical(p.Value); else _containers.Add(p); ItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)); }
        }

        void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the source rebuilds the whole item list from it. A change raised off
            // the UI thread is posted to the dispatcher, or applied at once when no UI thread loop
            // is running. On Windows Phone, a collection change raised off the UI thread throws an
            // invalid cross-thread access exception instead.
            if (Dispatcher.CheckAccess() || !Microsoft.Phone.StandIn.UIThread.IsRunning) _items.Reset(ItemsSource);
            else Dispatcher.Post(() => _items.Reset(ItemsSource));
        }

        // Brings the containers in line with the items: new items get a container, removed ones lose theirs.
        internal void ItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            var old = _containers;
            var used = new bool[old.Count];
            var next = new List<KeyValuePair<object, DependencyObject>>(_items.Count);
            var added = new List<DependencyObject>();
            foreach (var item in _items)
            {
                int i = -1;
                for (int k = 0; k < old.Count; k++) if (!used[k] && (ReferenceEquals(old[k].Key, item) || (!(item is DependencyObject) && Equals(old[k].Key, item)))) { i = k; break; }
                if (i >= 0) { used[i] = true; next.Add(old[i]); continue; }
                DependencyObject c;
                if (IsItemItsOwnContainerOverride(item)) c = (DependencyObject)item;
                else { c = GetContainerForItemOverride(); PrepareContainerForItemOverride(c, item); }
                next.Add(new KeyValuePair<object, DependencyObject>(item, c));
                added.Add(c);
            }
            _containers = next;
            for (int k = 0; k < old.Count; k++) if (!used[k]) RemoveLogical(old[k].Value);
            foreach (var c in added) AddLogical(c);
            OnItemsChanged(e);
        }
    }

    public class ListBoxItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ListBoxItem), null);
        public bool IsSelected { get => Get<bool>(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        internal override void OnTapped(GestureEventArgs e)
        {
            if (Parent is Selector s) { var i = s.ContainerIndex(this); if (i >= 0) s.SelectedIndex = i; }
        }
    }

    public class ListBox : Selector
    {
        readonly ScrollViewer _scroll;

        public ListBox()
        {
            _scroll = new ScrollViewer { Content = new PartHost(() => Containers), IsTemplatePart = true };
            AddLogical(_scroll);
        }

        internal override IEnumerable<DependencyObject> LogicalChildren => new DependencyObject[] { _scroll };
        protected override bool IsItemItsOwnContainerOverride(object item) => item is ListBoxItem;
        protected override DependencyObject GetContainerForItemOverride() => new ListBoxItem();

        // Host: the user scrolls the list to its end.
        internal void ScrollToEnd() => _scroll.ScrollToEnd();
    }

    public sealed class ScrollViewer : ContentControl
    {
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Visible));
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Disabled));
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ScrollViewer), null);

        readonly Border _root;
        readonly ScrollBar _vbar = new ScrollBar { Orientation = Orientation.Vertical };
        readonly ScrollBar _hbar = new ScrollBar { Orientation = Orientation.Horizontal };
        readonly VisualStateGroup _states = new VisualStateGroup("ScrollStates", "Scrolling", "NotScrolling");

        public ScrollViewer()
        {
            var grid = new Grid { IsTemplatePart = true };
            grid.Children.Add(new PartHost(() => ContentVisual == null ? Enumerable.Empty<DependencyObject>() : new DependencyObject[] { ContentVisual }));
            grid.Children.Add(_vbar);
            grid.Children.Add(_hbar);
            _root = new Border { Child = grid, IsTemplatePart = true };
            _vbar.IsTemplatePart = _hbar.IsTemplatePart = true;
            _states.GoTo("NotScrolling");
            VisualStateManager.GetVisualStateGroups(_root).Add(_states);
            AddLogical(_root);
        }

        public ScrollBarVisibility VerticalScrollBarVisibility { get => Get<ScrollBarVisibility>(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => Get<ScrollBarVisibility>(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public double VerticalOffset => Get<double>(VerticalOffsetProperty);
        public static ScrollBarVisibility GetVerticalScrollBarVisibility(DependencyObject element) => element.Get<ScrollBarVisibility>(VerticalScrollBarVisibilityProperty);
        public static void SetVerticalScrollBarVisibility(DependencyObject element, ScrollBarVisibility v) => element.SetValue(VerticalScrollBarVisibilityProperty, v);

        internal override IEnumerable<DependencyObject> LogicalChildren => new DependencyObject[] { _root };
        internal override FrameworkElement TemplateRoot => _root;

        public void ScrollToVerticalOffset(double offset)
        {
            // Only negative offsets are clamped, to 0. An offset past the end raises the vertical
            // bar's Maximum to that offset, where the platform ScrollViewer limits the offset to
            // the scrollable height.
            offset = Math.Max(0, offset);
            if (offset > _vbar.Maximum) _vbar.Maximum = offset;
            _vbar.Value = offset;
            SetValue(VerticalOffsetProperty, offset);
        }

        // Host: a flick to the end. Layout passes are reported first (the app hooks its scroll bar then),
        // then the ScrollStates group goes Scrolling, the vertical bar reaches a new end, and NotScrolling.
        internal void ScrollToEnd()
        {
            for (var e = (FrameworkElement)this; e != null; e = e.Parent as FrameworkElement) e.RaiseLayoutUpdated();
            _states.GoTo("Scrolling");
            _vbar.Maximum += 100;
            ScrollToVerticalOffset(_vbar.Maximum);
            _states.GoTo("NotScrolling");
        }
    }
}
