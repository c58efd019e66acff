/*
 * Loads topic pages for a list control. LoadFirstPage and LoadNextPage ask TopicHelper for a page,
 * and its completion handler keeps the JSON and starts the base class's load.
 * BackgroundWorker_DoWork then parses that JSON into TopicItemViewModel items, which are added to
 * the list one at a time on the UI thread. A progress bar is shown when a request starts and
 * hidden once parsing ends, whatever the outcome. An empty data array marks the helper as fully
 * loaded, after which LoadNextPage sends no more requests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Newtonsoft.Json.Linq;
using SeldaDex._0.EngineLib;
using SeldaDex._0.InterFace;
using SeldaDex._0.Model;
using SeldaDex._0.Resources.Strings;
using UmengSDK;

namespace SeldaDex._0.ViewModels
{
    /// <summary>
    /// 话题ViewModel
    /// </summary>
    public class TopicListViewModel : PageListViewModel
    {
        private PerformanceProgressBar progressBar;

        #region 内部实现

        protected TopicHelper _topicHelper;

        /// <summary>
        /// Holds the response of the latest request until BackgroundWorker_DoWork parses it; an
        /// empty string fails to parse and ends in the network error path.
        /// </summary>
        private string LoadJson = "";

        public TopicListViewModel(ListInterface listCtrl,PerformanceProgressBar ProgressBar)
            : base(listCtrl)
        {
            progressBar = ProgressBar;

            // 初始化
            _topicHelper = new TopicHelper(listCtrl);
            _topicHelper.HttpLoaderComplete += TopicResHelper_HttpLoaderHandler;
            // Tags the list control as a topic list.
            listCtrl.Type = EnumLib.TCmsType.ETopic;
        }

        /// <summary>
        /// HTTP加载完成处
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="strJson"></param>
        public virtual void TopicResHelper_HttpLoaderHandler(object sender, string strJson)
        {
            LoadJson = strJson;
            // Calls the base implementation explicitly; calling LoadFirstPage here would dispatch
            // to this class's override and send another request instead of processing the one just
            // received.
            base.LoadFirstPage();
        }

        #endregion

        private TopicItemViewModel GetModel(JObject jObject)
        {
            try
            {
                // Every field must be present: a missing key yields null, ToString on it throws,
                // and the item is dropped by returning null.
                return new TopicItemViewModel
                {
                    Title = jObject["title"].ToString(),
                    Content = jObject["description"].ToString(),
                    UserID = jObject["account_name"].ToString(),
                    ScreenName = jObject["screen_name"].ToString(),
                    Password = jObject["password"].ToString(),
                    ImageURL = jObject["picurl"].ToString()
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

#region PageListViewModel

        /// <summary>
        /// 后台工作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Unparsable JSON or a missing status key throws and is handled by the catch
                // below.
                JObject jCMS = JObject.Parse(LoadJson);

                // 判断请求结果是否成功
                if (jCMS["status"].ToString() == "ok")
                {
                    // 为JArray属性赋值.
                    JArray jTopics = jCMS["data"] as JArray;
                    // An empty page means there is nothing more: the helper is marked loaded so
                    // LoadNextPage stops, and the finally block still hides the progress bar.
                    if(jTopics.Count==0)
                    {
                        _topicHelper.IsLoaded = true;
                        Helper.ShowToastPrompt(StringResources.STRING_LOAD_COMPLETE_MSG);
                        return ;
                    }
                    for (int i = 0; i < jTopics.Count; i++)
                    {
                        TopicItemViewModel item = GetModel(jTopics[i] as JObject);
                        if (item == null) continue;

                        // item is declared inside the loop, so each queued delegate adds its own
                        // item.
                        Deployment.Current.Dispatcher.BeginInvoke(delegate()
                        {
                            ListControl.AddGridItem(item,false);
                        });

                        // Pauses the worker thread between items, so they reach the list spaced
                        // out rather than in one burst.
                        System.Threading.Thread.Sleep(ListViewModel.KThreadSleepTime);
                    }

                    // Queued after all the item additions, so the topic storyboard starts after
                    // they have been dispatched.
                    Deployment.Current.Dispatcher.BeginInvoke(() => ListControl.StartTopicSB());
                }
                else if (jCMS["status"].ToString() == "fail")
                {
                    // A "fail" status and any other status are handled alike.
                    Helper.ShowToastPrompt(StringResources.STRING_NETWORK_ERROR_MSG);
                    ListControl.SetTip(StringResources.STRING_NETWORK_ERROR_MSG);
                }
                else
                {
                    Helper.ShowToastPrompt(StringResources.STRING_NETWORK_ERROR_MSG);
                    ListControl.SetTip(StringResources.STRING_NETWORK_ERROR_MSG);
                }
            }
            catch (Exception)
            {
                Helper.ShowToastPrompt(StringResources.STRING_NETWORK_ERROR_MSG);
                ListControl.SetTip(StringResources.STRING_NETWORK_ERROR_MSG);
            }
            finally
            {
                // Runs on every path, including the early return for an empty page.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {

                    progressBar.Visibility = Visibility.Collapsed;
                    progressBar.IsIndeterminate = false;
                });
            }
        }

        /// <summary>
        /// 加载首页
        /// </summary>
        public override void LoadFirstPage()
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {

                progressBar.Visibility = Visibility.Visible;
                progressBar.IsIndeterminate = true;
            });

            // The first page is always page 1, and IsDataLoaded is set before the response
            // arrives.
            curPage = 1;
            IsDataLoaded = true;
            _topicHelper.GetTopic(curPage);
        }

        /// <summary>
        /// 下一页
        /// </summary>
        public override void LoadNextPage()
        {
            if (_topicHelper.IsLoaded)
            {
                return;
            }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                progressBar.Visibility = Visibility.Visible;
                progressBar.IsIndeterminate = true;
            });

            // The page number advances before the request, so a failed request leaves curPage on
            // the page that failed.
            curPage++;
            _topicHelper.GetTopic(curPage);
        }

        /// <summary>
        /// 请求完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            base.BackgroundWorker_RunWorkerCompleted(sender, e);
        }

        /// <summary>
        /// 点击图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pos"></param>
        public override void ListControl_ClickGridItem(object sender, int pos)
        {
            base.ListControl_ClickGridItem(sender, pos);

            // sender is expected to be the tapped TopicItemViewModel.
            TopicItemViewModel model = sender as TopicItemViewModel;

            //友盟统计事件-话题
            Dictionary<string, string> analyticsParams = new Dictionary<string, string>();
            analyticsParams.Add("name", model.Title);
            UmengAnalytics.onEvent("App_Click_Topic", analyticsParams);

            // The topic's title, user id, password and screen name are each escaped and passed as
            // title, id, pwd and sn.
            App.RootFrame.Navigate(new Uri("/ViewPages/WBModule/WBStatusPage.xaml?type=topic&title=" + Uri.EscapeDataString(model.Title) + "&id=" + Uri.EscapeDataString(model.UserID) + "&pwd=" + Uri.EscapeDataString(model.Password) + "&sn=" + Uri.EscapeDataString(model.ScreenName), UriKind.Relative));
        }

        /// <summary>
        /// 加载下一页
        /// </summary>
        public override void ListControl_LoadNextPage(object sender, RoutedEventArgs e)
        {
            base.ListControl_LoadNextPage(sender, e);
        }

#endregion
    }
}
