/*
 * Fills the page's app-name and version text blocks from AppString when the page is built. It
 * reports the start and end of each visit to UmengAnalytics under the name "AboutAppPage" as the
 * page is navigated to and away from.
 */
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using SeldaDex._0.PublicInc;
using UmengSDK;

namespace SeldaDex._0.ViewPages
{
    public partial class AboutAppPage : PhoneApplicationPage
    {
        public AboutAppPage()
        {
            InitializeComponent();
            txtAppName.Text = AppString.KAppName;
            txtVersion.Text = "版本：" + AppString.KAppVersion;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            UmengAnalytics.onPageEnd("AboutAppPage");
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            UmengAnalytics.onPageStart("AboutAppPage");
        }
    }
}
