// Stand-in of the Windows Phone platform: System.Windows.Shapes (nothing is drawn).
using System;
using System.Windows.Media;

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(Shape), null);
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(Shape), null);
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(Shape), new PropertyMetadata(1.0));
        public Brush Fill { get => Get<Brush>(FillProperty); set => SetValue(FillProperty, value); }
        public Brush Stroke { get => Get<Brush>(StrokeProperty); set => SetValue(StrokeProperty, value); }
        public double StrokeThickness { get => Get<double>(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    }

    public sealed class Rectangle : Shape { }
}
