/*
 * Downloads a batch of posts and their images for offline reading while keeping the screen from
 * locking. Start asks a WBStatusModel for the list, and the model answers through RequestComplete.
 * That method saves the raw JSON and queues a thumbnail and an original download for each item on
 * an ImageLoader. Progress is written to StatusMsg, and DownloadCompleted is finally called on the
 * UI thread with true for success or false for failure. Cancel stops the loader and clears the
 * callback so that results queued earlier are not delivered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SeldaDex._0.EngineLib;
using SeldaDex._0.ViewPages.WBModule.ViewModels;
using SeldaDex._0.PublicInc;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using SeldaDex._0.EnumLib;
using Microsoft.Phone.Shell;
using SeldaDex._0.Resources.Strings;

namespace SeldaDex._0.ViewModels
{
    public class OffLineControl
    {
        /// <summary>
        /// Created on the first Start and reused afterwards, so RequestComplete is subscribed only
        /// once.
        /// </summary>
        public WBStatusModel DownloadEngine; //用户获取服务端图片地址消息
        public bool IsBusy {get;set;} //标记是否正在下载
        public TextBlock StatusMsg { get; set; } //状态

        public DownloadCompletedEventHandle DownloadCompleted; //下载完成后的回调
        private ImageLoader ImageDownloadEngine; //图片下载类
        /// <summary>
        /// Download count passed to Start; DownloadProgressChanged uses it as the total.
        /// </summary>
        private int IDownloadNum;//需要下载的图片数

        /// <summary>
        /// Re-enables idle detection, which Start turned off. Clearing DownloadCompleted here is
        /// what the UI-thread re-checks in DownloadError and ImageDownloadEngine_DownloadCompleted
        /// rely on.
        /// </summary>
        public void Cancel()
        {
            //停止图片下载
            if (ImageDownloadEngine != null)
            {
                ImageDownloadEngine.CancelAsync();
                ImageDownloadEngine.ClearAllTasks();
            }
            DownloadCompleted = null;
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
        }


        /// <summary>
        /// StatusMsg must be set before calling this method. A null value throws, and the catch
        /// reports it through DownloadError.
        /// </summary>
        public void Start(int downloadnum)
        {
            try
            {
                //判断当前网络状态
                if (Helper.NetworkStates == TNetworkStates.TNone)
                {
                    Helper.ShowToastPrompt(StringResources.STRING_NETWORK_ERROR_MSG);
                    PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                    //回调失败事件
                    if (DownloadCompleted != null)
                        Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            DownloadCompleted(false);
                        }));
                    // Returns before IsBusy is set, so a late RequestComplete would be ignored.
                    return;
                }


                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;//设置锁屏不启用
                 IDownloadNum = downloadnum;
                IsBusy = true;//设置正在下载中
                StatusMsg.Text = "正在请求数据...";

                // Built the first time only, with a default column that needs no login.
                if (DownloadEngine == null)
                {
                    DownloadEngine = new WBStatusModel();
                    DownloadEngine.wbColumn = new ViewPages.WBModule.ViewModels.WBColumn.Column()
                    {
                        IsLogin = false,
                        IsDefault = true
                    };
                    DownloadEngine.RequestComplete += new RequestEventHandler(RequestComplete);
                }
                // Count is updated on every run, so a reused model requests the new batch size.
                DownloadEngine.Count = downloadnum;
                DownloadEngine.LoadFirstPage();
            }
            catch (Exception ex)
            {
                DownloadError(ex);
            }
        }

        /// <summary>
        /// Can be called with null when the server answered but not with "ok". The error toast is
        /// shown even when no callback is set.
        /// </summary>
        public void DownloadError(Exception e)
        {
            
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;//设置锁屏启用
            //回调失败事件；取消可能发生在排队之后，所以在UI线程上再检查一次
            if (DownloadCompleted != null)
                Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (DownloadCompleted != null)
                        DownloadCompleted(false);
                }));
            Helper.ShowToastPrompt("下载过程中出现错误，请重试！");

        }


        /// <summary>
        /// Only a status of "ok" proceeds, and only while not cancelled; any other status, or no
        /// answer (null), reports failure unless cancelled. The raw JSON is saved before image
        /// downloads so the list is there for offline viewing.
        /// </summary>
        public void RequestComplete(JObject jobject)
        {
            try
            {
                if ((jobject["status"] ).ToString() == "ok" && IsBusy)
                {
                    //保存到文件
                    string saveJson = jobject.ToString();
                    Helper.SaveSetting(AppString.KWBOffLineFileCfg, saveJson);
                   
                    //开启图片下载
                    Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        StatusMsg.Text = "开始下载图片...";
                    }));

                    // A new loader is made for each request, and Cancel only stops the most recent
                    // one.
                    ImageDownloadEngine = new ImageLoader();
                    // Images are stored without being decoded, since they are only cached for
                    // later viewing.
                    ImageDownloadEngine.IsDecode = false;//设置不解码
                    ImageDownloadEngine.DownloadProgressChanged += new DownloadProgressChangedEventHandle(DownloadProgressChanged);

                    ImageDownloadEngine.DownloadCompleted += new EventHandler(ImageDownloadEngine_DownloadCompleted);
                    //下载所有图片
                    JArray files = jobject["data"] as JArray;
                    for (int i = 0; i < files.Count; i++)
                    {
                        WBStatus status = new WBStatus();
                        // The filter flag picks which JSON shape to read: the server's
                        // "furl"/"surl" fields or the captured "murl" field.
                        if (FilterHelper.IsFilter)
                            WBHelper.SetStatusServer(ref status, files[i], "");
                        else
                            WBHelper.SetCaptureStatus(ref status, files[i], "");

                        // Two tasks are queued per post, the thumbnail first and then the
                        // original, both with the same status object.
                        ImageDownloadEngine.AddDecodeTask(status, TaskEntry.TDecodeMode.EThumnailMode);//下载缩略图

                        ImageDownloadEngine.AddDecodeTask(status, TaskEntry.TDecodeMode.EOrignMode);//下载原图

                    }

                    ImageDownloadEngine.DownLoadAsync();
                }
                else if (IsBusy)
                {
                    // Failure is reported only while a download is marked running.
                    DownloadError(null);
                }
            }
            catch (Exception e)
            {
                DownloadError(e);
            }
        }


        /// <summary>
        /// Progress is raised by the loader and written to StatusMsg on the UI thread.
        /// </summary>
        private void DownloadProgressChanged(int num)
        {
            Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Shows IDownloadNum minus num as the current image. For example, with a total of
                // 20 and num 15, the text reads image 5 of 20.
                StatusMsg.Text = string.Format("正在下载第{0}张，共{1}张...", IDownloadNum - num, IDownloadNum);
            }));
        }

        /// <summary>
        /// Runs when the loader finishes. It restores idle detection and reports success through
        /// the dispatcher, and any exception is ignored.
        /// </summary>
        private void ImageDownloadEngine_DownloadCompleted(object sender, EventArgs e)
        {
            try
            {
                //设置锁屏启用
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;

                //回调成功事件；取消可能发生在排队之后，所以在UI线程上再检查一次
                if (DownloadCompleted != null)
                    Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (DownloadCompleted != null)
                            DownloadCompleted(true);
                    }));
            }
            catch (Exception)
            {


            }
        }
    }
}
