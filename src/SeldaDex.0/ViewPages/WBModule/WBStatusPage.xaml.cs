/*
 * Shows a list of statuses. The constructor builds a WBStatusModel over the list control and the
 * progress bar. The first navigation to the page fills the model's column from query string
 * values, sets the title and loads the first page, and later navigations to the same instance only
 * record analytics.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SeldaDex._0.CustomCtrl;
using SeldaDex._0.EngineLib;
using SeldaDex._0.ViewPages.WBModule.ViewModels;
using Column = SeldaDex._0.ViewPages.WBModule.ViewModels.WBColumn.Column;

namespace SeldaDex._0.ViewPages.WBModule
{
    public partial class WBStatusPage : PhoneApplicationPage
    {
        /// <summary>
        /// This is set on the first navigation, so returning to this page instance, for example
        /// with the back key, does not rebuild the column or reload the list.
        /// </summary>
        bool IsNavigatedTo = false;
        WBStatusModel wbStatusModel;

        public WBStatusPage()
        {
            InitializeComponent();
            this.ApplicationBar = new ApplicationBarEngine().HomeScoreBar();
            wbStatusModel = new WBStatusModel(wbStatusList, ProgressBar);
            wbStatusModel.ItemStyle = EnumLib.TGridItemStyle.EDisplayMode140_196;
            wbStatusModel.IsLogin = true;
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // This ends the analytics page session that OnNavigatedTo opens.
            UmengSDK.UmengAnalytics.onPageEnd("WBStatusPage");
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            UmengSDK.UmengAnalytics.onPageStart("WBStatusPage");
            if (IsNavigatedTo) { return; }
            IsNavigatedTo = true;
            wbStatusModel.wbColumn = new Column();
            // The "type" and "title" keys must be present, because reading a missing key from the
            // query string dictionary throws. "topic" also needs "sn", "id" and "pwd", "weibo"
            // needs "text", and any other type leaves the new column with its default values.
            switch (NavigationContext.QueryString["type"])
            {
                case "topic":
                    wbStatusModel.wbColumn.ScreenName = NavigationContext.QueryString["sn"];
                    wbStatusModel.wbColumn.ColumnName = NavigationContext.QueryString["sn"];
                    wbStatusModel.wbColumn.UserID = NavigationContext.QueryString["id"];
                    wbStatusModel.wbColumn.Password = NavigationContext.QueryString["pwd"];
                    wbStatusModel.wbColumn.ByKeyword = false;
                    wbStatusModel.wbColumn.IsFollowed = false;
                    wbStatusModel.wbColumn.IsLogin = true;
                    break;
                case "weibo":
                    wbStatusModel.wbColumn.ScreenName = NavigationContext.QueryString["text"];
                    wbStatusModel.wbColumn.ColumnName = NavigationContext.QueryString["text"];
                    wbStatusModel.wbColumn.ByKeyword = false;
                    wbStatusModel.wbColumn.IsFollowed = false;
                    wbStatusModel.wbColumn.IsLogin = false;
                    break;
                default:
                    break;
            }
            PageTitle.Text = NavigationContext.QueryString["title"];
            // This skips loading again when the model already holds data.
            if (wbStatusModel.IsDataLoaded) { return; }
            wbStatusModel.LoadFirstPage();
        }
    }
}
