// Stand-in of the Windows Phone platform: System.Windows.MessageBox (prints the box, blocks the UI thread until the host answers).
using Microsoft.Phone.StandIn;

namespace System.Windows
{
    public enum MessageBoxButton { OK = 0, OKCancel = 1 }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, "", MessageBoxButton.OK);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var line = string.IsNullOrEmpty(caption) ? messageBoxText : caption + ": " + messageBoxText;
            Phone.Print("[messagebox] " + line);
            return button == MessageBoxButton.OK ? MessageBoxResult.OK : Phone.WaitAnswer(line);
        }
    }
}
