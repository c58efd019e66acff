/*
 * Shows images from a weibo or CMS source in a zoom control, with an app bar that switches between
 * Share plus Save and a single Submit button. The "form" query key, read on the first navigation,
 * selects the source; ZoomItemCtrl's LoadNext event then creates a matching loader once and has it
 * append pages to ZoomViewModel. Save runs on a BackgroundWorker, and Share opens ShareCtrl, whose
 * Submit sends the post and whose completion callback restores the UI. Back closes an open share
 * panel first; otherwise it releases the zoom control's images and tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using SeldaDex._0.EngineLib;
using SeldaDex._0.EnumLib;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using SeldaDex._0.PublicInc;
using System.Windows.Media.Animation;
using SeldaDex._0.ViewModels;
using SeldaDex._0.Resources.Strings;
using System.Windows.Threading;
using UmengSDK;
using SeldaDex._0.CustomCtrl;
using System.Windows.Media;
using SeldaDex._0.ViewPages.CMSModule.ViewModels;

namespace SeldaDex._0.ViewPages.CMSModule
{
    public partial class CmsZoomPage : PhoneApplicationPage
    {
        /// <summary>
        /// 加载模型
        /// </summary>
        private LoadNextPageModel LoadModel;
        /// <summary>
        /// 是否来自微博源（否则为CMS源）
        /// </summary>
        private bool IsFromWB;
        /// <summary>
        /// 是否导航过
        /// </summary>
        private bool IsNavigatedTo;
        /// <summary>
        /// 是否点击分享按钮
        /// </summary>
        private bool IsShare;

        public CmsZoomPage()
        {
            // Forces a collection before this page's controls are built.
            System.GC.Collect();
            Helper.WriteLineMemory();
            InitializeComponent();
            Focus();
            // The page starts with the Share and Save bar; ShowShareCtrl later swaps it.
            CreateShareButton();
            // Every LoadNext request from the zoom control goes through ZoomItemCtrl_LoadNext.
            ZoomItemCtrl.LoadNext += new RoutedEventHandler(ZoomItemCtrl_LoadNext);
            this.BackKeyPress += new EventHandler<System.ComponentModel.CancelEventArgs>(CmsZoomPage_BackKeyPress);
            ShareCtrl.HttpCompleteEventHandler += new ShareCompleteEventHandler(ShareCtrl_HttpCompleteEventHandler);
        }

        /// <summary>
        /// 退出页面
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Pairs with the onPageStart call in OnNavigatedTo.
            UmengAnalytics.onPageEnd("CmsZoomPage");
        }

        /// <summary>
        /// 分享到微博的完成回调函数
        /// </summary>
        /// <param name="IsSuccess"></param>
        private void ShareCtrl_HttpCompleteEventHandler(bool IsSuccess)
        {
            // Hides the progress bar that ClickSubmitBtn showed.
            ShowLoading(false);

            WBUserInfo userInfo = null;
            // If no user info has been stored, TryGetValue leaves userInfo null and reading UID
            // throws before the UI is restored.
            IsolatedStorageSettings.ApplicationSettings.TryGetValue<WBUserInfo>(AppSetting.KWbUserInfo, out userInfo);
            Dictionary<string, string> shareinfo = new Dictionary<string, string>();
            shareinfo.Add("uid", userInfo.UID);
            // The stored user's uid is sent with a success or failure event name.
            UmengAnalytics.onEvent(IsSuccess ? "App_Share_Success" : "App_Share_Failure", shareinfo);

            // UI changes are dispatched to the UI thread, since this callback may run on another
            // thread.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                ShareCtrl.IsEnabled = true;
                // Success closes the panel and rebuilds the Share and Save bar; failure re-enables
                // the Submit button, the only button at index 0, and panel input so the user can
                // retry.
                if (IsSuccess)
                {
                    ShowShareCtrl(false);
                }
                else
                {
                    (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = true;
                    ShareCtrl.IsHitTestVisible = true;
                }
            });
        }

        /// <summary>
        /// 退出按键处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CmsZoomPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With the share panel open, Back only closes it and cancels the navigation.
            if (IsShare)
            {
                ShowShareCtrl(false);
                e.Cancel = true;
                return;
            }

            // Clears the zoom control's children, cache, tasks and bindings, then drops the
            // reference; the save and loading code checks for null afterwards.
            if(null != this.ZoomItemCtrl)
            {
                this.ZoomItemCtrl.GridMidFrame.Children.Clear();
                this.ZoomItemCtrl.ImageEngine.ClearAllCache(0);
                this.ZoomItemCtrl.ImageEngine.ClearAllTasks();//清空加载模型中缓存
                this.ZoomItemCtrl.CanvasZoomControl.DataContext = null;
                this.ZoomItemCtrl.FrameGroup.MidFrame = null;

                this.ZoomItemCtrl = null;
            }

            // Collects after the zoom control's references have been released.
            GC.Collect();

        }

        /// <summary>
        /// 导航到本页面
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // OnNavigatedTo also runs when returning to this page, so the query string is read
            // only once; the page-start event pairs every page end.
            UmengAnalytics.onPageStart("CmsZoomPage");
            if (this.IsNavigatedTo)
                return;

            this.IsNavigatedTo = true;

            // "wb" selects the weibo source without scaling and "cms" the CMS source with scaling;
            // a missing key or other value leaves IsFromWB false, so a CMS loader is used later.
            if (NavigationContext.QueryString.ContainsKey("form"))
            {
                switch (NavigationContext.QueryString["form"])
                {
                    case "wb":
                        this.IsFromWB = true;
                        ZoomItemCtrl.IsScale = false;
                        break;
                    case "cms":
                        this.IsFromWB = false;
                        ZoomItemCtrl.IsScale = true;
                        break;
                }
            }

        }      

        /// <summary>
        /// 加载下一组数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ZoomItemCtrl_LoadNext(object sender, EventArgs e)
        {
            // The loader is created on the first request, its type fixed by IsFromWB, and reused
            // for later pages.
            if (null == LoadModel)
            {
                if (this.IsFromWB)
                        LoadModel = new WBLoadNextModel();
                else
                        LoadModel = new CMSLoadNextModel();
            }

            // "sina" is read on every request; Convert.ToBoolean accepts "true" or "false" in any
            // case and throws FormatException for other text.
            if (NavigationContext.QueryString.ContainsKey("sina"))
                LoadModel.IsSina =Convert.ToBoolean(NavigationContext.QueryString["sina"]);
            // The target list is set on every call before the next page is requested.
            this.LoadModel.ListControl = ZoomItemCtrl.ZoomViewModel;
            this.LoadModel.LoadNextPage();
        }

        /// <summary>
        /// 信息操作
        /// </summary>
        /// <param name="strMsg"></param>
        private void HandleMessage(String strMsg)
        {
            Helper.ShowToastPrompt(strMsg);
        }

        /// <summary>
        /// 生成分享按钮
        /// </summary>
        private void CreateShareButton()
        {
            // Each call replaces the page's bar, with Share at index 0 and Save at index 1;
            // EnabledBar depends on this order.
            ApplicationBar bar = new ApplicationBar();
            bar.IsMenuEnabled = true;
            bar.IsVisible = true;
            this.ApplicationBar = bar;
            bar.Buttons.Add(ShareButton());
            bar.Buttons.Add(SaveButton());
        }

        /// <summary>
        /// 生成提交按钮
        /// </summary>
        private void CreateSubmitButton()
        {
            // The Submit bar holds one button at index 0, which the failed-share path re-enables.
            ApplicationBar bar = new ApplicationBar();
            bar.IsMenuEnabled = true;
            bar.IsVisible = true;
            this.ApplicationBar = bar;
            bar.Buttons.Add(SubmitButton());
        }

        /// <summary>
        /// 提交按钮
        /// </summary>
        /// <returns></returns>
        private ApplicationBarIconButton SubmitButton()
        {
            var AppBtnSubmit = new ApplicationBarIconButton(new Uri("/Resources/Images/check_menubar.png", UriKind.Relative));
            AppBtnSubmit.Text = StringResources.STRIMG_ZOOMEPAGE_SUBMIT;
            AppBtnSubmit.Click += new EventHandler(ClickSubmitBtn);
            return AppBtnSubmit;
        }

        /// <summary>
        /// 分享按钮
        /// </summary>
        /// <returns></returns>
        private ApplicationBarIconButton ShareButton()
        {
            var AppBtnShare = new ApplicationBarIconButton(new Uri("/Resources/Images/shar.png", UriKind.Relative));
            AppBtnShare.Text = StringResources.STRING_BUTTON_SHARE;
            AppBtnShare.Click += new EventHandler(ClickShareBtn);
            return AppBtnShare;
        }

        /// <summary>
        /// 保存按钮
        /// </summary>
        /// <returns></returns>
        private ApplicationBarIconButton SaveButton()
        {
            var AppBtnSave = new ApplicationBarIconButton(new Uri("/Resources/Images/save.png", UriKind.Relative));
            AppBtnSave.Text = StringResources.STRING_BUTTON_SAVE;
            AppBtnSave.Click += new EventHandler(btnsave_Click);
            return AppBtnSave;
        }

        #region 图片保存

        /// <summary>
        /// The Click handler is detached until the save finishes, so repeated taps cannot start
        /// overlapping saves; the finally block reattaches it to the tapped button.
        /// </summary>
        private void btnsave_Click(object sender, EventArgs e)
        {
            (sender as ApplicationBarIconButton).Click -= new EventHandler(btnsave_Click);
            // The tapped button is passed as the worker argument so that the finally block can
            // reattach the handler to that same button.
            var bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bwSave_DoWork);
            bw.RunWorkerAsync(sender);
        }

        /// <summary>
        /// 开启后台线程保存，防止ui线程阻塞
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bwSave_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // An image that is not decoded yet is not saved; the bar is re-enabled and nothing
                // else happens.
                if (!ZoomItemCtrl.IsDecode)
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        EnabledBar(true);
                    });
                    return;
                }
                // Saves the currently shown item; a false result shows a save-failed toast.
                if (!Helper.SavePicture(ZoomItemCtrl.ZoomViewModel[ZoomItemCtrl.CurItemIndex]))
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        EnabledBar(true);
                    });
                    Helper.ShowToastPrompt(StringResources.STRING_ZOOMPAGE_BUTTON_SAVE_MSG + StringResources.STRING_SHARE_WEIBO_NO);
                    return;
                }
                UmengAnalytics.onEvent("App_Click_Save_Success");
            }
            catch (Exception ex)
            {
                UmengAnalytics.reportError("Save_Error:" + ex.Message);
                Dispatcher.BeginInvoke(() =>
                {
                    EnabledBar(true);
                });
                // Messages containing this text get the same save-failed toast as a false result;
                // any other message is shown as it is.
                if (ex.Message.Contains("ream"))
                {
                    Helper.ShowToastPrompt(StringResources.STRING_ZOOMPAGE_BUTTON_SAVE_MSG + StringResources.STRING_SHARE_WEIBO_NO);
                }
                else Helper.ShowToastPrompt(ex.Message);
                return;
            }
            finally
            {
                // Runs on every exit path, including the early returns, and reattaches the handler
                // to the tapped Save button; a bar rebuilt meanwhile has its own Save handler.
                Dispatcher.BeginInvoke(() =>
                {
                    (e.Argument as ApplicationBarIconButton).Click += new EventHandler(btnsave_Click);
                });
            }
            // Reached only on a successful save: shows a copy of the current picture and plays the
            // save animation over it, unless Back has released the zoom control meanwhile.
            Dispatcher.BeginInvoke(() =>
            {
                if (null == ZoomItemCtrl) return;
                // Builds the image from the current item's bitmap and size and shows it on the
                // canvas that the save animation plays over.
                ZoomItemCtrl.CanvasZoomControl.ImageSource = Helper.GetFirst(ZoomItemCtrl.ZoomViewModel[ZoomItemCtrl.CurItemIndex].OrignBitmap,
                    ZoomItemCtrl.ZoomViewModel[ZoomItemCtrl.CurItemIndex].ImageWidth, ZoomItemCtrl.ZoomViewModel[ZoomItemCtrl.CurItemIndex].ImageHeight);
                ZoomItemCtrl.CanvasZoomControl.Visibility = Visibility.Visible;
                Storyboard storyboard = DAHelper.SaveStoryboard(ZoomItemCtrl.CanvasZoomControl.transform, ZoomItemCtrl.CanvasZoomControl);
                storyboard.Begin();
                // storyboard_Completed hides the canvas again and resets its Opacity to 1 after
                // the animation.
                storyboard.Completed += new EventHandler(storyboard_Completed);
            });
        }
        void storyboard_Completed(object sender, EventArgs e)
        {
            // Back may have released the zoom control while the animation ran.
            if (null == ZoomItemCtrl) return;
            ZoomItemCtrl.CanvasZoomControl.Visibility = Visibility.Collapsed;
            ZoomItemCtrl.CanvasZoomControl.Opacity=1;
        }
        #endregion

        /// <summary>
        /// 设置图片工具栏按钮状态
        /// </summary>
        /// <param name="isEnabled"></param>
        private void EnabledBar(bool isEnabled)
        {
            // The one-button Submit bar of an open share panel is left as it is.
            if (ApplicationBar.Buttons.Count < 2) return;
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = isEnabled;
            (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = isEnabled;
        }

        /// <summary>
        /// 是否显示分享界面
        /// </summary>
        /// <param name="IsShow"></param>
        private void ShowShareCtrl(bool IsShow)
        {
            // Showing enables the text box, opens the panel and swaps in the Submit bar; hiding
            // reverses this and rebuilds the Share and Save bar. IsShare records the result so
            // Back can close the panel.
            if (IsShow)
            {
                this.ShareCtrl.txtShareContent.IsEnabled = true;
                this.ShareCtrl.Show();
                if (null != this.ZoomItemCtrl)
                {
                    this.ZoomItemCtrl.CtrlEnabled = true;
                }
                CreateSubmitButton(); 
                ShareCtrl.IsHitTestVisible = true;
            }
            else
            {
                ShareCtrl.IsHitTestVisible = true;
                if (null != this.ZoomItemCtrl)
                {
                    this.ZoomItemCtrl.CtrlEnabled = false;
                }
                this.ShareCtrl.Hidden();
                CreateShareButton();
            }

            this.IsShare = IsShow;
        }

        /// <summary>
        /// 显示LOADING
        /// </summary>
        /// <param name="IsShow"></param>
        private void ShowLoading(bool IsShow)
        {
            // Does nothing once the zoom control is released; the change is dispatched, so it may
            // be called from any thread.
            if (null != this.ZoomItemCtrl)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    this.ZoomItemCtrl.ProgressBar.Visibility = IsShow ? Visibility.Visible : Visibility.Collapsed;
                    this.ZoomItemCtrl.ProgressBar.IsIndeterminate = IsShow;
                });
            }
        }

        /// <summary>
        /// 点击提交按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ex"></param>
        void ClickSubmitBtn(object sender, EventArgs ex)
        {
            (sender as ApplicationBarIconButton).IsEnabled = false;
            // Submit stays disabled while sending and is re-enabled only by a failed share
            // callback; focus leaves the text box, and the current item becomes the share model.
            this.Focus();
            ShowLoading(true);
            this.ShareCtrl.ShareModel = this.ZoomItemCtrl.ZoomViewModel[ZoomItemCtrl.CurItemIndex];
            this.ShareCtrl.Share();
            this.ShareCtrl.IsHitTestVisible = false;
        }

        /// <summary>
        /// 点击分享按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ex"></param>
        void ClickShareBtn(object sender, EventArgs ex)
        {
            // Sharing, like saving, opens only once the current image has been decoded.
            if(!this.ZoomItemCtrl.IsDecode)
            {
                return;
            }
            ShowShareCtrl(true);
        }
    }
}
