/*
 * Drives a paged list of content-service resources on top of PageListViewModel. A CmsResHelper
 * fetches data, and its completion handler hands the response stream to the base class and
 * restarts loading from the first page. Tapping an item saves it to settings, logs an analytics
 * event and opens the display page by ID. Next-page requests are dropped while a request runs or
 * after the end-of-list toast has been shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using SeldaDex._0.EnumLib;
using SeldaDex._0.ViewModels;
using SeldaDex._0.EngineLib;
using Microsoft.Phone.Net.NetworkInformation;
using SeldaDex._0.CustomCtrl;
using SeldaDex._0.ViewPages.CMSModule.ViewModles;
using SeldaDex._0.InterFace;
using SeldaDex._0.PublicInc;
using SeldaDex._0.Resources.Strings;
using Microsoft.Xna.Framework;
using UmengSDK;

namespace SeldaDex._0.ViewModels
{
    public class CmsResListViewModel : PageListViewModel
    {
        /// <summary>
        /// The helper is created and subscribed once per view model. Its completion event is what
        /// feeds data into the list.
        /// </summary>
        protected CmsResHelper cmsResHelper;

        public CmsResListViewModel(ListInterface listCtrl)
            : base(listCtrl)
        {
            cmsResHelper = new CmsResHelper();
            cmsResHelper.HttpLoaderHandler += new CMSHttpLoaderCompleteEventHandler(CmsResHelper_HttpLoaderHandler);
        }

        public override void ListControl_ClickGridItem(object sender, int pos)
        {
            // The item at pos must be a CmsResDataModel. The list's type is copied onto it so the
            // display page can tell which list it came from.
            CmsResDataModel resData = ListControl.ListCtrlViewModel[pos] as CmsResDataModel;
            ((WebResItemViewModel)resData).CmsType = ListControl.Type;
            resData.CmsType = ListControl.Type;

            // The item is saved under its ID only once, so a copy already stored under that ID is
            // kept and not overwritten.
            if (!Helper.FileExistsSetting(resData.ID))
            {
                Helper.SaveSetting<CmsResDataModel>(resData.ID, resData);
            }

            Dictionary<String, String> dic = new Dictionary<String, String>();
            // The event payload carries the item's MsgTip under the "name" key.
            dic.Add("name", resData.MsgTip);
            UmengAnalytics.onEvent("App_Click_Cartoon", dic);

            // Only the ID travels in the query string. The display page is expected to read the
            // item back from the settings saved above.
            App.RootFrame.Navigate(new Uri("/ViewPages/CMSModule/CmsDisplayPage.xaml?id=" + resData.ID, UriKind.Relative));
        }

        public override void ListControl_LoadNextPage(object sender, RoutedEventArgs e)
        {
            // A request already in flight blocks another page load, which avoids overlapping
            // responses.
            if (cmsResHelper.IsHttpRunning())
            {
                return;
            }

            // Once the end-of-list toast has been shown, further scroll-triggered loads return
            // here, so the toast appears only once.
            if (notifyMsg)
            {
                return;
            }

            // When the last page is reached, the flag and the toast are set, and the call still
            // goes on to the base class.
            if (curPage >= totalPage)
            {
                notifyMsg = true;
                Helper.ShowToastPrompt(SeldaDex._0.Resources.Strings.StringResources.STRING_LOAD_COMPLETE_MSG);
            }

            base.ListControl_LoadNextPage(sender, e);
        }

        /// <summary>
        /// The response stream is kept in resJsonStream and the base class reloads from page one,
        /// so each completed request restarts paging.
        /// </summary>
        public virtual void CmsResHelper_HttpLoaderHandler(object sender, Stream aStream, CmsResHelper.TCmsApiType cmsApiType)
        {
            resJsonStream = aStream;
            base.LoadFirstPage();
        }
    }
}
