// Stand-in of the tilt-effect sample class (namespace TiltEffect): the attached settings are kept, nothing tilts.
using System;
using System.Collections.Generic;
using System.Windows;

namespace TiltEffect
{
    public class TiltEffect : DependencyObject
    {
        public static readonly DependencyProperty IsTiltEnabledProperty = DependencyProperty.RegisterAttached("IsTiltEnabled", typeof(bool), typeof(TiltEffect), new PropertyMetadata(false));
        public static readonly DependencyProperty SuppressTiltProperty = DependencyProperty.RegisterAttached("SuppressTilt", typeof(bool), typeof(TiltEffect), new PropertyMetadata(false));

        public static List<Type> TiltableItems { get; } = new List<Type>();

        public static void SetIsTiltEnabled(DependencyObject source, bool value) => source.SetValue(IsTiltEnabledProperty, value);
    }
}
