// Stand-in of the Weibo SDK sign-in page: signs in with the password grant and reports as the SDK page did.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace WeiboSdk.PageViews
{
    public partial class AuthenticationView : PhoneApplicationPage
    {
        public static OAuth2LoginBack OAuth2VerifyCompleted;
        public static EventHandler OBrowserCancelled;
        bool busy, done, left;

        public AuthenticationView()
        {
            InitializeComponent();
            BackKeyPress += AuthenticationView_BackKeyPress;
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (busy || done) return;
            busy = true;
            txtError.Text = "";
            ClientOAuth.GetAccessToken(txtUser.Text, txtPassword.Text, (ok, err, res) =>
            {
                busy = false;
                if (!ok)
                {
                    txtError.Text = "登录失败: " + err.errCode + (err.specificCode == "" ? "" : " " + err.specificCode) + (err.errMessage == "" ? "" : " " + err.errMessage);
                    if (OAuth2VerifyCompleted != null) OAuth2VerifyCompleted(false, err, null);
                    return;
                }
                done = true;
                if (OAuth2VerifyCompleted != null) OAuth2VerifyCompleted(true, err, res);
                // The caller may already have gone back from its callback; leave only if it did not.
                Dispatcher.BeginInvoke(() => { if (!left && NavigationService.CanGoBack) NavigationService.GoBack(); });
            });
        }

        // Back without a sign-in is a cancel: the caller's OBrowserCancelled handler leaves the page.
        private void AuthenticationView_BackKeyPress(object sender, CancelEventArgs e)
        {
            if (done || OBrowserCancelled == null) return;
            done = true;
            e.Cancel = true;
            OBrowserCancelled(this, EventArgs.Empty);
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            left = true;
            base.OnNavigatingFrom(e);
        }
    }
}
