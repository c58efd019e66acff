// Stand-in of the Windows Phone platform: System.Windows.Input gesture and manipulation event arguments.
using System;

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public sealed class ManipulationStartedEventArgs : RoutedEventArgs { }
}
