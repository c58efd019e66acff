/*
 * Pages through the home-page cartoon category by a fixed resource id, 20 items per request,
 * through the base class's cmsResHelper. The base class runs BackgroundWorker_DoWork to parse a
 * response. Each parsed item is queued onto the UI thread, with a short pause after each one. When
 * FilterHelper.IsFilter is false, the list comes from the bundled CartoonFilter.json instead of
 * the downloaded stream.
 */
using System;
using System.Windows;
using SeldaDex._0.EnumLib;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using SeldaDex._0.InterFace;
using SeldaDex._0.PublicInc;
using SeldaDex._0.ViewPages.CMSModule.ViewModles;
using System.IO;
using SeldaDex._0.EngineLib;
using System.Windows.Resources;

namespace SeldaDex._0.ViewModels
{
    /// <summary>
    ///首页漫画控件数据模型
    /// </summary>
    public class CartoonListViewModel : CmsResListViewModel
    {
        /// <summary>
        /// 首页漫画主栏目的RESID
        /// </summary>
        private const string KCartoonResId = "4d134da209324e4bd0c20e25";
        /// <summary>
        /// 请求一次的数据大小
        /// </summary>
        private const int KResNeedCount = 20;
        /// <summary>
        /// 构造函数，构造一个首页漫画控件数据模型
        /// </summary>
        /// <param name="listCtrl">漫画类控件的公共接口</param>
        public CartoonListViewModel(ListInterface listCtrl)
            :base(listCtrl)
        {
            // The ECartoon type is set on the control at construction, before any page is loaded.
            listCtrl.Type = TCmsType.ECartoon;
        }
        /// <summary>
        /// 首页漫画加载第一页资源
        /// </summary>
        public override void LoadFirstPage()
        {
            // IsDataLoaded is set when the request is sent, not when data arrives.
            curPage = 1;
            IsDataLoaded = true;
            cmsResHelper.QCResGetCategory(KCartoonResId, curPage.ToString(),KResNeedCount.ToString());
        }
        /// <summary>
        /// 首页漫画加载下一页资源
        /// </summary>
        public override void LoadNextPage()
        {
            // The page is advanced before the request, with no check against totalPage here.
            curPage++;
            cmsResHelper.QCResGetCategory(KCartoonResId, curPage.ToString(),KResNeedCount.ToString());
        }
        /// <summary>
        /// 子线程解析首页漫画资源,线程运行方法
        /// </summary>
        /// <param name="sender">线程代表</param>
        /// <param name="e">线程参数</param>
        public override void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                //构造子线程需要的参数
                JArray rd = null;
                // Filtering off: items and totalPage both come from the packaged file, and the
                // network stream is ignored.
                if (FilterHelper.IsFilter == false)
                {
                    StreamResourceInfo sr = Application.GetResourceStream(new Uri(AppString.KFilterCartoonCfg, UriKind.Relative));
                    rd = CmsResHelper.ParseCmsResData(sr.Stream, out this.totalPage);
                    sr.Stream.Close();
                }
                else
                {
                    rd = CmsResHelper.ParseCmsResData(resJsonStream, out this.totalPage);
                }
                #region 逻辑代码
                // The check runs after parsing. A null response stream ends the work with no items
                // even when the packaged file was read. The tip appears only if the list is still
                // empty.
                if (resJsonStream == null)
                {       //网络不通，给空页一个提示
                    if (this.ListControl.ListCtrlViewModel.Count == 0)
                        ListControl.SetTip(Resources.Strings.StringResources.STRING_NETWORK_ERROR_MSG);
                    IsDataLoaded = true;
                    return;
                }
                for (var i = 0; i < rd.Count; i++)
                {
                    CmsProduct dataModel = new CmsProduct();
                    // The "[漫画]" tag is stripped, and the result is both the title and the cache
                    // folder. For example, "[漫画]X" gives "X" and the cache path "/Cartoon/X".
                    dataModel.MsgTip = rd[i]["name"].ToString().Replace("[漫画]", "");
                    dataModel.ID = rd[i]["_id"].ToString();
                    dataModel.CachePath = Path.Combine(AppString.KCartoonCacheRootPath, dataModel.MsgTip);
                    // Only the exact value "Y" marks an item as multi-level.
                    dataModel.IsMultiLeveled = string.Equals(rd[i]["multiLeveled"].ToString(), "Y");
                    dataModel.ThumbnailUrl = dataModel.OriginalUrl = CmsCommonParams.KResFileUrl + rd[i]["previewMap"].ToString();
                    Deployment.Current.Dispatcher.BeginInvoke(delegate
                    {
                        this.ListControl.AddGridItem(dataModel,false);
                    });
                    // Items whose size is the 135×135 grid style wait KThreadSleepTime; every
                    // other size waits four times as long.
                    if (dataModel.ItemSize() == AppValue.KGrid135_135Style)
                    {
                        System.Threading.Thread.Sleep(KThreadSleepTime);// 延迟，制造缓慢加载的效果
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(KThreadSleepTime * 4);
                    }
                    #endregion
                }
            }
            catch (Exception)
            {
                // Any exception, such as a missing JSON field, stops adding. Items already queued
                // stay in the list.
                if (this.ListControl.ListCtrlViewModel.Count == 0)
                    ListControl.SetTip(Resources.Strings.StringResources.STRING_NETWORK_ERROR_MSG);
            }finally
            {
                // Cleared on every exit, so a later run sees null unless a new response stream has
                // been stored.
                resJsonStream = null;
            }
        }
    }
}
