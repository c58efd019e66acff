/*
 * Page that shows the introduction and reports its display to Umeng analytics: a page start when
 * navigated to and a page end when left, both tagged IntroducePage.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using UmengSDK;

namespace SeldaDex._0.ViewPages
{
    public partial class IntroducePage : PhoneApplicationPage
    {
        public IntroducePage()
        {
            InitializeComponent();
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            UmengAnalytics.onPageEnd("IntroducePage");
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            UmengAnalytics.onPageStart("IntroducePage");
        }
    }
}
