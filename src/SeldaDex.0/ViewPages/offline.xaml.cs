/*
 * Lets the user pick how many items to download for offline use (10, 20 or 50) and starts
 * OffLineControl with that count from the app bar's save button. While a download runs, a loading
 * popup is shown and the button's click handler is detached. DownloadCompleted closes the popup,
 * writes the result text, clears the busy flag and reattaches the handler. The back key is blocked
 * during a busy download and asks whether to cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SeldaDex._0.ViewModels;
using SeldaDex._0.Resources.Strings;
using SeldaDex._0.EngineLib;
using SeldaDex._0.CustomCtrl;

namespace SeldaDex._0.ViewPages
{
    public partial class offline : PhoneApplicationPage
    {
        OffLineControl offlineengine;
        CustomScreenLoadCtrl DownloadTip;
        public offline()
        {
            InitializeComponent();
            BackKeyPress += new EventHandler<System.ComponentModel.CancelEventArgs>(offline_BackKeyPress);
            offlineengine = new OffLineControl();
            // The engine writes its progress into the same text block that DownloadCompleted later
            // sets to the final result.
            offlineengine.StatusMsg = txtCompletedMsg;
            offlineNum.ItemsSource = new int[] { 10, 20, 50 };
            ApplicationBar = new ApplicationBar();
            ApplicationBar.Buttons.Add(SaveButton());
        }
        /// <summary>
        /// 下载按钮
        /// </summary>
        private ApplicationBarIconButton SaveButton()
        {
            var AppBtnSave = new ApplicationBarIconButton(new Uri("/Resources/Images/save.png", UriKind.Relative));
            AppBtnSave.Text = StringResources.STRING_BUTTON_SAVE;
            AppBtnSave.Click += new EventHandler(btnsave_Click);
            return AppBtnSave;
        }
        /// <summary>
        /// 按选择的数量开始下载；下载结束前不再响应点击
        /// </summary>
        void btnsave_Click(object sender, EventArgs e)
        {
            (sender as ApplicationBarIconButton).Click -= new EventHandler(btnsave_Click);
            // The handler has just been detached, so further taps start no second download until
            // DownloadCompleted attaches it again to Buttons[0], the only button added.
            DownloadTip = new CustomScreenLoadCtrl();
            new PopupCotainer().Show(DownloadTip);
            // The callback is set before Start so that the engine already has it whenever the
            // download finishes.
            offlineengine.DownloadCompleted = DownloadCompleted;
            // offlineNum needs a selected item, because SelectedItem is unboxed straight to int.
            offlineengine.Start((int)offlineNum.SelectedItem);
        }
        private void DownloadCompleted(bool Status)
        {
            // Clearing IsBusy here lets the back key leave the page again.
            offlineengine.IsBusy = false;
            PopManage.PopClose(DownloadTip);
            txtCompletedMsg.Text = Status ? "下载成功" : "下载失败";
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Click += new EventHandler(btnsave_Click);
        }
        void offline_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (offlineengine != null && offlineengine.IsBusy)
            {
                // Navigation is cancelled whatever the answer. OK cancels the engine and runs
                // DownloadCompleted(false) to close the popup and restore the button, but the page
                // stays open.
                e.Cancel = true;
                MessageBoxResult result = MessageBox.Show("正在下载，是否退出?", "提示", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    offlineengine.Cancel();
                    DownloadCompleted(false);
                }
            }
        }
    }
}
