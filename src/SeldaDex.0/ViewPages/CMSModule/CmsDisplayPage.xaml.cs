/*
 * Page that shows a CMS item list. On first navigation it builds a CmsDisplayModel from the query
 * string values id, type and f, and sets the title from the top PageManager entry. It offers a
 * pin-to-start button unless the query carries "tile", then loads the first page. Analytics page
 * start and end calls are paired with navigation in and out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using SeldaDex._0.ViewPages.CMSModule.ViewModles;
using SeldaDex._0.EngineLib;
using SeldaDex._0.Resources.Strings;
using SeldaDex._0.ViewModels;
using Microsoft.Phone.Shell;
using SeldaDex._0.PublicInc;

namespace SeldaDex._0.ViewPages.CMSModule
{
    public partial class CmsDisplayPage : PhoneApplicationPage
    {
        private const double KActualWidth = 430;
        private const double KMoveTime = 4;
        /// <summary>
        /// Kept between navigations so that returning to the page reuses the loaded model.
        /// </summary>
        CmsDisplayModel cmsDisplayModel;
        public CmsDisplayPage()
        {
            GC.Collect();
            InitializeComponent();
            // This default bar is replaced in OnNavigatedTo whenever the query has no "tile" key.
            this.ApplicationBar = new ApplicationBarEngine().HomeScoreBar();
        }
        
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            UmengSDK.UmengAnalytics.onPageEnd("CmsDisplayPage");
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Returning to an already loaded page, for example via Back, keeps the existing model
            // and scroll state; the analytics page start still pairs the page end.
            base.OnNavigatedTo(e);
            UmengSDK.UmengAnalytics.onPageStart("CmsDisplayPage");
            if (cmsDisplayModel != null && cmsDisplayModel.IsDataLoaded)
            {
                return;
            }
            try
            {
                // "id" is required. If it is absent, the indexer throws KeyNotFoundException, the
                // catch below returns, and no model is built.
                string id = NavigationContext.QueryString["id"];
                string type = "";
                if (NavigationContext.QueryString.ContainsKey("type"))
                {
                    type = NavigationContext.QueryString["type"];
                }
                cmsDisplayModel = new CmsDisplayModel(cmsResView, id, type, ProgressBar);
                if (NavigationContext.QueryString.ContainsKey("f"))
                {
                    cmsDisplayModel.CmsFormat = NavigationContext.QueryString["f"];
                }
                else
                {
                    // With no "f" parameter, the format defaults to "a".
                    cmsDisplayModel.CmsFormat = "a";
                }

                string tileUrl = NavigationService.Source.ToString();

                string tileTitle = cmsDisplayModel.PageManager.Peek().ParentElem.MsgTip;
                PageTitle.Text = tileTitle;
                UpdateLayout();

                WebResItemViewModel parentItem = cmsDisplayModel.PageManager.Peek().ParentElem;
                string tileCountStr = AppString.KDefaultTileCartoon;
                string uriStr = parentItem.CachePath + "//" + parentItem.ImageName;
                string tileGroup = StringResources.STRING_COULUMN_CARTROON;
                bool isCount = false;
                // The new bar holds only a pin button, built from the title, the image at
                // CachePath//ImageName and this page's source URI.
                if (!NavigationContext.QueryString.ContainsKey("tile"))
                {
                    this.ApplicationBar = new ApplicationBar();
                    this.ApplicationBar.Buttons.Add(Helper.PinToStartMenu(tileTitle, uriStr, tileGroup, tileCountStr, tileUrl, isCount));
                }
                if (cmsDisplayModel.IsDataLoaded)
                {
                    return;
                }
                cmsDisplayModel.LoadFirstPage();
            }
            catch (Exception)
            {
                return;
            }
        }

        private void UpdateTitleText()
        {
            PageTitle.Text = cmsDisplayModel.PageManager.Peek().ParentElem.MsgTip;
        }

        /// <summary>
        /// Sets the title again once the layout root has loaded, reading the same MsgTip as
        /// OnNavigatedTo.
        /// </summary>
        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateTitleText();
        }
    }
}
