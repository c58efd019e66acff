// Stand-in of the Windows Phone platform: System.Windows Style, Setter, ResourceDictionary, visual state groups, templates' holders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Windows
{
    public abstract class SetterBase : DependencyObject { }

    public sealed class Setter : SetterBase
    {
        public DependencyProperty Property { get; set; }
        public object Value { get; set; }
    }

    public sealed class SetterBaseCollection : PresentationFrameworkCollection<SetterBase> { }

    public sealed class Style : DependencyObject
    {
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters { get; } = new SetterBaseCollection();

        // Sets each setter's value on the element, unless the element has its own value.
        internal void ApplyTo(FrameworkElement e, HashSet<DependencyProperty> done = null)
        {
            done ??= new HashSet<DependencyProperty>();
            foreach (var s in Setters)
                if (s is Setter st && st.Property != null && done.Add(st.Property) && !e.HasLocalValue(st.Property)) e.SetValue(st.Property, st.Value);
            BasedOn?.ApplyTo(e, done);
        }
    }

    public class ResourceDictionary : DependencyObject, IDictionary<object, object>, IDictionary
    {
        readonly Dictionary<object, object> _d = new Dictionary<object, object>();
        Collection<ResourceDictionary> _merged;
        /// <summary>
        /// The setter only stores the Uri, unlike the platform's ResourceDictionary, which loads
        /// the dictionary's entries from the XAML it points to.
        /// </summary>
        public Uri Source { get; set; }
        public Collection<ResourceDictionary> MergedDictionaries => _merged ??= new Collection<ResourceDictionary>();

        public object this[object key]
        {
            get { TryGet(key, out var v); return v; }
            set => _d[key] = value;
        }

        internal bool TryGet(object key, out object value)
        {
            if (key != null && _d.TryGetValue(key, out value)) return true;
            if (_merged != null) for (int i = _merged.Count - 1; i >= 0; i--) if (_merged[i].TryGet(key, out value)) return true;
            value = null;
            return false;
        }

        public void Add(object key, object value) => _d.Add(key, value);
        public bool Contains(object key) => TryGet(key, out _);
        public bool ContainsKey(object key) => Contains(key);
        public bool Remove(object key) => _d.Remove(key);
        public bool TryGetValue(object key, out object value) => TryGet(key, out value);
        public void Clear() => _d.Clear();
        public int Count => _d.Count;
        public ICollection<object> Keys => _d.Keys;
        public ICollection<object> Values => _d.Values;
        public bool IsReadOnly => false;
        public IEnumerator<KeyValuePair<object, object>> GetEnumerator() => _d.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _d.GetEnumerator();
        void ICollection<KeyValuePair<object, object>>.Add(KeyValuePair<object, object> item) => _d.Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<object, object>>.Contains(KeyValuePair<object, object> item) => ((ICollection<KeyValuePair<object, object>>)_d).Contains(item);
        void ICollection<KeyValuePair<object, object>>.CopyTo(KeyValuePair<object, object>[] array, int i) => ((ICollection<KeyValuePair<object, object>>)_d).CopyTo(array, i);
        bool ICollection<KeyValuePair<object, object>>.Remove(KeyValuePair<object, object> item) => _d.Remove(item.Key);
        bool IDictionary.IsFixedSize => false;
        ICollection IDictionary.Keys => _d.Keys;
        ICollection IDictionary.Values => _d.Values;
        void IDictionary.Remove(object key) => _d.Remove(key);
        IDictionaryEnumerator IDictionary.GetEnumerator() => _d.GetEnumerator();
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_d).CopyTo(array, index);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => _d;
    }

    public class PresentationFrameworkCollection<T> : Collection<T>
    {
        internal event Action<T> Added, Removed;
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); Added?.Invoke(item); }
        protected override void RemoveItem(int index) { var o = this[index]; base.RemoveItem(index); Removed?.Invoke(o); }
        protected override void SetItem(int index, T item) { var o = this[index]; base.SetItem(index, item); Removed?.Invoke(o); Added?.Invoke(item); }
        protected override void ClearItems() { var old = new List<T>(this); base.ClearItems(); foreach (var o in old) Removed?.Invoke(o); }
    }

    public static class VisualStateManager
    {
        public static readonly DependencyProperty VisualStateGroupsProperty = DependencyProperty.RegisterAttached("VisualStateGroups", typeof(IList), typeof(VisualStateManager), null);

        public static IList GetVisualStateGroups(FrameworkElement obj)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            if (obj.GetValue(VisualStateGroupsProperty) is IList l) return l;
            l = new Collection<VisualStateGroup>();
            obj.SetValue(VisualStateGroupsProperty, l);
            return l;
        }

        /// <summary>
        /// useTransitions is ignored here, whereas the platform plays the group's transitions when
        /// it is true; a null control also just gives false here, where the platform throws
        /// ArgumentNullException.
        /// </summary>
        public static bool GoToState(System.Windows.Controls.Control control, string stateName, bool useTransitions)
        {
            if (control?.TemplateRoot?.GetValue(VisualStateGroupsProperty) is IList l)
                foreach (VisualStateGroup g in l) if (g.GoTo(stateName)) return true;
            return false;
        }
    }

    public sealed class VisualStateGroup : DependencyObject
    {
        public VisualStateGroup() { }
        internal VisualStateGroup(string name, params string[] states) { Name = name; foreach (var s in states) States.Add(new VisualState { Name = s }); }
        public string Name { get; set; }
        public IList States { get; } = new Collection<VisualState>();
        public VisualState CurrentState { get; private set; }
        public event EventHandler<VisualStateChangedEventArgs> CurrentStateChanging;
        public event EventHandler<VisualStateChangedEventArgs> CurrentStateChanged;

        internal bool GoTo(string name)
        {
            foreach (VisualState s in States)
            {
                if (s.Name != name) continue;
                if (s == CurrentState) return true;
                var e = new VisualStateChangedEventArgs { OldState = CurrentState, NewState = s };
                CurrentStateChanging?.Invoke(this, e);
                CurrentState = s;
                s.Storyboard?.Begin();
                CurrentStateChanged?.Invoke(this, e);
                return true;
            }
            return false;
        }
    }

    public sealed class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public System.Windows.Media.Animation.Storyboard Storyboard { get; set; }
    }

    public sealed class VisualStateChangedEventArgs : EventArgs
    {
        public VisualState OldState { get; internal set; }
        public VisualState NewState { get; internal set; }
    }
}
