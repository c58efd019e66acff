/*
 * Decodes original-size images queued as indexed tasks and keeps the results in a small cache
 * ordered by index. AddDecodeTask wraps each task with its index and queues it on the base loader.
 * ImageDecodeComplete measures each returned stream, puts a full or screen-height bitmap on the
 * item's view model, adds the entry to CacheModelList and restarts the loader unless it is
 * cancelled. InsertCacheList keeps the cache sorted by index and evicts one far end when the
 * memory or size limit is crossed, releasing that item's bitmap. ClearAllCache empties the cache
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.IO;
using Microsoft.Phone.Info;
using SeldaDex._0.ViewModels;
using SeldaDex._0.PublicInc;

namespace SeldaDex._0.EngineLib
{
    public class BigImageLoader:ImageLoader
    {
        public delegate void DecodeEndEventHandler(InterFace.IDecodeTask decode);

        /// <summary>
        /// 判断是否需要进行解码的画面
        /// </summary>
        public delegate bool IsSelectedEventHandler(SeldaDex._0.ViewModels.ItemViewModel item);
        /// <summary>
        /// When unset, ImageDecodeComplete decodes no bitmap at all and only records sizes; when it
        /// returns true for an item, the full image is decoded whatever its height.
        /// </summary>
        public IsSelectedEventHandler IsSelected;

        /// <summary>
        /// Called with the item's view model after its size and bitmap are set and before the entry
        /// joins the cache; it is skipped for a null stream.
        /// </summary>
        public DecodeEndEventHandler DecodeEnd;

        /// <summary>
        /// 解码任务完成处理程序
        /// </summary>
        public event ImageDecodeCompleteEventHandle ImageDecodeCompleteHandler;

        /// <summary>
        /// Decoded entries sorted by ascending TaskEntryIndex, with equal indices adjacent. Entries
        /// are added only through InsertCacheList, which evicts whenever the count passes 8, so the
        /// list holds at most 8 entries.
        /// </summary>
        private List<CacheTaskEntry> CacheModelList;

        /// <summary>
        /// Compared against DeviceStatus.ApplicationCurrentMemoryUsage, which is in bytes.
        /// </summary>
        public static readonly long KMaxMemoryUsage = 183886080;//175M

        public BigImageLoader():base()
        {
            CacheModelList = new List<CacheTaskEntry>();
            MaxTaskNum = KMaxOriginTaskNum;
        }

        /// <summary>
        /// Releases the bitmaps of every cached entry whose index differs from the argument, then
        /// empties the list. The matching item keeps its bitmap on its model but is no longer
        /// tracked, so later evictions never release it.
        /// </summary>
        public void ClearAllCache(int index)
        {
            foreach (var item in CacheModelList)
            {
                if (item.TaskEntryIndex != index)
                {
                    var entryItem = item.DecodeTask as ItemViewModel;
                    BitmapImage bitmap = entryItem.OrignBitmap as BitmapImage;
                    if (null != bitmap)
                    {
                        bitmap.UriSource = null;
                        bitmap = null;
                    }
                    entryItem.OrignBitmap = null;
                    entryItem.IsODecoded = false;
                }
            }
            CacheModelList.Clear();
            GC.Collect();
        }

        /// <summary>
        /// The index decides where the entry sits in the cache and which end is evicted later;
        /// hooking ImageDecodeComplete here makes every queued entry report back to this loader.
        /// </summary>
        public void AddDecodeTask(SeldaDex._0.InterFace.IDecodeTask task, int index)
        {
            var entry = new CacheTaskEntry(task, index);
            entry.ImageDecodeHandle += ImageDecodeComplete;
            this._imageDecodeList.Add(entry);
        }

        /// <summary>
        /// Current Cache List Count
        /// </summary>
        /// <returns></returns>
        public int CacheListCount()
        {
            return CacheModelList.Count;
        }

        /// <summary>
        /// Runs once per finished download. The task leaves the pending queue first. Whatever
        /// happens next, including a null stream or a swallowed decode exception, the finally block
        /// notifies ImageDecodeCompleteHandler and resumes the queue unless the loader is
        /// cancelled.
        /// </summary>
        protected override void ImageDecodeComplete(object sender, Stream aStream)
        {
            GC.Collect();
            var task = sender as CacheTaskEntry;
            try
            {              
                using (var stream = aStream)
                {
                    _imageDecodeList.Remove(task);
                    var model = task.DecodeTask as ItemViewModel;   
                    if (null != aStream)
                    {
                        // Narrow images are scaled up to the minimum width with the aspect ratio
                        // kept: with a minimum width of 480, a 240×1000 image becomes 480×2000.
                        var imageSize = Helper.GetStreamSize(aStream);
                        //设置最小宽度
                        if (imageSize.Width < AppValue.CartoonMinSize.Width)
                        {
                            imageSize.Height = AppValue.CartoonMinSize.Width / imageSize.Width * imageSize.Height;
                            imageSize.Width = AppValue.CartoonMinSize.Width;
                        }
                        model.ImageHeight = imageSize.Height;
                        model.ImageWidth = imageSize.Width;
                        if (IsSelected != null)
                        {
                            // An unselected item taller than the screen is decoded only to screen
                            // height and marked not fully decoded; a selected item, or one no
                            // taller than the screen, gets a full-size JPEG decode and IsODecoded
                            // true.
                            if (!IsSelected(model) && imageSize.Height > AppValue.ScreenSize.Height)
                            {
                                model.OrignBitmap = Helper.CreateImageWBitmap(aStream, imageSize.Width, AppValue.ScreenSize.Height, false);
                                model.IsODecoded = false;
                            }
                            else
                            {
                                var imageSource = new WriteableBitmap(Convert.ToInt32(imageSize.Width), Convert.ToInt32(imageSize.Height));
                                imageSource.LoadJpeg(aStream);
                                model.OrignBitmap = imageSource;
                                model.IsODecoded = true;
                            }
                        }
                        //最后才设置长、宽
                        model.ImageHeight = imageSize.Height;
                        model.ImageWidth = imageSize.Width;
                        if (DecodeEnd != null)
                        {
                            DecodeEnd(model);
                        }
                        // Only entries with a non-null stream that decoded without throwing reach
                        // the cache.
                        InsertCacheList(task);
                    }
                    aStream.Dispose();
                    aStream.Close();
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                if (null != ImageDecodeCompleteHandler)
                {
                    ImageDecodeCompleteHandler(task);
                }
                // Starts the next queued task, so each completion pulls in the following one.
                if (!IsCancelled)
                {
                    RunLoaderAsync();
                }
                GC.Collect();
            }
        }
    

        /// <summary>
        /// Insert to Cache List Model
        /// </summary>
        /// <param name="task"></param>
        private void InsertCacheList(CacheTaskEntry task)
        {
           // With cached indices [2,5,9], a new 7 gets pos 2 and, not being greater than 9, goes
           // before it; a new 10 also gets pos 2 and goes after it; a new 1 gets pos 0 and goes
           // first. An empty list gives pos 0 and takes the else branch.
           int pos = FindKeyPos(task);
           if (pos < CacheModelList.Count && CacheModelList[pos] != null)
            {
                if (task.TaskEntryIndex > CacheModelList[pos].TaskEntryIndex)
                {
                    CacheModelList.Insert(pos + 1, task);
                }
                else
                {
                    CacheModelList.Insert(pos, task);
                }
            }
            else
            {
                CacheModelList.Insert(pos, task);
            }
            // At most one entry is evicted per insertion: when memory is over KMaxMemoryUsage with
            // at least two entries, or when the list has grown past 8.
            if ((DeviceStatus.ApplicationCurrentMemoryUsage > KMaxMemoryUsage && CacheModelList.Count > 1) || CacheModelList.Count > 8)
            {
                try
                {
                    ItemViewModel model = null;
                    // Evicts the end that lies farther, by index, from the new entry. With indices
                    // 1 to 9 and a new 6, 9−6=3 is not greater than 6−1=5, so index 1 goes; on a
                    // tie the first entry goes.
                    if ((CacheModelList[CacheModelList.Count - 1].TaskEntryIndex - task.TaskEntryIndex) > (task.TaskEntryIndex - CacheModelList[0].TaskEntryIndex))
                    {
                        model = CacheModelList[CacheModelList.Count - 1].DecodeTask as ItemViewModel;
                        CacheModelList.RemoveAt(CacheModelList.Count - 1);
                    }
                    else
                    {
                        model = CacheModelList[0].DecodeTask as ItemViewModel;
                        CacheModelList.RemoveAt(0);
                    }
                    // Only a BitmapImage has its UriSource cleared; the model loses its bitmap
                    // reference whatever the bitmap type and is marked not decoded.
                    BitmapImage bitmap = model.OrignBitmap as BitmapImage;
                    if (null != bitmap)
                    {
                        bitmap.UriSource = null;
                        bitmap = null;
                    }
                    model.OrignBitmap = null;
                    model.IsODecoded = false;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 找到任务在缓存列表中的位置
        /// </summary>
        /// <param name="task">解码任务</param>
        /// <returns>任务在缓存列表中的下标</returns>
        private int FindKeyPos(CacheTaskEntry task)
        {
            // An empty or one-item list returns 0; with one item the caller then compares against
            // it and inserts before or after it.
            if (CacheModelList.Count < 2)
                return 0;
            return HalfSearchByKey(CacheModelList, 0, CacheModelList.Count - 1, task);
        }

        /// <summary>
        /// 通过折半查找类型找到插入位置
        /// </summary>
        /// <param name="entryList">候选列表</param>
        /// <param name="startPos">开始位居</param>
        /// <param name="endPos">结束位置</param>
        /// <param name="destEntry">目标实体</param>
        /// <returns>确定应该返回找到的位置</returns>
        private int HalfSearchByKey(List<CacheTaskEntry> entryList, int startPos, int endPos, CacheTaskEntry destEntry)
        {
            // Returns a neighbouring position rather than the exact slot; InsertCacheList compares
            // the new entry with the one found and inserts before or after it. Each call narrows
            // the range to the half on one side of the midpoint, and the midpoint stays in both
            // halves.
            if (startPos == endPos)
                return startPos;
            if (destEntry.TaskEntryIndex < entryList[startPos].TaskEntryIndex)
                return startPos;
            if (destEntry.TaskEntryIndex > entryList[endPos].TaskEntryIndex)
                return endPos;
            // Two adjacent candidates remain, so the upper one is returned and the caller picks
            // the side.
            if (endPos - startPos == 1)
                return endPos;
            CacheTaskEntry subject = entryList[(startPos + endPos) / 2];
            if (subject.TaskEntryIndex > destEntry.TaskEntryIndex)
                return HalfSearchByKey(entryList, startPos, (startPos + endPos) / 2, destEntry);
            else
                return HalfSearchByKey(entryList, (startPos + endPos) / 2, endPos, destEntry);
        }

    }
}
