// Stand-in of the Windows Phone platform: System.Windows.Media brushes, colours, fonts, transforms and VisualTreeHelper (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace System.Windows.Media
{
    public struct Color : IEquatable<Color>
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
        public bool Equals(Color o) => A == o.A && R == o.R && G == o.G && B == o.B;
        public override bool Equals(object o) => o is Color c && Equals(c);
        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public sealed class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color White => Color.FromArgb(255, 255, 255, 255);
        public static Color Transparent => Color.FromArgb(0, 255, 255, 255);
    }

    public abstract class Brush : DependencyObject { }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
        public override string ToString() => Color.ToString();
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; }
        public override string ToString() => Source;
    }

    public abstract class ImageSource : DependencyObject { }

    public abstract class CacheMode : DependencyObject { }
    public sealed class BitmapCache : CacheMode { }

    public abstract class Transform : DependencyObject { }

    public sealed class CompositeTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(CompositeTransform), null);
        public double ScaleX { get => Get<double>(ScaleXProperty); set => SetValue(ScaleXProperty, value); }
        public double ScaleY { get => Get<double>(ScaleYProperty); set => SetValue(ScaleYProperty, value); }
        public double Rotation { get => Get<double>(RotationProperty); set => SetValue(RotationProperty, value); }
        public double TranslateX { get => Get<double>(TranslateXProperty); set => SetValue(TranslateXProperty, value); }
        public double TranslateY { get => Get<double>(TranslateYProperty); set => SetValue(TranslateYProperty, value); }
    }

    public sealed class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(TranslateTransform), null);
        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(TranslateTransform), null);
        public double X { get => Get<double>(XProperty); set => SetValue(XProperty, value); }
        public double Y { get => Get<double>(YProperty); set => SetValue(YProperty, value); }
    }

    // The tree of elements (template parts included); there is no separate visual tree.
    public static class VisualTreeHelper
    {
        static IList<DependencyObject> Children(DependencyObject o) => (o as FrameworkElement)?.LogicalChildren.ToList() ?? new List<DependencyObject>();
        public static int GetChildrenCount(DependencyObject reference) => Children(reference).Count;
        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            var c = Children(reference);
            if (childIndex < 0 || childIndex >= c.Count) throw new ArgumentOutOfRangeException(nameof(childIndex));
            return c[childIndex];
        }
    }
}
