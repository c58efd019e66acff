/*
 * Loads the image data for a single IDecodeTask, thumbnail or original depending on TDecodeMode,
 * on a BackgroundWorker, and reports the stream back through events. Mobile and storage tasks are
 * read directly. Web tasks are read from the local cache when present, or else fetched with a
 * WebClient whose completion caches the bytes and then reports them. Results are marshalled to the
 * UI thread with the dispatcher, and the paths that finish set the task's IsDecoded or IsODecoded
 * flag, which StartTask checks so an entry is not run twice. A consumer subscribes to
 * ImageDecodeHandle for streams or to ImageDownloadHandle for a plain success signal.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Threading;
using System.Windows;
using System.IO;
using SeldaDex._0.InterFace;
using SeldaDex._0.PublicInc;
using SeldaDex._0.ViewPages.WBModule.ViewModels;
using SeldaDex._0.ViewModels;

namespace SeldaDex._0.EngineLib
{
    /// <summary>
    /// 图片解码任务节点
    /// </summary>
    public class TaskEntry
    {
        /// <summary>
        /// This is how many milliseconds the worker sleeps after queuing a result onto the UI
        /// thread; the cached web path sleeps five times this, 100 ms. While the worker sleeps it
        /// stays busy, so IsTaskRunning still reports true.
        /// </summary>
        public static readonly int KUIThreadRunTimeout = 20;

        /// <summary>
        /// The mode picks the source (thumbnail or full image, thumbnail or original URL, and which
        /// cache folder) and the flag that records completion: IsDecoded for thumbnails, IsODecoded
        /// for originals.
        /// </summary>
        public enum TDecodeMode
        {
            EThumnailMode,
            EOrignMode
        }

        /// <summary>
        /// 解码模式
        /// </summary>
        public TDecodeMode DecodeMode { get; private set; }
        /// <summary>
        /// 解码任务
        /// </summary>
        public IDecodeTask DecodeTask { get; private set; }

        /// <summary>
        /// 解码事件
        /// </summary>
        public event ImageDecodeCompleteEventHandler ImageDecodeHandle;
        /// <summary>
        /// 下载事件
        /// </summary>
        public event ImageDownloadCompleteEventHandler ImageDownloadHandle;

        /// <summary>
        /// Both fields are null until the first StartTask, so CancelTask and IsTaskRunning fall
        /// into their catch blocks before then, and IsTaskRunning returns false.
        /// </summary>
        BackgroundWorker _imageDecodeThread;
        WebClient _imageDownloadThread;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="task">解码任务</param>
        /// <param name="mode">解码模式</param>
        public TaskEntry(IDecodeTask task, TDecodeMode mode)
        {
            DecodeMode = mode;
            DecodeTask = task;
        }

        /// <summary>
        /// 开始解码和下载
        /// </summary>
        public void StartTask()
        {
            if (
                (DecodeTask.IsDecoded && (DecodeMode == TDecodeMode.EThumnailMode)) ||
                (DecodeTask.IsODecoded && (DecodeMode == TDecodeMode.EOrignMode))
               ) return;
            CancelTask();
            // The worker and WebClient are created lazily and reused by later StartTask calls on
            // this entry; one still busy with cancelled work cannot start again until that work
            // ends, so it is replaced.
            if (_imageDecodeThread == null || _imageDecodeThread.IsBusy)
            {
                _imageDecodeThread = new BackgroundWorker();
                _imageDecodeThread.WorkerSupportsCancellation = true;
                _imageDecodeThread.DoWork += ImageThreadDoWork;
            }
            if (_imageDownloadThread == null || _imageDownloadThread.IsBusy)
            {
                _imageDownloadThread = new WebClient();
                _imageDownloadThread.OpenReadCompleted += Request_OpenReadCompleted;
            }
            // The loading happens on the worker thread. For a web task that is not cached, the
            // worker only starts the WebClient, so the download ends after the worker has
            // finished, and the client stays busy meanwhile.
            _imageDecodeThread.RunWorkerAsync();
        }
        /// <summary>
        /// 取消解码和下载
        /// </summary>
        public void CancelTask()
        {
            try
            {
                if (_imageDownloadThread.IsBusy)
                {
                    _imageDownloadThread.CancelAsync();
                }
                if (_imageDecodeThread.IsBusy)
                {
                    _imageDecodeThread.CancelAsync();
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// 任务是否运行
        /// </summary>
        public bool IsTaskRunning()
        {
            try
            {
                return _imageDecodeThread.IsBusy || _imageDownloadThread.IsBusy;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 解码线程
        /// </summary>
        void ImageThreadDoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // A cancel requested before the worker begins skips all loading and sends no event.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            try
            {
                switch (DecodeTask.DataMode)
                {
                    case EnumLib.TDataMode.EMobile:
                        IMobileTask mdTask = DecodeTask as IMobileTask;
                        var stream = DecodeMode == TDecodeMode.EThumnailMode ? mdTask.ImageData.GetThumbnail() : mdTask.ImageData.GetImage();
                        if (DecodeMode == TDecodeMode.EThumnailMode) DecodeTask.IsDecoded = true;
                        else DecodeTask.IsODecoded = true;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ImageDecodeHandle(this, stream);
                        });
                        System.Threading.Thread.Sleep(KUIThreadRunTimeout);
                        break;

                    case EnumLib.TDataMode.EStorage:
                        IStorageTask stTask = DecodeTask as IStorageTask;
                        // An empty extension sends the path to LoadFirstImageStreamFromPath, and
                        // any other extension loads the file through LoadCachedImage with an empty
                        // second argument. Only an exact ".gif" extension marks the view model as
                        // a GIF.
                        string resStr = Path.GetExtension(stTask.Path);
                        Stream imageStream = null;
                        if (resStr == "")
                        {
                            imageStream = LocalFileMan.LoadFirstImageStreamFromPath(stTask.Path);
                        }
                        else
                        {
                            imageStream = LocalFileMan.LoadCachedImage(stTask.Path, "");
                        }
                        if (resStr == ".gif")
                        {
                            (DecodeTask as ItemViewModel).IsGif = true;
                        }
                        if (DecodeMode == TDecodeMode.EThumnailMode) DecodeTask.IsDecoded = true;
                        else DecodeTask.IsODecoded = true;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ImageDecodeHandle(this, imageStream);
                        });
                        System.Threading.Thread.Sleep(KUIThreadRunTimeout);
                        break;

                    case EnumLib.TDataMode.EWebRes:
                        IWebResTask webTask = DecodeTask as IWebResTask;
                        // An empty ImageName is derived from ThumbnailUrl, even in original mode,
                        // and is stored back on the task so later runs reuse it.
                        if (string.IsNullOrEmpty(webTask.ImageName))
                        {
                            webTask.ImageName = LocalFileMan.GetParseFileName(webTask.ThumbnailUrl);
                        }
                        // A WBStatus is cached under its StatusId plus ".jpg"; other tasks use ImageName.
                        if (LocalFileMan.IsImageCached(DecodeMode == TDecodeMode.EThumnailMode ? webTask.CachePath : webTask.OriginlCachePath,
                            webTask is WBStatus ? (webTask as WBStatus).StatusId + ".jpg" : webTask.ImageName))
                        {
                            // In download-only use, a cached image counts as success at once: the
                            // download handler is told, and nothing is loaded or flagged.
                            if (ImageDownloadHandle != null)
                            {
                                ImageDownloadHandle.Invoke(true); return;
                            }
                            // LoadCachedImage takes the file name first and the cache folder
                            // second, the reverse of the IsImageCached call above.
                            var imageStreamCached = LocalFileMan.LoadCachedImage(webTask is WBStatus ?
                                (webTask as WBStatus).StatusId + ".jpg" : webTask.ImageName, DecodeMode == TDecodeMode.EThumnailMode
                                ? webTask.CachePath : webTask.OriginlCachePath);
                            if (DecodeMode == TDecodeMode.EThumnailMode) DecodeTask.IsDecoded = true;
                            else DecodeTask.IsODecoded = true;
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                ImageDecodeHandle(this, imageStreamCached);
                            });
                            System.Threading.Thread.Sleep(KUIThreadRunTimeout * 5);
                        }
                        else
                        {
                            // When the image is not cached, the worker returns right after
                            // starting the request, and Request_OpenReadCompleted carries on from
                            // there.
                            var url = DecodeMode == TDecodeMode.EThumnailMode ? webTask.ThumbnailUrl : webTask.OriginalUrl;
                            _imageDownloadThread.OpenReadAsync(new Uri(url));
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                // Any exception in the worker marks the task as done in this mode, so StartTask
                // will not retry it. It also sends a null stream to the decode handler, which lets
                // ImageLoader drop the entry and move on.
                if (DecodeMode == TDecodeMode.EThumnailMode) DecodeTask.IsDecoded = true;
                else DecodeTask.IsODecoded = true;
                if (ImageDecodeHandle != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ImageDecodeHandle(this, null);
                    });
                }
            }
        }
        /// <summary>
        /// 下载完成
        /// </summary>
        void Request_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // A cancelled download returns without raising any event.
            if (e.Cancelled) return;
            try
            {
                IWebResTask wbTask = DecodeTask as IWebResTask;
                // Error is checked before Result is read, because reading Result of a failed
                // operation throws. A failed download also returns without an event or a flag.
                if (e.Error != null) return;
                // A WBStatus is cached as its StatusId plus ".jpg", the same name the worker
                // checks before downloading.
                string imgPath = (wbTask is WBStatus) ? (wbTask as WBStatus).StatusId + ".jpg" : wbTask.ImageName;
                LocalFileMan.CacheImage(e.Result, imgPath,
                    DecodeMode == TDecodeMode.EThumnailMode ? wbTask.CachePath : wbTask.OriginlCachePath);
                // The stream is written to the cache before this null check, and only a non-null
                // result sets the flag and notifies.
                if (e.Result == null) return;
                if (DecodeMode == TDecodeMode.EThumnailMode) DecodeTask.IsDecoded = true;
                else DecodeTask.IsODecoded = true;
                // ImageLoader attaches only one of the two handlers to any entry, so at most one
                // of these blocks runs for it.
                if (ImageDownloadHandle != null)
                {
                    ImageDownloadHandle.Invoke(true);
                }
                if (ImageDecodeHandle != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ImageDecodeHandle(this, e.Result);
                    });
                    System.Threading.Thread.Sleep(KUIThreadRunTimeout * 5);
                }
            }
            catch (Exception){
                // On an exception the flag is left unset, and, as in the worker's catch, the
                // decode handler gets a null stream.
                if (ImageDecodeHandle != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ImageDecodeHandle(this, null);
                    });
                    System.Threading.Thread.Sleep(KUIThreadRunTimeout * 5);
                }
            }
        }
    }
}
