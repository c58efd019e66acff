/*
 * Shows a panel that posts the user's text and the image of the bound item to Sina Weibo, and
 * slides it in and out by animating Canvas.Top. Share first reads the stored Weibo user info and
 * checks that the user is signed in and the session is current. It then checks the text. If any
 * check fails, it raises HttpCompleteEventHandler with false and stops. If all pass, it hands the
 * trimmed text to a BackgroundWorker. The worker gives a shared SinaWeibo client the stored token,
 * builds the image path from ShareModel and sends the post. _Sina_RequestComplete turns the
 * response code into a toast and raises the event, with true only on success.
 */
using Microsoft.Phone.Controls;
using QCSinaHelper;
using SeldaDex._0.Resources.Strings;
using SeldaDex._0.PublicInc;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using SeldaDex._0.ViewModels;
using System.IO;
using SeldaDex._0.EngineLib;
using System.ComponentModel;
using WeiboSdk;
using SeldaDex._0.InterFace;
using SeldaDex._0.ViewPages.WBModule.ViewModels;

namespace SeldaDex._0.CustomCtrl
{
    public partial class CustomShareCtrl : UserControl
    {
        /// <summary>
        /// Passed to DAHelper.Create by both Show and Hidden, so the two slides are built with the
        /// same value.
        /// </summary>
        double dTime = 0.3;
        /// <summary>
        /// Raised with false by every early exit in Share and by every response except SUCCESS, and
        /// with true only in the SUCCESS case.
        /// </summary>
        public event ShareCompleteEventHandler HttpCompleteEventHandler;
        /// <summary>
        /// Must be set before Share, because the worker casts it to IWebResTask and reads its cache
        /// path and image name.
        /// </summary>
        public ItemViewModel ShareModel { get; set; }
        public CustomShareCtrl()
        {
            InitializeComponent();
        }
        public void Share()
        {
            WBUserInfo info = null;
            IsolatedStorageSettings.ApplicationSettings.TryGetValue<WBUserInfo>(AppSetting.KWbUserInfo, out info);
            string strMSG = "";
            // The login tip wins when the user is not authorized, even if the session has also
            // timed out; strMSG stays empty only when neither condition holds, and only then does
            // the share go on.
            if (!info.IsAuthorized)
                strMSG = StringResources.STRING_LOGIN_TIP_MSG;
            else if (info.IsTimeOut)
                strMSG = StringResources.STRING_LOGIN_TIMEOUT;
            if (strMSG != "")
            {
                MessageBoxResult result = MessageBox.Show(strMSG, StringResources.STRING_LOGON_WB_RES, MessageBoxButton.OKCancel);
                // Both answers raise the completion event with false and then return. OK also
                // opens the login page, so the share is not retried after signing in.
                if (result == MessageBoxResult.OK)
                {
                    if (HttpCompleteEventHandler != null)
                        HttpCompleteEventHandler(false);
                    WBHelper.GoLoginPage();
                }
                else
                {
                    if (HttpCompleteEventHandler != null)
                        HttpCompleteEventHandler(false);
                }
                return;
            }
            string strmsg = "";
            // The text is trimmed before the checks, so text made only of whitespace counts as
            // empty and padding does not count toward the length.
            string strctx = txtShareContent.Text.Trim();
            // This limit is the text box's MaxLength, applied to the trimmed text, while the
            // counter in txtShareContent_TextChanged uses WBHelper.KWBTextMaxLength on the
            // untrimmed text.
            if (strctx.Length > txtShareContent.MaxLength)
                strmsg = StringResources.STRING_SHARE_WEIBO_TEXT;
            else if (strctx == "")
                strmsg = StringResources.STRING_SHARE_WEIBO_TEXT_NULL;
            if (strmsg != "")
            {
                Helper.ShowToastPrompt(strmsg);
                if (HttpCompleteEventHandler != null)
                    HttpCompleteEventHandler(false);
                return;
            }
            BackgroundWorker _bw = new BackgroundWorker();
            _bw.DoWork += new DoWorkEventHandler(_bwShare_DoWork);
            _bw.WorkerSupportsCancellation = true;
            // The trimmed text travels to _bwShare_DoWork as e.Argument, so the worker never
            // touches the text box.
            _bw.RunWorkerAsync(strctx);
        }

        private SinaWeibo _Sina;

        void _bwShare_DoWork(object sender, DoWorkEventArgs e)
        {
            WBUserInfo info = null;
            IsolatedStorageSettings.ApplicationSettings.TryGetValue<WBUserInfo>(AppSetting.KWbUserInfo, out info);
            // The client is built once with a single completion subscription; it is given the
            // stored access token on every call, so a new sign-in is used at once.
            if (_Sina == null)
            {
                _Sina = new SinaWeibo();
                _Sina.RequestComplete += new SinaWeibo.RequestCompleteEventHandler(_Sina_RequestComplete);
            }
            _Sina.Access_Token = info.access_Token;

            string text = e.Argument.ToString();
            IWebResTask iTask = ShareModel as IWebResTask;
            // A WBStatus item names its image by its StatusId plus ".jpg", so status 123 under
            // cache path "cache/wb" gives "cache/wb/123.jpg". Other items use ImageName.
            // Backslashes from Path.Combine are changed to forward slashes.
            string imgFullFile = System.IO.Path.Combine(iTask.OriginlCachePath, (iTask is WBStatus) ? ((WBStatus)iTask).StatusId + ".jpg" : iTask.ImageName).Replace('\\', '/');

            // The text goes through WBHelper.StatusConvert before it is sent. The result comes
            // back in _Sina_RequestComplete, not here.
            _Sina.Share(WBHelper.StatusConvert(text), imgFullFile);
        }

        /// <summary>
        /// Every branch raises the completion event once, a login-timeout code after the user has
        /// answered the prompt on the UI thread.
        /// </summary>
        void _Sina_RequestComplete(SdkResponse response)
        {
            switch (response.errCode)
            {
                case SdkErrCode.NET_UNUSUAL://发送失败
                    Helper.ShowToastPrompt(StringResources.STRING_NETWORK_ERROR_MSG);
                    if (HttpCompleteEventHandler != null)
                        HttpCompleteEventHandler(false);
                    break;
                // The comma added in front puts index 0 on that comma, so any occurrence of
                // specificCode inside KWBLoginTimeOutCode returns at least 1. The test is a
                // substring search over the whole list string.
                case SdkErrCode.SERVER_ERR://返回错误提示
                    //如果请查code在AppString.KWBLoginTimeOutCode中有则弹出登录框  重写微博登录
                    if (("," + AppString.KWBLoginTimeOutCode).IndexOf(response.specificCode) > 0)
                    {
                        // Unlike the prompt in Share, the completion event is raised before the
                        // answer is checked, so it fires the same way for OK and for Cancel.
                        Dispatcher.BeginInvoke(() =>
                        {
                            MessageBoxResult result = MessageBox.Show(StringResources.STRING_LOGIN_TIMEOUT, StringResources.STRING_LOGON_WB_RES, MessageBoxButton.OKCancel);
                            if (HttpCompleteEventHandler != null)
                                HttpCompleteEventHandler(false);
                            if (result == MessageBoxResult.OK)
                            {
                                WBHelper.GoLoginPage();
                            }
                        });
                    }
                    else
                    {
                        // Helper.WBErrorMessage maps the server's code to text. A null or empty
                        // result falls back to the generic share-failure message.
                        string message = Helper.WBErrorMessage(response.specificCode);
                        if (!string.IsNullOrEmpty(message))
                            Helper.ShowToastPrompt(message);
                        else
                            Helper.ShowToastPrompt(StringResources.STRING_SHARE_FAILURE);
                        if (HttpCompleteEventHandler != null)
                            HttpCompleteEventHandler(false);
                    }
                    break;
                case SdkErrCode.SUCCESS://发送成功
                    Helper.ShowToastPrompt(StringResources.STRING_BUTTON_SHARE + StringResources.STRING_SHARE_WEIBO_OK);
                    if (HttpCompleteEventHandler != null)
                        HttpCompleteEventHandler(true);
                    break;
                case SdkErrCode.TIMEOUT:
                    Helper.ShowToastPrompt(StringResources.STRING_TIMEOUT);
                    if (HttpCompleteEventHandler != null)
                        HttpCompleteEventHandler(false);
                    break;
                default:
                    Helper.ShowToastPrompt(StringResources.STRING_SHARE_FAILURE);
                    if (HttpCompleteEventHandler != null)
                        HttpCompleteEventHandler(false);
                    break;
            }
        }

        private void txtShareContent_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting everything on focus lets the first keystroke replace the default message
            // that Show puts in the box.
            txtShareContent.SelectAll();
        }
        /// <summary>
        /// Show re-enables the text box, which Hidden disables once its slide ends, resets the text
        /// to the default message and slides the control to a top of 530.
        /// </summary>
        public void Show()
        {
            txtShareContent.IsEnabled = true;
            txtShareContent.Text = StringResources.STRING_SHARE_DEFAULT_MSG;
            Storyboard sb = new Storyboard();
            DoubleAnimation da = DAHelper.Create(this, dTime, 530, new PropertyPath(Canvas.TopProperty));
            sb.Children.Add(da);
            sb.Begin();
        }
        public void Hidden()
        {
            Storyboard sb = new Storyboard();
            DoubleAnimation da = DAHelper.Create(this, dTime, 800, new PropertyPath(Canvas.TopProperty));
            sb.Children.Add(da);
            sb.Begin();
            // Each call builds a new storyboard that slides to a top of 800. The Completed handler
            // then disables the text box, so a hidden panel cannot keep focus or take typing.
            sb.Completed += new EventHandler(sbShare_Completed);
        }

        void sbShare_Completed(object sender, EventArgs e)
        {

            txtShareContent.IsEnabled = false;

        }

        private void txtShareContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            int length = txtShareContent.Text.Length;
            // The counter shows the characters left against WBHelper.KWBTextMaxLength and goes
            // negative once the text is too long: with a limit of 140 and 150 characters typed, it
            // shows -10.
            length = WBHelper.KWBTextMaxLength - length;
            lableSize.Text = length.ToString();
        }
    }
}
