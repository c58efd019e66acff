// Stand-in of the Windows Phone platform: System.Windows dependency properties, routed events and value types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { PropertyChangedCallback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) { DefaultValue = defaultValue; PropertyChangedCallback = propertyChangedCallback; }
        public object DefaultValue { get; internal set; }
        public PropertyChangedCallback PropertyChangedCallback { get; }
    }

    public sealed class DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty p, object o, object n) { Property = p; OldValue = o; NewValue = n; }
        public DependencyProperty Property { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public class DependencyProperty
    {
        static readonly Dictionary<(Type, string), DependencyProperty> _all = new Dictionary<(Type, string), DependencyProperty>();
        internal string Name { get; private set; }
        internal Type PropertyType { get; private set; }
        internal Type OwnerType { get; private set; }
        internal PropertyMetadata Metadata { get; private set; }
        internal bool IsAttached { get; private set; }
        internal bool Inherits;
        internal object DefaultValue;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata) => Make(name, propertyType, ownerType, typeMetadata, false);
        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata) => Make(name, propertyType, ownerType, defaultMetadata, true);

        static DependencyProperty Make(string name, Type t, Type owner, PropertyMetadata m, bool attached)
        {
            var dp = new DependencyProperty { Name = name, PropertyType = t, OwnerType = owner, Metadata = m, IsAttached = attached };
            dp.DefaultValue = m?.DefaultValue ?? (t.IsValueType && Nullable.GetUnderlyingType(t) == null ? Activator.CreateInstance(t) : null);
            lock (_all) _all[(owner, name)] = dp;
            return dp;
        }

        // Finds the property "name" declared by type t or its bases (static field NameProperty or a registered one).
        internal static DependencyProperty Find(Type t, string name)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
            {
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                lock (_all) if (_all.TryGetValue((t, name), out var dp)) return dp;
                var f = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (f != null && f.GetValue(null) is DependencyProperty fp) return fp;
            }
            return null;
        }

        /// <summary>
        /// A value of another type is converted where it can be: a string or number to an enum, or
        /// an IConvertible value with the invariant culture. Otherwise it is stored unchanged. The
        /// platform SetValue does no such conversion and throws for a value of the wrong type.
        /// </summary>
        internal object Coerce(object v)
        {
            if (v == null || PropertyType.IsInstanceOfType(v)) return v;
            var t = Nullable.GetUnderlyingType(PropertyType) ?? PropertyType;
            if (t.IsInstanceOfType(v)) return v;
            try
            {
                if (t.IsEnum) return v is string s ? Enum.Parse(t, s, true) : Enum.ToObject(t, v);
                if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            }
            catch (Exception) { }
            return v;
        }

        public override string ToString() => OwnerType.Name + "." + Name;
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher => Dispatcher.UI;

        // Raised after any property value changes (used by bindings).
        internal event Action<DependencyObject, DependencyProperty> ValueChanged;

        internal virtual DependencyObject InheritanceParent => null;

        public object GetValue(DependencyProperty dp)
        {
            if (_values.TryGetValue(dp, out var v)) return v;
            if (dp.Inherits) for (var p = InheritanceParent; p != null; p = p.InheritanceParent)
                    if (p._values.TryGetValue(dp, out v)) return v;
            return dp.DefaultValue;
        }

        internal bool HasLocalValue(DependencyProperty dp) => _values.ContainsKey(dp);

        public void SetValue(DependencyProperty dp, object value)
        {
            value = dp.Coerce(value);
            var old = GetValue(dp);
            _values[dp] = value;
            if (!Equals(old, value)) Changed(dp, old, value);
        }

        public void ClearValue(DependencyProperty dp)
        {
            var old = GetValue(dp);
            if (!_values.Remove(dp)) return;
            var nw = GetValue(dp);
            if (!Equals(old, nw)) Changed(dp, old, nw);
        }

        void Changed(DependencyProperty dp, object old, object nw)
        {
            dp.Metadata?.PropertyChangedCallback?.Invoke(this, new DependencyPropertyChangedEventArgs(dp, old, nw));
            OnValueChanged(dp, old, nw);
            ValueChanged?.Invoke(this, dp);
        }

        internal virtual void OnValueChanged(DependencyProperty dp, object oldValue, object newValue) { }

        internal T Get<T>(DependencyProperty dp) => (T)GetValue(dp);
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; }
        public T NewValue { get; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size prev, Size next) { PreviousSize = prev; NewSize = next; }
        public Size PreviousSize { get; }
        public Size NewSize { get; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap = 1, Wrap = 2 }
    public enum GridUnitType { Auto, Pixel, Star }

    public struct Thickness
    {
        public Thickness(double uniformLength) { Left = Top = Right = Bottom = uniformLength; }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public override string ToString() => FormattableString.Invariant($"{Left},{Top},{Right},{Bottom}");
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() => FormattableString.Invariant($"{X},{Y}");
    }

    public struct Size : IEquatable<Size>
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public bool Equals(Size o) => Width.Equals(o.Width) && Height.Equals(o.Height);
        public override bool Equals(object o) => o is Size s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(Width, Height);
        public static bool operator ==(Size a, Size b) => a.Equals(b);
        public static bool operator !=(Size a, Size b) => !a.Equals(b);
        public override string ToString() => FormattableString.Invariant($"{Width},{Height}");
    }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan) { TimeSpan = timeSpan; }
        public TimeSpan TimeSpan { get; }
        public static implicit operator Duration(TimeSpan t) => new Duration(t);
    }

    public class PropertyPath
    {
        public PropertyPath(object parameter) { if (parameter is DependencyProperty dp) Property = dp; else Path = parameter?.ToString(); }
        public PropertyPath(string path, params object[] pathParameters)
        {
            Path = path;
            if (pathParameters != null && pathParameters.Length > 0 && pathParameters[0] is DependencyProperty dp && (path == null || path == "(0)")) Property = dp;
        }
        internal DependencyProperty Property { get; }
        public string Path { get; }
    }
}
