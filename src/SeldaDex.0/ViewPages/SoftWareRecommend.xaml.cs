using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using SeldaDex._0.ViewModels;

namespace SeldaDex._0.ViewPages
{
    public partial class SoftWareRecommend : PhoneApplicationPage
    {
        private SoftWareRecommendViewModel _softViewModel = null;

        public SoftWareRecommend()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            UmengSDK.UmengAnalytics.onPageEnd("SoftWareRecommend");
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The page can be navigated to again when returning from elsewhere; the view model is
            // built once, so data is not loaded again, while page-start pairs every page-end.
            base.OnNavigatedTo(e);
            UmengSDK.UmengAnalytics.onPageStart("SoftWareRecommend");
            if (_softViewModel != null)
                return;

            this._softViewModel = new SoftWareRecommendViewModel(SoftWareView, ProgressBar);

            // A freshly built view model is normally empty, so this usually falls through to the
            // first-page load.
            if (_softViewModel.IsDataLoaded)
                return;
            _softViewModel.LoadFirstPage();
            SoftWareView.IsShowTip = true;
        }

    }
}
