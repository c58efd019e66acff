// Stand-in of the Windows Phone platform: System.Windows.Ink (only so that the app's `using` compiles).
namespace System.Windows.Ink
{
    public sealed class Stroke : DependencyObject { }
}
