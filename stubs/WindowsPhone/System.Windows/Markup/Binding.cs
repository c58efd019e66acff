// Stand-in of the Windows Phone platform: data binding (System.Windows.Data), DataTemplate and the phone theme resources.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Markup;
using System.Xml.Linq;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay = 1, OneTime = 2, TwoWay = 3 }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// Holds only Path, Mode, Source, Converter, ConverterParameter and FallbackValue.
    /// Silverlight's Binding also has ElementName, RelativeSource, StringFormat, TargetNullValue,
    /// ConverterCulture and UpdateSourceTrigger.
    /// </summary>
    public class Binding
    {
        public Binding() { }
        public Binding(string path) { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; } = BindingMode.OneWay;
        public object Source { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object FallbackValue { get; set; }
    }

    // One binding of a target property to a path on the Source or the target's (inherited) DataContext.
    public class BindingExpression
    {
        readonly object _target;
        readonly PropertyInfo _prop;
        readonly DependencyProperty _dp;
        readonly FrameworkElement _context;
        readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> _subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object _leaf;
        PropertyInfo _leafProp;
        bool _updating;

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Init() =>
            FrameworkElement.BindingHook = (fe, dp, b) => Attach(fe, XamlLoaderCore.Prop(fe.GetType(), dp.Name), dp, b, fe);

        BindingExpression(object target, PropertyInfo prop, DependencyProperty dp, Binding b, FrameworkElement context)
        {
            _target = target; _prop = prop; _dp = dp; ParentBinding = b; _context = context;
        }

        public Binding ParentBinding { get; }
        public object DataItem { get; private set; }

        internal static BindingExpression Attach(object target, PropertyInfo prop, DependencyProperty dp, Binding b, FrameworkElement context)
        {
            if (prop != null && !prop.CanWrite) prop = null;
            dp ??= prop == null ? null : DependencyProperty.Find(target.GetType(), prop.Name);
            var e = new BindingExpression(target, prop, dp, b, context);
            if (b.Source == null && context != null && b.Mode != BindingMode.OneTime) context.DataContextChanged += _ => e.Refresh();
            // TwoWay writes back on every value change of the target, TextBox.Text included.
            // Silverlight by default updates the source of a TextBox.Text binding only when the
            // box loses focus.
            if (b.Mode == BindingMode.TwoWay && target is DependencyObject d && dp != null) d.ValueChanged += e.TargetChanged;
            e.Refresh();
            return e;
        }

        Type TargetType => _prop?.PropertyType ?? _dp?.PropertyType ?? typeof(object);

        void Refresh()
        {
            foreach (var (s, h) in _subs) s.PropertyChanged -= h;
            _subs.Clear();
            _leaf = null; _leafProp = null;
            object v = DataItem = ParentBinding.Source ?? _context?.DataContext;
            var path = ParentBinding.Path?.Path;
            bool ok = v != null;
            // The path is split only on dots, so an indexer step such as Items[0] or an attached
            // step such as (Grid.Row) finds no property and fails here, though Silverlight paths
            // accept both.
            if (ok && !string.IsNullOrEmpty(path) && path != ".")
                foreach (var part in path.Split('.'))
                {
                    if (v == null) { ok = false; break; }
                    if (v is INotifyPropertyChanged n && ParentBinding.Mode != BindingMode.OneTime)
                    {
                        PropertyChangedEventHandler h = (_, a) => { if (string.IsNullOrEmpty(a.PropertyName) || a.PropertyName == part) Refresh(); };
                        n.PropertyChanged += h;
                        _subs.Add((n, h));
                    }
                    var p = XamlLoaderCore.Prop(v.GetType(), part);
                    if (p == null) { ok = false; break; }
                    _leaf = v; _leafProp = p;
                    v = p.GetValue(v);
                }
            if (!ok) { if (ParentBinding.FallbackValue != null) Set(ParentBinding.FallbackValue); return; }
            // The converter always gets CultureInfo.CurrentCulture. Silverlight passes
            // ConverterCulture or, when that is unset, the culture of the target's Language.
            if (ParentBinding.Converter != null) v = ParentBinding.Converter.Convert(v, TargetType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            Set(v);
        }

        void Set(object v)
        {
            _updating = true;
            try
            {
                v = XamlLoaderCore.Coerce(v, TargetType);
                if (_prop != null) _prop.SetValue(_target, v);
                else ((DependencyObject)_target).SetValue(_dp, v);
            }
            finally { _updating = false; }
        }

        void TargetChanged(DependencyObject d, DependencyProperty dp)
        {
            if (_updating || dp != _dp || _leafProp == null || !_leafProp.CanWrite) return;
            var v = d.GetValue(dp);
            if (ParentBinding.Converter != null) v = ParentBinding.Converter.ConvertBack(v, _leafProp.PropertyType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            _leafProp.SetValue(_leaf, XamlLoaderCore.Coerce(v, _leafProp.PropertyType));
        }

        public void UpdateSource() { if (_dp != null && _target is DependencyObject d) TargetChanged(d, _dp); }
    }
}

namespace System.Windows
{
    // The XAML of a template is kept and built anew on each use.
    public abstract class FrameworkTemplate : DependencyObject
    {
        internal XElement Xml;
        internal object Component;
        internal List<object> Scope;
        internal string Source;
    }

    public class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent() => XamlLoaderCore.LoadTemplate(this);
    }
}

namespace System.Windows.Markup
{
    // The phone theme resources (dark theme) that {StaticResource Phone…} finds last.
    internal static class ThemeResources
    {
        static ResourceDictionary _d;

        /// <summary>
        /// The theme is fixed to the dark values below with one accent colour, whereas the phone
        /// follows the user's light or dark theme and chosen accent.
        /// </summary>
        internal static bool Get(string key, out object value)
        {
            _d ??= XamlLoaderCore.LoadDictionary(Xaml);
            return _d.TryGet(key, out value);
        }

        const string Xaml = @"<ResourceDictionary xmlns='" + XamlLoaderCore.Presentation + @"'
  xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' xmlns:sys='clr-namespace:System;assembly=mscorlib'>
  <FontFamily x:Key='PhoneFontFamilyNormal'>Segoe WP</FontFamily>
  <FontFamily x:Key='PhoneFontFamilySemiLight'>Segoe WP SemiLight</FontFamily>
  <sys:Double x:Key='PhoneFontSizeSmall'>18.667</sys:Double>
  <sys:Double x:Key='PhoneFontSizeNormal'>20</sys:Double>
  <sys:Double x:Key='PhoneFontSizeMedium'>22.667</sys:Double>
  <sys:Double x:Key='PhoneFontSizeLarge'>32</sys:Double>
  <sys:Double x:Key='PhoneFontSizeExtraLarge'>42.667</sys:Double>
  <sys:Double x:Key='PhoneFontSizeExtraExtraLarge'>72</sys:Double>
  <SolidColorBrush x:Key='PhoneForegroundBrush' Color='#FFFFFFFF'/>
  <SolidColorBrush x:Key='PhoneBackgroundBrush' Color='#FF000000'/>
  <SolidColorBrush x:Key='PhoneContrastBackgroundBrush' Color='#FFFFFFFF'/>
  <SolidColorBrush x:Key='PhoneChromeBrush' Color='#FF1F1F1F'/>
  <SolidColorBrush x:Key='PhoneAccentBrush' Color='#FF1BA1E2'/>
  <SolidColorBrush x:Key='PhoneSubtleBrush' Color='#99FFFFFF'/>
  <SolidColorBrush x:Key='PhoneSemitransparentBrush' Color='#AA000000'/>
  <Style x:Key='PhoneTextBlockBase' TargetType='TextBlock'>
    <Setter Property='FontFamily' Value='{StaticResource PhoneFontFamilyNormal}'/>
    <Setter Property='FontSize' Value='{StaticResource PhoneFontSizeNormal}'/>
    <Setter Property='Foreground' Value='{StaticResource PhoneForegroundBrush}'/>
    <Setter Property='Margin' Value='12,0,12,0'/>
  </Style>
  <Style x:Key='PhoneTextNormalStyle' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'/>
  <Style x:Key='PhoneTextSubtleStyle' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'>
    <Setter Property='Foreground' Value='{StaticResource PhoneSubtleBrush}'/>
  </Style>
  <Style x:Key='PhoneTextLargeStyle' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextBlockBase}'>
    <Setter Property='FontFamily' Value='{StaticResource PhoneFontFamilySemiLight}'/>
    <Setter Property='FontSize' Value='{StaticResource PhoneFontSizeLarge}'/>
  </Style>
  <Style x:Key='PhoneTextExtraLargeStyle' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextLargeStyle}'>
    <Setter Property='FontSize' Value='{StaticResource PhoneFontSizeExtraLarge}'/>
  </Style>
  <Style x:Key='PhoneTextTitle1Style' TargetType='TextBlock' BasedOn='{StaticResource PhoneTextLargeStyle}'>
    <Setter Property='FontSize' Value='{StaticResource PhoneFontSizeExtraExtraLarge}'/>
  </Style>
</ResourceDictionary>";
    }
}
