/*
 * Page that sends the user's feedback text as a Sina Weibo post. The button handler checks the
 * stored Weibo login, checks that the text is non-empty and within MaxLength, and logs an
 * analytics event. It then shares the text with the stored access token and locks the page behind
 * a progress bar. sina_RequestComplete unlocks the page and then, depending on the result, goes
 * back with a success toast, shows a network or failure toast, or offers to log in again.
 */
using System;
using System.Windows;
using SeldaDex._0.PublicInc;
using SeldaDex._0.EngineLib;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using WeiboSdk;
using QCSinaHelper;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using SeldaDex._0.Resources.Strings;

namespace SeldaDex._0.ViewPages
{
    public partial class Feedback : PhoneApplicationPage
    {
        public Feedback()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 新浪微博请求回调
        /// </summary>
        /// <param name="response"></param>
        private void sina_RequestComplete(SdkResponse response)
        {
            // Undoes the page lock and progress bar set in ApplicationBarIconButton_Click,
            // whatever the result.
            Dispatcher.BeginInvoke(() =>
            {
                this.IsHitTestVisible = true;
                ProgressBar.Visibility = Visibility.Collapsed;
                ProgressBar.IsIndeterminate = false;
            });

            switch (response.errCode)
            {
                case SdkErrCode.SUCCESS:      // 成功
                    #region
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                        }
                    });

                    Helper.ShowToastPrompt(StringResources.STRING_FEEDBACK_SUCCESS);
                  
                    #endregion
                    return;
                case SdkErrCode.NET_UNUSUAL:        // 网络问题
                    #region
                    Helper.ShowToastPrompt(StringResources.STRING_NETWORK_ERROR_MSG);
                    
                    #endregion
                    return;
                // Token-expiry test: a comma is prepended to the code list and IndexOf must be
                // greater than 0. For example, list "A,B" becomes ",A,B", and code "B" is found at
                // 3. The match is by substring, and an empty specificCode returns 0, so it falls
                // through to the failure toast.
                default:
                    // 如果token过期
                    if (("," + AppString.KWBLoginTimeOutCode).IndexOf(response.specificCode) > 0)
                    {
                        // The prompt and the login page need the UI thread, like the changes above.
                        Dispatcher.BeginInvoke(() =>
                        {
                            MessageBoxResult result = MessageBox.Show(StringResources.STRING_LOGIN_TIMEOUT, StringResources.STRING_LOGON_WB_RES, MessageBoxButton.OKCancel);
                            // OK opens the Weibo login page; Cancel just leaves this page as it
                            // is.
                            if (result == MessageBoxResult.OK)
                            {
                                WBHelper.GoLoginPage();
                            } 
                        });
                    }
                    else
                    {
                        // 反馈失败
                        Helper.ShowToastPrompt(StringResources.STRING_FEEDBACK_FAILURE);
                    }

                    return;
            }
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            WBUserInfo userInfo = null;
            // Reads the Weibo user info saved under KWbUserInfo.
            IsolatedStorageSettings.ApplicationSettings.TryGetValue<WBUserInfo>(AppSetting.KWbUserInfo, out userInfo);

            // Without authorization, the user is offered the login page and nothing is sent.
            if (!userInfo.IsAuthorized)
            {
                MessageBoxResult result = MessageBox.Show(StringResources.STRING_LOGIN_TIP_MSG, StringResources.STRING_LOGON_WB_RES, MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    WBHelper.GoLoginPage();
                }

                return;
            }

            if (String.IsNullOrEmpty(FeedbackCtrl.Text))
            {
                Helper.ShowToastPrompt(StringResources.STRING_FEEDBACK_NULL);
                return;
            }

            // Text longer than the box's MaxLength is refused with a toast instead of being
            // posted.
            if (FeedbackCtrl.MaxLength < FeedbackCtrl.Text.Length)
            {
                Helper.ShowToastPrompt(StringResources.STRING_SHARE_WEIBO_TEXT);
                return;
            }
           

            // If the text equals the feedback placeholder string, empty content is sent. Otherwise
            // the screen name is prefixed with a space, e.g. "name hello".
            string text = FeedbackCtrl.Text == StringResources.STRING_WEIBO_FEEDBACK ? "" : WBHelper.KWBScreenName + " " + FeedbackCtrl.Text;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("content", text);
            // The content is recorded as an analytics event before the share request is made.
            UmengSDK.UmengAnalytics.onEvent("System_Click_Feedback_Content", dic);
            SinaWeibo sina = new SinaWeibo();
            sina.Access_Token = userInfo.access_Token;
            // The callback is attached before Share so the response is not missed.
            sina.RequestComplete += new SinaWeibo.RequestCompleteEventHandler(sina_RequestComplete);
            sina.Share(text);
            // Input stays blocked until sina_RequestComplete re-enables the page.
            this.IsHitTestVisible = false;
            ProgressBar.Visibility = Visibility.Visible;
            ProgressBar.IsIndeterminate = true;
        }
    }
}
