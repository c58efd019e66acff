/*
 * Shows a save-tip popup whose checkbox choice is stored under the "SaveTip" setting whenever the
 * user leaves it. Both buttons run SaveTip first, which stores the choice and raises CloseTip, and
 * then close the popup through PopManage. The help button also navigates to the introduction page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Threading;
using SeldaDex._0.EngineLib;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using SeldaDex._0.Resources.Strings;
using SeldaDex._0.PublicInc;

namespace SeldaDex._0.CustomCtrl
{
    public partial class CustomSaveTipCtrl : UserControl
    {
       /// <summary>
       /// Signature of the callback that SaveTip raises after storing the checkbox state; it takes
       /// no arguments.
       /// </summary>
       public  delegate void CloseEventHandle();

       /// <summary>
       /// Public delegate field, not an event, so any holder can replace or clear it; when null,
       /// SaveTip stores the setting and skips the call.
       /// </summary>
       public CloseEventHandle CloseTip;

        public CustomSaveTipCtrl()
        {
            InitializeComponent();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {

            // Saving comes first, so CloseTip runs while the popup is still open, before PopClose
            // removes it.
            SaveTip();

            PopManage.PopClose(this);

            // The query string opens the introduction page with page=1.
            App.RootFrame.Navigate(new Uri("/ViewPages/IntroducePage.xaml?page=1", UriKind.Relative));


        }


        private void SaveTip()
        {
            // IsChecked is a nullable bool, and Convert.ToBoolean of a null object gives false, so
            // an unchecked or indeterminate box stores false.
            if (Convert.ToBoolean(cbTip.IsChecked))
                Helper.SaveSetting("SaveTip", true);
            else
                Helper.SaveSetting("SaveTip", false);

            if (CloseTip != null)
                CloseTip();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The cancel button uses the same order as help, save and then close, but does not
            // navigate anywhere.
            SaveTip();
            PopManage.PopClose(this);
        }
    }
}
