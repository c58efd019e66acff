/*
 * The page's constructor starts a worker that builds the microblog, cartoon and topic list view
 * models. That worker loads the first microblog page and registers or logs in with the CMS
 * service, whose JSON replies fill the shared uid and sid. Switching panorama items waits 500 ms
 * and then loads the first page of the current item's view model, but only if that model exists
 * and has no data yet. Ad visibility changes disable panorama touch, which comes back one second
 * after the ad hides. The remaining tap handlers record an analytics event, then navigate, open
 * the store review, toggle the Weibo session or clear cache folders behind a progress popup.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SeldaDex._0.CustomCtrl;
using SeldaDex._0.PublicInc;
using SeldaDex._0.ViewPages.WBModule.ViewModels;
using System.ComponentModel;
using System.Threading;
using SeldaDex._0.EngineLib;
using Microsoft.Phone.Controls.Primitives;
using Microsoft.Phone.Tasks;
using SeldaDex._0.ViewModels;
using Newtonsoft.Json.Linq;
using System.Windows.Input;
using UmengSDK;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace SeldaDex._0
{
    public partial class MainPage : PhoneApplicationPage
    {
        #region property
        private CustomExitPopCtrl _exitCtrl; 
        private CustomScreenLoadCtrl _clearCacheProgress;
        private CmsResHelper _cmsResHelper;
        /// <summary>
        /// These stay null until bwLoaded_DoWork has run. That is why the selection handler checks
        /// each one for null before using it.
        /// </summary>
        WBStatusModel _wbViewModel;
        CartoonListViewModel _cartoonViewModel;
        TopicListViewModel _topicListViewModel;
        #endregion
        public MainPage()
        {
            InitializeComponent();
            // View model creation and the CMS session setup are moved out of the constructor into
            // bwLoaded_DoWork.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bwLoaded_DoWork);
            bw.RunWorkerAsync();
            wbModelView.VirtualItemContainer.Height = 650;
            TopicView.VirtualItemContainer.Height = 650;
            ApplicationBar = new ApplicationBarEngine().HomeScoreBar();
        }

        #region Navigation and registration


        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Page start and end are reported under the same name, so the analytics service can
            // pair them.
            UmengAnalytics.onPageEnd("ModuleViewPage");
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            UmengAnalytics.onPageStart("ModuleViewPage");
        }
        /// <summary>
        /// Reads the whole reply stream as JSON. A register reply supplies the uid from
        /// results[0].r.uid and the sid from the top level, and the uid is passed to
        /// Helper.SaveDeviceUID. A logon reply only refreshes the sid. Any parse or missing-key
        /// error is swallowed, which leaves the previous uid and sid unchanged.
        /// </summary>
        private void CmsResHelper_HttpLoaderHandler(object sender, Stream aStream, CmsResHelper.TCmsApiType cmsApiType)
        {
            try
            {
                StreamReader aReader = new StreamReader(aStream);
                string result = aReader.ReadToEnd();
                JObject aObj = JObject.Parse(result);
                if (cmsApiType == CmsResHelper.TCmsApiType.EQCResRegister)
                {
                    JArray aResults = aObj["results"] as JArray;
                    JObject aSubResults = aResults[0] as JObject;
                    JObject aRObject = aSubResults["r"] as JObject;
                    CmsCommonParams.KUid = aRObject["uid"].ToString();
                    CmsCommonParams.KSid = aObj["sid"].ToString();
                    Helper.SaveDeviceUID(CmsCommonParams.KUid);
                }
                else if (cmsApiType == CmsResHelper.TCmsApiType.EQCResLogon)
                {
                    CmsCommonParams.KSid = aObj["sid"].ToString();
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region About App

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if(WBHelper.IsLogin())
            {
                TextSinaWeibo.Text = SeldaDex._0.Resources.Strings.StringResources.STRING_MAIN_LOGOUT_WB;
            }
            else
            {
                TextSinaWeibo.Text = SeldaDex._0.Resources.Strings.StringResources.STRING_MAIN_LOGIN_WB;
            }
        }
        /// <summary>
        /// Each selection change starts its own worker. The completion handler reads SelectedIndex
        /// when it runs, not when the change happened.
        /// </summary>
        private void PanoramaSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(_bwSelectedIndex_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_bwSelectedIndex_RunWorkerCompleted);
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Runs after the 500 ms pause. Index 0 is the microblog model, 1 the cartoon model and 2
        /// the topic model. A missing or already-loaded model is skipped, and any other index does
        /// nothing. The cartoon and topic items also turn on their tip after loading.
        /// </summary>
        void _bwSelectedIndex_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            switch (panoramaCtrl.SelectedIndex)
            {
                case 0:
                    {
                        if (_wbViewModel == null) return;
                        if (_wbViewModel.IsDataLoaded) return;
                        _wbViewModel.LoadFirstPage();
                    }
                    break;
                case 1:
                    {
                        if (_cartoonViewModel == null) return;
                        if (_cartoonViewModel.IsDataLoaded) return;
                        _cartoonViewModel.LoadFirstPage();
                        cartoonModuleView.ShowTip();
                    }
                    break;
                case 2:
                    {
                        if (_topicListViewModel == null) return;
                        if (_topicListViewModel.IsDataLoaded) return;
                        _topicListViewModel.LoadFirstPage();
                        TopicView.IsShowTip = true;
                    }
                    break;
            }
        }
        void _bwSelectedIndex_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(500);
        }
        /// <summary>
        /// Runs when the cache deletion finishes. It shows a toast and closes the popup kept in
        /// _clearCacheProgress.
        /// </summary>
        void ClearCacheProgress_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            Helper.ShowToastPrompt("缓存清除成功");
            PopManage.PopClose(_clearCacheProgress);
        }
        /// <summary>
        /// The cartoon cache path loses its last character before deletion. For example, a path of
        /// 10 characters is cut down to its first 9.
        /// </summary>
        void ClearCacheProgress_DoWork(object sender, DoWorkEventArgs e)
        {
            Helper.DeleteDirectory(AppString.KWBCacheRootPath);
            Helper.DeleteDirectory(AppString.KCartoonCacheRootPath.Substring
                (0, AppString.KCartoonCacheRootPath.Length - 1));
            Helper.DeleteDirectory("/Temp/Share");
        }
        void _bwClearCache_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
        /// <summary>
        /// Builds the page state on a worker thread. The microblog model gets a default column that
        /// is not logged in and the 140×196 item style, and it loads its first page right away. The
        /// cartoon model is only created, so it waits for its panorama item to load. The reply
        /// handler is subscribed before any request is sent so that no reply is missed.
        /// </summary>
        void bwLoaded_DoWork(object sender, DoWorkEventArgs e)
        {
            _wbViewModel = new WBStatusModel(wbModelView, ProgressBar);
            _wbViewModel.ItemStyle = EnumLib.TGridItemStyle.EDisplayMode140_196;
            _wbViewModel.wbColumn = new ViewPages.WBModule.ViewModels.WBColumn.Column();
            _wbViewModel.wbColumn.IsLogin = false;
            _wbViewModel.wbColumn.IsDefault = true;
            _wbViewModel.LoadFirstPage();

            _cartoonViewModel = new CartoonListViewModel(cartoonModuleView);

            _cmsResHelper = new CmsResHelper();
            _cmsResHelper.HttpLoaderHandler += new CMSHttpLoaderCompleteEventHandler(
                            CmsResHelper_HttpLoaderHandler);
            // A uid of "-1" triggers a register request; any other value logs in with that uid.
            if (CmsCommonParams.KUid == "-1")
            {
                _cmsResHelper.QCResRegister();
            }
            else
            {
                _cmsResHelper.QCResLogin(CmsCommonParams.KUid);
            }
            // While the ad control is hidden or shown, the pivot stops taking touches; see
            // IsVisible.
            wbModelView.adCtrl.IsVisible += new CustomADCtrl.IsVisibleHandler(IsVisible);

            _topicListViewModel = new TopicListViewModel(TopicView, ProgressBar);
        }

        /// <summary>
        /// A true value re-enables touch on the panorama. A false value disables touch and starts a
        /// worker that sleeps for one second and then calls IsVisible(true), so input stays blocked
        /// for about a second after the ad hides.
        /// </summary>
        private void IsVisible(bool IsVisible)
        {
            panoramaCtrl.IsHitTestVisible = IsVisible;
            if (!IsVisible)
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += new DoWorkEventHandler(bwPanoramaVisible_DoWork);
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwPanoramaVisible_RunWorkerCompleted);
                bw.RunWorkerAsync();
            }
        }

        void bwPanoramaVisible_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsVisible(true);
        }

        void bwPanoramaVisible_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(1000);
        }

        /// <summary>
        /// When logged in, asks for confirmation and, on OK, logs out, shows a toast and switches
        /// the label back to the login text. When logged out, opens the login page instead.
        /// </summary>
        private void GridWeibo_Tap(object sender, GestureEventArgs e)
        {
            if (WBHelper.IsLogin())
            {
                MessageBoxResult mr = System.Windows.MessageBox.Show(SeldaDex._0.Resources.Strings.StringResources.STRING_QUIT_SINA_MSG, "",
                    MessageBoxButton.OKCancel);
                if (mr == MessageBoxResult.OK)
                {
                    UmengAnalytics.onEvent("System_Click_Logout_Sina");
                    WBHelper.Logout();
                    Helper.ShowToastPrompt(SeldaDex._0.Resources.Strings.StringResources.STRING_MAIN_LOGOUT_MSG);
                    TextSinaWeibo.Text = SeldaDex._0.Resources.Strings.StringResources.STRING_MAIN_LOGIN_WB;
                }
            }
            else
            {
                WBHelper.GoLoginPage();
                UmengAnalytics.onEvent("System_Click_Login_Sina");
    
            }
        }

        private void GridCommend_Tap(object sender, GestureEventArgs e)
        {
            UmengAnalytics.onEvent("System_Click_Comment");
            MarketplaceReviewTask marketPlaceReviewTask = new MarketplaceReviewTask();
            marketPlaceReviewTask.Show();
        }

        private void GridAbout_Tap(object sender, GestureEventArgs e)
        {
            UmengAnalytics.onEvent("System_Click_About");
            NavigationService.Navigate(new Uri("/ViewPages/AboutAppPage.xaml", UriKind.Relative));
        }

        private void GridHelp_Tap(object sender, GestureEventArgs e)
        {
            UmengAnalytics.onEvent("System_Click_Help");
            NavigationService.Navigate(new Uri("/ViewPages/IntroducePage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// The loading control runs the deletion through its DoWork and Completed events. Both are
        /// attached before StartLoading is called. The control is stored in a field so that the
        /// completion handler can close it.
        /// </summary>
        private void GridClearCache_Tap(object sender, GestureEventArgs e)
        {
            UmengAnalytics.onEvent("System_Click_Clear_Memory");
            PopupCotainer popUp = new PopupCotainer();
            _clearCacheProgress = new CustomScreenLoadCtrl();
            _clearCacheProgress.Text = "正在清除...";
            _clearCacheProgress.DoWork += new DoWorkEventHandler(ClearCacheProgress_DoWork);
            _clearCacheProgress.Completed += new RunWorkerCompletedEventHandler(ClearCacheProgress_Completed);
            _clearCacheProgress.StartLoading();
            popUp.Show(_clearCacheProgress);
        }


        private void GridApp_Tap(object sender, GestureEventArgs e)
        {
            UmengAnalytics.onEvent("System_Click_Software_Recommend");
            NavigationService.Navigate(new Uri("/ViewPages/SoftWareRecommend.xaml", UriKind.Relative));
        }

        private void Feedback_Tap(object sender, GestureEventArgs e)
        {
            UmengAnalytics.onEvent("System_Click_Feedback");
            NavigationService.Navigate(new Uri("/ViewPages/Feedback.xaml", UriKind.Relative));
        }

        private void OffLine_Tap(object sender, GestureEventArgs e)
        {
            UmengAnalytics.onEvent("System_Click_OffLine");
            NavigationService.Navigate(new Uri("/ViewPages/offline.xaml", UriKind.Relative));
        }
        #endregion
    }
}
