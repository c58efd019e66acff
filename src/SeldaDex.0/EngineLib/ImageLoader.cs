/*
 * Queues image tasks as TaskEntry objects and runs them in one of two modes, chosen by IsDecode
 * when each task is added. In decode mode, RunLoaderAsync starts the first MaxTaskNum queued
 * entries. Each finished entry reports to ImageDecodeComplete, which removes it, puts the stream
 * into the task's view model and calls RunLoaderAsync again, so the running window slides down the
 * list. In download-only mode, DownLoadAsync runs just the head entry, and ImageDownloadCompleted
 * removes it, reports progress and starts the next one, raising DownloadCompleted once the list is
 * empty. CancelAsync sets IsCancelled, which stops both chains from restarting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using SeldaDex._0.InterFace;
using SeldaDex._0.ViewModels;

namespace SeldaDex._0.EngineLib
{
    #region ImageLoader
    public class ImageLoader
    {
        /// <summary>
        /// 原图显示线程
        /// </summary>
        public const int KMaxOriginTaskNum = 1;
        /// <summary>
        /// 中间图显示线程
        /// </summary>
        public const int KMaxMiddleTaskNum = 2;
        /// <summary>
        /// 缩略图显示线程
        /// </summary>
        public const int KMaxThumbnailTaskNum = 3;

        /// <summary>
        /// 图片显示完成事件
        /// </summary>
        public event EventHandler DownloadCompleted;
        /// <summary>
        /// 图片每显示一张的事件
        /// </summary>
        public DownloadProgressChangedEventHandle DownloadProgressChanged;
        /// <summary>
        /// 是否解码
        /// </summary>
        public bool IsDecode = true;

        /// <summary>
        /// Entries stay in the order they were added and are removed as they finish, so indices 0
        /// to MaxTaskNum minus one form the working window. A list shorter than the window makes
        /// the indexed loops below throw, and their empty catches absorb that.
        /// </summary>
        protected List<TaskEntry> _imageDecodeList;

        public ImageLoader()
        {
            // The default window is KMaxThumbnailTaskNum, 3 entries, and callers may set
            // MaxTaskNum before starting.
            MaxTaskNum = KMaxThumbnailTaskNum;
            _imageDecodeList = new List<TaskEntry>();
        }
        /// <summary>
        /// 启动解码线程
        /// </summary>
        public void RunLoaderAsync()
        {
            try
            {
                // Entries that are already running are left alone, and StartTask itself returns at
                // once for a task already decoded in its mode. With 2 entries and MaxTaskNum 3,
                // index 2 throws, the catch ends the loop, and IsCancelled is still cleared below.
                for (int i = 0; i < MaxTaskNum; i++)
                {
                    if (!_imageDecodeList[i].IsTaskRunning())
                    {
                        _imageDecodeList[i].StartTask();
                    }
                }
            }
            catch (Exception) { }
            // Clearing the flag here re-enables the restart in ImageDecodeComplete after a cancel.
            IsCancelled = false;
        }
        /// <summary>
        /// 只下载图片
        /// </summary>
        public void DownLoadAsync()
        {
            try
            {
                if (_imageDecodeList.Count > 0)
                {
                    // Download-only mode starts just the head entry; the next one starts when
                    // ImageDownloadCompleted removes it.
                    _imageDecodeList[0].StartTask();
                }
            }
            catch (Exception) { }
            IsCancelled = false;
        }
        /// <summary>
        /// 图片下载完成 
        /// </summary>
        /// <param name="IsSuccess">是否成功</param>
        public void ImageDownloadCompleted(bool IsSuccess)
        {
            try
            {
                if (_imageDecodeList.Count > 0)
                {
                    // The finished entry is the head of the list: only the head runs. After a cancel
                    // the next one is not started.
                    _imageDecodeList.RemoveAt(0);
                    if (!IsCancelled) DownLoadAsync();
                    // Progress receives half the remaining count, using integer division: with 7
                    // entries left it gets 3.
                    if (DownloadProgressChanged != null)
                        DownloadProgressChanged((_imageDecodeList.Count) / 2);
                }
                // This check also runs when the list was already empty on entry, so a completion
                // with nothing queued still raises DownloadCompleted.
                if (_imageDecodeList.Count == 0)
                {
                    if (DownloadCompleted != null)
                    {
                        DownloadCompleted(null, null); 
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        public void CancelAsync()
        {
            IsCancelled = true;
            try
            {
                for (int i = 0; i < MaxTaskNum; i++)
                {
                    _imageDecodeList[i].CancelTask();
                }
            }
            catch (Exception){}
        }
        /// <summary>
        /// 是否有任务正在运行
        /// </summary>
        public bool IsLoaderBusy()
        {
            try
            {
                for (int i = 0; i < MaxTaskNum; i++)
                {
                    if (_imageDecodeList[i].IsTaskRunning())
                    { return true; }
                }
            }catch (Exception){}
            return false;
        }
        /// <summary>
        /// 取消
        /// </summary>
        public bool IsCancelled { get; set; }
        /// <summary>
        /// 显示的最大线程数
        /// </summary>
        public int MaxTaskNum { get; set; }
        /// <summary>
        /// 添加单个任务
        /// </summary>
        /// <param name="task">解码任务</param>
        /// <param name="mode">解码模式</param>
        public void AddDecodeTask(IDecodeTask task, TaskEntry.TDecodeMode mode)
        {
            TaskEntry entry = new TaskEntry(task, mode);
            // The handler is bound when the entry is created, so IsDecode must be set before tasks
            // are added, and changing it later does not affect entries already queued.
            if (IsDecode)
            {
                entry.ImageDecodeHandle += ImageDecodeComplete;
            }
            else
            {
                entry.ImageDownloadHandle += ImageDownloadCompleted;
            } 
            _imageDecodeList.Add(entry);
        }
        /// <summary>
        /// 清空队列
        /// </summary>
        public void ClearAllTasks()
        {
            _imageDecodeList.Clear();
        }
        /// <summary>
        /// 解码完成
        /// </summary>
        protected virtual void ImageDecodeComplete(Object sender, Stream aStream)
        {
            GC.Collect();
            TaskEntry entry = sender as TaskEntry;
            try
            {
                // Remove fails when the entry is no longer queued, for example after
                // ClearAllTasks. The thrown exception skips the view model update, but the finally
                // block still runs.
                bool IsRemove = _imageDecodeList.Remove(entry);
                if (!IsRemove) throw new Exception("cancel");
                var item = entry.DecodeTask as ItemViewModel;
                // Thumbnail results go to ImageBitmap at the item's size, falling back to the
                // second helper when the first returns null, and a null stream only marks the item
                // decoded. Original results go to OrignBitmap through a BitmapImage, and
                // IsODecoded is set before that bitmap is built.
                if (entry.DecodeMode == TaskEntry.TDecodeMode.EThumnailMode)
                {
                    if (aStream != null)
                    {
                        item.ImageBitmap = Helper.CreateImageWBitmap(aStream, item.ItemSize().Width, item.ItemSize().Height, true);
                        if (item.ImageBitmap == null) item.ImageBitmap = Helper.CreateImageBitmap(aStream, item.ItemSize().Width, item.ItemSize().Height);
                    }
                    item.IsDecoded = true;
                }
                else
                {
                    item.IsODecoded = true;
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.SetSource(aStream);
                    item.OrignBitmap = bitmapImage;
                }
            }
            catch (Exception) { }
            finally
            {
                // The stream is disposed only after the bitmap has been created from it, and also
                // when the result is skipped or creating the bitmap throws.
                if (aStream != null) aStream.Dispose();
                // The list has shrunk by the removed entry, so restarting here brings the next
                // queued entry into the window.
                if (!IsCancelled) RunLoaderAsync(); 
            }
        }
    }
    #endregion
}
