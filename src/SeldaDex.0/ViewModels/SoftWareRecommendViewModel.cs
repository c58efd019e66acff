/*
 * Loads the software recommendation list in two stages. LoadFirstPage shows the progress bar and
 * asks the helper for data, and the helper's HttpLoaderComplete handler stores the JSON and
 * continues through base.LoadFirstPage. BackgroundWorker_DoWork parses LoadJson, posts the items
 * to the list control on the UI dispatcher and hides the progress bar. Clicking an item logs an
 * analytics event and opens its Marketplace page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SeldaDex._0.Model;
using SeldaDex._0.EngineLib;
using SeldaDex._0.Resources.Strings;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Controls;
using SeldaDex._0.InterFace;
using System.Threading;

namespace SeldaDex._0.ViewModels
{
    public class SoftWareRecommendViewModel : PageListViewModel
    {
        private PerformanceProgressBar progressBar;
        protected SoftWareRecommendHelper _softHelper;

        /// <summary>
        /// Empty until the helper reports its JSON; BackgroundWorker_DoWork parses whatever this
        /// holds when it runs.
        /// </summary>
        private String LoadJson = "";

        public SoftWareRecommendViewModel(ListInterface listCtrl, PerformanceProgressBar ProgressBar)
            : base(listCtrl)
        {
            this.progressBar = ProgressBar;
            _softHelper = new SoftWareRecommendHelper(listCtrl);
            _softHelper.HttpLoaderComplete += new WebCommonParams.HttpLoaderCompleteEventHandler(SoftRecommendHelper_HttpLoaderHandler);
        }

        public override void ListControl_ClickGridItem(object sender, int pos)
        {
            base.ListControl_ClickGridItem(sender, pos);
            // The sender is cast to SoftViewModel; its Title goes into the analytics event and its
            // ID becomes the Marketplace content identifier.
            SoftViewModel item = sender as SoftViewModel;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("name", item.Title);
            UmengSDK.UmengAnalytics.onEvent("App_Click_SoftwareRecommend", dic);
            MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask { ContentIdentifier = item.ID };
            marketplaceDetailTask.Show();
        }

        public override void LoadFirstPage()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                progressBar.Visibility = Visibility.Visible;
                progressBar.IsIndeterminate = true;
            });
            // Set before the request is sent, so the flag is already true while the response is
            // pending.
            IsDataLoaded = true;
            _softHelper.GetSoftRecommend();
        }

        public override void BackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                List<SoftViewModel> SoftList = this._softHelper.LoadStream(LoadJson);

                // A null list shows the network error tip and an empty one a no-content tip; both
                // returns still run the finally block, so the progress bar is hidden on every
                // path.
                if (SoftList == null)
                {
                    ListControl.SetTip(StringResources.STRING_NETWORK_ERROR_MSG);
                    return;
                }

                if (SoftList.Count == 0)
                {
                    ListControl.SetTip("暂无相关内容！");
                    return;
                }

                foreach (SoftViewModel item in SoftList)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        this.ListControl.AddGridItem(item, false);
                    });

                    // Each item is posted separately, with a pause of twice
                    // ListViewModel.KThreadSleepTime milliseconds between posts, so items reach
                    // the list one at a time.
                    Thread.Sleep(ListViewModel.KThreadSleepTime * 2);
                }

                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.ListControl.StartTopicSB();
                });
            }
            catch (Exception)
            {
                ListControl.SetTip(StringResources.STRING_NETWORK_ERROR_MSG);
            }
            finally
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    progressBar.Visibility = Visibility.Collapsed;
                    progressBar.IsIndeterminate = false;
                });
            }
        }

        public virtual void SoftRecommendHelper_HttpLoaderHandler(object sender, String strJson)
        {
            LoadJson = strJson;
            // Calls the base implementation rather than this override, so handling the response
            // does not send the request again.
            base.LoadFirstPage();
        }
    }
}
