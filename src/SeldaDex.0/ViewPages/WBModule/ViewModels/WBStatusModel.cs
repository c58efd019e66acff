/*
 * Loads feed statuses page by page into a CustomListCtrl. Each first-page load creates a fresh
 * CartoonHelper. With no network it replays cached JSON. Otherwise an app-version setting decides
 * whether to fetch directly or first ask a FilterHelper, whose answer may switch to a signed-in
 * Weibo path with up to three login retries. Both response handlers parse a JSON array into
 * WBStatus items, drop items without thumbnails and some .gif items, and add the rest to the grid
 * on the UI thread. An empty page or a parse failure sets totalPage to curPage, which ends paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using SeldaDex._0.EnumLib;
using SeldaDex._0.ViewModels;
using System.IO.IsolatedStorage;
using QCSinaHelper;
using SeldaDex._0.CustomCtrl;
using Strings = SeldaDex._0.Resources.Strings;
using SeldaDex._0.InterFace;
using SeldaDex._0.EngineLib;
using Microsoft.Xna.Framework;
using UmengSDK;
using WeiboSdk;
using Microsoft.Phone.Reactive;
using SeldaDex._0.PublicInc;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


namespace SeldaDex._0.ViewPages.WBModule.ViewModels
{
    public class WBStatusModel : PageListViewModel
    {
        /// <summary>
        /// This field is replaced on every LoadFirstPage call. All page requests, anonymous and
        /// signed in, are sent through it.
        /// </summary>
        CartoonHelper _cartoon;
        /// <summary>
        /// When this handler is set, both response handlers pass it the parsed JSON, or null on
        /// failure, instead of filling the grid.
        /// </summary>
        public RequestEventHandler RequestComplete;
        SinaWeibo _sina;
        FilterHelper _FilterHelper;
        /// <summary>
        /// Number of statuses asked for per page. It is sent as the count parameter.
        /// </summary>
        public int Count = WBHelper.KWBCount;
        /// <summary>
        /// Counts consecutive failed logins and is reset only after a success.
        /// </summary>
        int LoginNum;
        public bool IsLogin { get; set; }
        PerformanceProgressBar progressBar;
        /// <summary>
        /// These are the column settings for this feed. They must be set before the signed-in path
        /// runs, and every parsed status is labeled with their ColumnName.
        /// </summary>
        public WBColumn.Column wbColumn;
        
        public WBStatusModel()
        {
        }

        public WBStatusModel(CustomListCtrl listCtrl, PerformanceProgressBar progressBar)
            : base(listCtrl)
        {
            this.progressBar = progressBar;
            // -1 means the last page is not yet known. No real page number equals it, so
            // LoadNextPage keeps going until a response sets it.
            totalPage = -1;
        }

        public TGridItemStyle ItemStyle { get; set; }

        /// <summary>
        /// Creates a new loader each time and detaches the earlier one, so its answers no longer
        /// feed this list; paging starts over with the last page unknown.
        /// </summary>
        public override void LoadFirstPage()
        {
            if (_cartoon != null)
                _cartoon.HttpLoaderComplete -= new SeldaDex._0.EngineLib.WebCommonParams.HttpLoaderCompleteEventHandler(cartoon_HttpLoaderComplete);
            _cartoon = new CartoonHelper();
            _cartoon.HttpLoaderComplete += new SeldaDex._0.EngineLib.WebCommonParams.HttpLoaderCompleteEventHandler(cartoon_HttpLoaderComplete);

            curPage = 1;
            totalPage = -1;
            notifyMsg = false;
            IsDataLoaded = true;


            // A false setting selects the checked path, meaning offline data is parsed as signed
            // in and online loads consult FilterHelper first.
            bool appVersionFlag = Helper.LoadSetting<bool>(AppString.KAppVersion);
            // With no network, the cached JSON under the offline key is fed straight into the
            // normal response handler.
            if (Helper.NetworkStates == TNetworkStates.TNone)
            {
                string jsonStr = Helper.LoadSetting<string>(AppString.KWBOffLineFileCfg);
                if (jsonStr != null)
                {
                    // The parsing mode follows the same setting as online loads, so cached data is
                    // read in the format it was saved in.
                    if (appVersionFlag == false)
                    {
                        IsLogin = true;
                    }
                    else
                    {
                        IsLogin = false;
                    }

                    Helper.ShowToastPrompt("离线阅读模式启动");
                    // A null sender marks a replayed cache rather than a live response. The
                    // handler itself does not look at it.
                    cartoon_HttpLoaderComplete(null, jsonStr);
                }
                else
                {
                    ListControl.SetTip(Strings.StringResources.STRING_NETWORK_ERROR_MSG);
                }
                return;
            }
            
            // Only when the setting is false does the server decide, through the callback below,
            // between direct loading and signing in.
            if (appVersionFlag == false)
            {
                _FilterHelper = new FilterHelper();
                _FilterHelper.ConnectionCompleted += new ConnectionServerEventCompleted(_FilterHelper_ConnectionCompleted);
                _FilterHelper.ConnectionServer();
            }
            else
            {
                LoadCurPage();
            }
        }

        /// <summary>
        /// When open is true, the current page loads directly. Otherwise the model switches to the
        /// signed-in path and does not load until login succeeds.
        /// </summary>
        void _FilterHelper_ConnectionCompleted(bool open)
        {
            if (open)
            {
                LoadCurPage();
            }
            else
            {
                IsLogin = true;
                _sina = new SinaWeibo();
                _sina.RequestComplete += new SinaWeibo.RequestCompleteEventHandler(_sina_RequestComplete);

                // A column without its own login falls back to the app's default credentials.
                if (!wbColumn.IsLogin)
                {
                    wbColumn.UserID = WBHelper.DefaultAppOfficialAuthorize.LoginKey;
                    wbColumn.Password = WBHelper.DefaultAppOfficialAuthorize.LoginSecret;
                }

                LoginWB();
            }
        }

        /// <summary>
        /// Parses one page from the content service. Any exception, including a missing "status" or
        /// "data" key, marks this page as the last one; a listener gets null for it instead.
        /// </summary>
        private void cartoon_HttpLoaderComplete(object sender, string jsonStr)
        {
            try
            {
                JObject jObject = JObject.Parse(jsonStr);
                // When a listener is set, it receives the raw JSON whatever its status, and no grid
                // items are added.
                if (RequestComplete != null)
                {
                    RequestComplete(jObject);
                    return;
                }
                // Only an "ok" status adds items. Any other status falls through to finally
                // without changing totalPage.
                if (jObject["status"].ToString() == "ok")
                {
                    JArray statusesArray = jObject["data"] as JArray;

                    // The "nothing found" tip is shown only when both this page and the whole list
                    // are empty. An empty later page just ends paging below.
                    if (statusesArray.Count == 0 && ListControl.ListCtrlViewModel.Count == 0)
                    {
                        ListControl.SetTip(Strings.StringResources.STRING_WBSEARCH_NULL_MSG);
                        return;
                    }

                    for (int i = 0; i < statusesArray.Count; i++)
                    {
                        WBStatus status = new WBStatus();
                        status.ItemStyle = ItemStyle;

                        // The signed-in and anonymous response formats are parsed by different
                        // helpers.
                        if (IsLogin)
                        {
                            WBHelper.SetCaptureStatus(ref status, statusesArray[i], wbColumn.ColumnName);
                        }
                        else
                        {
                            WBHelper.SetStatusServer(ref status, statusesArray[i], wbColumn.ColumnName);
                        }

                        

                        if (!String.IsNullOrEmpty(status.ThumbnailUrl))
                        {
                            if (IsLogin == false)
                            {
                                // In the anonymous format, items whose original URL contains
                                // ".gif" are skipped. Signed-in items are not filtered this way
                                // here.
                                if (!statusesArray[i]["ourl"].ToString().Contains(".gif"))
                                {
                                    // Items are queued to the UI thread because this handler can
                                    // run on a network thread.
                                    Deployment.Current.Dispatcher.BeginInvoke(() => { ListControl.AddGridItem(status, false); });
                                }
                            }
                            else
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(() => { ListControl.AddGridItem(status, false); });
                            }
                            

                        }

                    }

                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ListControl.StartSB();
                    });


                    // An empty page marks the current page as the last one. For example, if page 4
                    // comes back empty, totalPage becomes 4 and the next LoadNextPage shows the
                    // complete toast.
                    if (statusesArray.Count == 0)
                    {
                        totalPage = curPage;
                    }
                }
            }
            catch (Exception)
            {
                if (RequestComplete != null)
                {
                    RequestComplete(null);
                    return;
                }
                // A failed parse stops further paging. The network-error tip is shown only if
                // nothing has been loaded yet.
                totalPage = curPage;

                if (ListControl.ListCtrlViewModel.Count == 0)
                {
                    ListControl.SetTip(Strings.StringResources.STRING_NETWORK_ERROR_MSG);
                }
            }
            finally
            {
                // The progress bar is hidden and the load-completed notice is raised on every
                // outcome, including a listener hand-off or an empty result.
                ShowProgressBar(false);
                Deployment.Current.Dispatcher.BeginInvoke(() => { OnLoadCompleted(null, null); });
            }
        }

        /// <summary>
        /// Each attempt adds the callback again, and the callback removes it, so only one
        /// subscription is active per attempt.
        /// </summary>
        private void LoginWB()
        {
            // The flag is cleared before the login call, so it is already false when the callback
            // runs.
            WBHelper.IsCartoonKey = false;
            _sina.LoginCallBack += new SinaWeibo.RequestOAuth2LoginBackEventHandler(_sina_LoginCallBack);
            _sina.OAuth2ClientLogin(wbColumn.UserID, wbColumn.Password);
        }

        private void _sina_LoginCallBack(bool isSucess, SdkAuthError err, SdkAuth2Res response)
        {
            // Removing the handler first stops a later attempt's response from reaching this
            // callback twice.
            _sina.LoginCallBack -= new SinaWeibo.RequestOAuth2LoginBackEventHandler(_sina_LoginCallBack);

            if (isSucess)
            {
                LoginNum = 0;

                // The token is stored on both the client and the column, so a column saved in
                // settings carries it.
                _sina.Access_Token = response.accesssToken;
                wbColumn.AccessToken = response.accesssToken;
                LoadCurPage();
            }
            else
            {
                // After a failure, the next attempt starts before the counter is raised. Failures
                // with LoginNum 0, 1 and 2 retry, and the fourth failure in a row shows the error
                // tip. That makes four attempts in all.
                if (LoginNum < 3)
                {
                    LoginWB();
                    LoginNum++;
                }
                else
                {
                    // On an ad list the error tip is suppressed.
                    if (!ListControl.IsAD)
                    {
                        ListControl.SetTip(Strings.StringResources.STRING_NETWORK_ERROR_MSG);
                    }
                }
            }
        }

        public override void LoadNextPage()
        {
            // Paging ends only after a response has set totalPage to curPage. Otherwise the page
            // number advances.
            if (curPage == totalPage)
            {
                notifyMsg = true;
                Helper.ShowToastPrompt(Strings.StringResources.STRING_LOAD_COMPLETE_MSG);
                return;
            }

            curPage++;
            // The setting is removed before Add because Add throws when the key already exists.
            // After this, the stored page number always matches the page being requested.
            if (IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KPageNum))
            {
                IsolatedStorageSettings.ApplicationSettings.Remove(AppSetting.KPageNum);
            }
            IsolatedStorageSettings.ApplicationSettings.Add(AppSetting.KPageNum, curPage);
            LoadCurPage();
        }

        public override void ListControl_ClickGridItem(object sender, int pos)
        {
            // Before navigating, the column and the current page are saved, so the zoom page can
            // reload the same feed from where it was.
            base.ListControl_ClickGridItem(sender, pos);

            if (IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KNextPage))
            {
                IsolatedStorageSettings.ApplicationSettings.Remove(AppSetting.KNextPage);
            }
            IsolatedStorageSettings.ApplicationSettings.Add(AppSetting.KNextPage, wbColumn);
            if (IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KPageNum))
            {
                IsolatedStorageSettings.ApplicationSettings.Remove(AppSetting.KPageNum);
            }
            IsolatedStorageSettings.ApplicationSettings.Add(AppSetting.KPageNum, curPage);
            // bool.ToString puts "True" or "False" in the query, which tells the zoom page which
            // path loaded the items.
            App.RootFrame.Navigate(new Uri("/ViewPages/CMSModule/CMSZoomPage.xaml?form=wb&sina=" + IsLogin.ToString(), UriKind.Relative));
        }

        public override void ListControl_LoadNextPage(object sender, RoutedEventArgs e)
        {
            // Content service and signed-in loads both go through _cartoon, so both wait for its
            // active request.
            if (_cartoon.IsBusy)
            {
                return;
            }

            base.ListControl_LoadNextPage(sender, e);
        }

        /// <summary>
        /// Visibility changes are dispatched to the UI thread, and the call does nothing when no
        /// progress bar was supplied.
        /// </summary>
        private void ShowProgressBar(bool isshow)
        {
            try
            {
                if (progressBar == null)
                {
                    return;
                }

                if (isshow)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        progressBar.Visibility = Visibility.Visible;
                        progressBar.IsIndeterminate = true;
                    });
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        progressBar.Visibility = Visibility.Collapsed;
                        progressBar.IsIndeterminate = false;
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        private void LoadCurPage()
        {
            string since_id = "0";

            if (ListControl != null)
            {
                // since_id is the StatusId of the last item in the list, or "0" when the list is
                // empty. For example, with 20 items whose last StatusId is "123", the request asks
                // for statuses relative to "123".
                since_id = ListControl.ListCtrlViewModel.Count == 0 ? "0" : (ListControl.ListCtrlViewModel[ListControl.ListCtrlViewModel.Count - 1] as WBStatus).StatusId;
            }

            string countStr = Count.ToString();
            // The signed-in path needs the column's credentials and does nothing without a column.
            // In that case no request is made and the progress bar is not shown.
            if (IsLogin)
            {
                if (wbColumn == null)
                {
                    return;
                }

                _cartoon.GetCartoon(wbColumn.UserID, wbColumn.Password, curPage.ToString(), countStr, since_id);

            }
            else
            {
               
                // The anonymous path uses the app's own login key instead of user credentials.
                _cartoon.GetCartoon(WBHelper.AppOfficialAuthorize.LoginKey, curPage.ToString(), countStr, since_id);
            }

            ShowProgressBar(true);
        }

        /// <summary>
        /// Handles Weibo API responses, whose statuses sit under the "statuses" key. Empty content
        /// shows an error tip on an empty list and a toast, except on ad lists.
        /// </summary>
        private void _sina_RequestComplete(SdkResponse response)
        {
            try
            {
                if (string.IsNullOrEmpty(response.content))
                {
                    if (ListControl.IsAD)
                    {
                        return;
                    }

                    if (ListControl.ListCtrlViewModel.Count == 0)
                    {
                        ListControl.SetTip(Strings.StringResources.STRING_NETWORK_ERROR_MSG);
                    }

                    Helper.ShowToastPrompt(Strings.StringResources.STRING_NETWORK_ERROR_MSG);

                    return;
                }

                JObject jObject = JObject.Parse(response.content);
                // The array is read before the listener check, so a missing key throws and the
                // listener receives null from the catch block.
                JArray statusesArray = (JArray)jObject["statuses"];

                if (RequestComplete != null)
                {
                    RequestComplete(jObject);
                    return;
                }

                if (statusesArray.Count == 0 && ListControl.ListCtrlViewModel.Count == 0)
                {
                    ListControl.SetTip(Strings.StringResources.STRING_WBSEARCH_NULL_MSG);
                    return;
                }

                for (int i = 0; i < statusesArray.Count; i++)
                {
                        WBStatus status = new WBStatus();
                        status.ItemStyle = ItemStyle;

                        WBHelper.SetStatus(ref status, statusesArray[i], wbColumn.ColumnName);

                        // Items without a thumbnail, or whose thumbnail URL contains ".gif", are
                        // left out of the grid.
                        if (!String.IsNullOrEmpty(status.ThumbnailUrl) && !status.ThumbnailUrl.Contains(".gif"))
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                ListControl.AddGridItem(status, false);
                            });
                        }
                }

                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ListControl.StartSB();
                });

                // As with the content service, an empty page marks the current page as the last.
                if (statusesArray.Count == 0)
                {
                    totalPage = curPage;
                }
            }
            catch (Exception)
            {
                if (RequestComplete != null)
                {
                    RequestComplete(null);
                    return;
                }
                // A parse failure here ends paging and shows the "nothing found" tip rather than
                // the network-error tip.
                totalPage = curPage;

                if (ListControl.ListCtrlViewModel.Count == 0)
                {
                    ListControl.SetTip(Strings.StringResources.STRING_WBSEARCH_NULL_MSG);
                }
            }
            finally
            {
                // Unlike ShowProgressBar, this hides the bar directly.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    progressBar.Visibility = Visibility.Collapsed;
                    progressBar.IsIndeterminate = false;
                });

                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    OnLoadCompleted(null,null);
                });
            }

        }

        /// <summary>
        /// Forwards to the base completion handler with null arguments, so the list leaves its
        /// loading state the same way a background-worker load does.
        /// </summary>
        private void OnLoadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            base.BackgroundWorker_RunWorkerCompleted(sender, e);
        }
    }
}
