/*
 * Loads more pages of a Weibo column into the list. On first use, LoadNextPage restores the column
 * and page number from isolated storage, then creates a SinaWeibo client with the column's access
 * token and a CartoonHelper once each. It requests the next page from Sina's home timeline, or
 * from the server's own feed when IsSina is false and FilterHelper.IsFilter is set. Both
 * completion handlers turn each returned status into a WBStatus, skip entries without a thumbnail
 * or pointing at a GIF, add the rest to ListControl and clear IsLoading. An empty page pins
 * iTotalPage to the current page, so later calls stop.
 */
using Newtonsoft.Json.Linq;
using SeldaDex._0.EngineLib;
using SeldaDex._0.EnumLib;
using SeldaDex._0.PublicInc;
using SeldaDex._0.ViewModels;
using SeldaDex._0.ViewPages.CMSModule.ViewModles;
using SeldaDex._0.ViewPages.WBModule.ViewModels;
using Newtonsoft.Json;
using QCSinaHelper;
using System;
using System.Windows;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
namespace SeldaDex._0.ViewPages.CMSModule.ViewModels
{
    public class WBLoadNextModel : LoadNextPageModel
    {
        private WBColumn.Column wbColumn;
        private SinaWeibo _sina;
        private int iPageNum;
        /// <summary>
        /// Stays zero until a page comes back empty.
        /// </summary>
        private int iTotalPage;
        private CartoonHelper _cartoon;

        public override void LoadNextPage()
        {
            base.LoadNextPage();
            if (IsLoading)
                return;
            IsLoading = true;
            if (wbColumn == null)
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KNextPage))
                {
                    IsolatedStorageSettings.ApplicationSettings.TryGetValue(AppSetting.KNextPage, out wbColumn);
                }
                else
                    return;
            }
            if (iPageNum == 0)
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KPageNum))
                {
                    IsolatedStorageSettings.ApplicationSettings.TryGetValue(AppSetting.KPageNum, out iPageNum);
                }
                else
                    return;
            }
            // A null column in settings ends here, before the helpers read its token.
            if (wbColumn == null)
                return;
            if (_sina == null)
            {
                _sina = new SinaWeibo();
                _sina.Access_Token = wbColumn.AccessToken;
                _sina.RequestComplete += new SinaWeibo.RequestCompleteEventHandler(_sina_RequestComplete);
            }
            if (_cartoon == null)
            {
                _cartoon = new CartoonHelper();
                _cartoon.HttpLoaderComplete += new WebCommonParams.HttpLoaderCompleteEventHandler(_cartoon_HttpLoaderComplete);
            }
            // Example: pages 1 to 4 are loaded and page 5 returns empty, so iTotalPage becomes 5.
            // The next call finds iPageNum equal to it and requests nothing.
            if (iPageNum == iTotalPage)
                return;
            iPageNum++;
            // Sina's timeline is used when IsSina is set or when filtering is off. Only the
            // filtered path goes to the server feed.
            if (IsSina)
            {
                _sina.Home_Line(WBHelper.KWBCount, iPageNum, WBHelper.KWBFeature);
            }
            else if (FilterHelper.IsFilter)
            {
                // The server feed pages by the StatusId of the last item already in the list, or
                // by "0" when the list is empty, so each request continues after the items already
                // shown.
                _cartoon.GetCartoon(WBHelper.AppOfficialAuthorize.LoginKey, iPageNum.ToString(), WBHelper.KWBCount.ToString(), ListControl.Count == 0 ? "0" : (ListControl[ListControl.Count - 1] as WBStatus).StatusId);
            }
            else
                _sina.Home_Line(WBHelper.KWBCount, iPageNum, WBHelper.KWBFeature);


        }

        void _cartoon_HttpLoaderComplete(object sender, string jsonStr)
        {
            try
            {
                // A null string, which CartoonHelper passes after a failed request, makes Parse
                // throw. The catch below rethrows it, and CartoonHelper's own catch then discards
                // it.
                JObject jsonValue = JObject.Parse(jsonStr);
                if (jsonValue["status"].ToString() == "ok")
                {
                    JArray statuses = jsonValue["data"] as JArray;
                    if (statuses.Count == 0)
                    {
                        iTotalPage = iPageNum;
                        return;
                    }
                    for (int i = 0; i < statuses.Count; i++)
                    {
                        WBStatus s = new WBStatus() { ItemStyle = TGridItemStyle.EDisplayMode135_135 };
                        WBHelper.SetStatusServer(ref s, statuses[i], wbColumn.ColumnName);
                        // The GIF test reads the raw "ourl" field of the JSON entry, whereas the
                        // Sina handler below tests the thumbnail URL.
                        if (string.IsNullOrEmpty(s.ThumbnailUrl) || (statuses[i]["ourl"]).ToString().Contains(".gif"))
                            continue;
                        // Each add is queued onto the UI dispatcher. Because s is declared inside
                        // the loop, each queued add captures its own status.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ListControl.Add(s);
                        });
                    }
                    IsLoading = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        void _sina_RequestComplete(WeiboSdk.SdkResponse response)
        {
            // An empty response ends the handler without adding anything.
            if (string.IsNullOrEmpty(response.content))
                return;
            JObject statuslevel = JObject.Parse(response.content);
            JArray json_statuses = (JArray)statuslevel["statuses"];
            if (json_statuses.Count == 0)
            {
                iTotalPage = iPageNum;
                return;
            }
            for (int i = 0; i < json_statuses.Count; i++)
            {
                WBStatus s = new WBStatus() { ItemStyle = TGridItemStyle.EDisplayMode135_135 };
                WBHelper.SetStatus(ref s, json_statuses[i], wbColumn.ColumnName);
                if (string.IsNullOrEmpty(s.ThumbnailUrl) || s.ThumbnailUrl.Contains(".gif"))
                    continue;

                // Unlike the server feed handler, this one adds items directly on the calling
                // thread.
                ListControl.Add(s);
            }
            IsLoading = false;
        }



    }
}
