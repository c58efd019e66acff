/*
 * Loads more pages of CMS images into the list. On first use, LoadNextPage restores the current
 * page number and the shown product from isolated storage. It then asks CmsResHelper for the next
 * page: as a sub-file list when the product has multiple children, or as a plain file list
 * otherwise. The completion handler parses the returned array, builds an image model for each
 * entry and adds it to ListControl.
 */
using SeldaDex._0.EngineLib;
using SeldaDex._0.EnumLib;
using SeldaDex._0.Resources.Strings;
using SeldaDex._0.PublicInc;
using SeldaDex._0.ViewPages.CMSModule.ViewModles;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.IO.IsolatedStorage;
namespace SeldaDex._0.ViewPages.CMSModule.ViewModels
{
    public class CMSLoadNextModel : LoadNextPageModel
    {
        /// <summary>
        /// Created once and reused, so only one completion handler is attached.
        /// </summary>
        private CmsResHelper _cmsResHelper;
        private CmsProduct _cmsProduct;
        private int iPageNum;
        private int iTotalPage;

        public override void LoadNextPage()
        {
            base.LoadNextPage();
            if (IsLoading)
                return;
            IsLoading = true;
            if (_cmsResHelper == null)
            {
                _cmsResHelper = new CmsResHelper();
                _cmsResHelper.HttpLoaderHandler += new CMSHttpLoaderCompleteEventHandler(_cmsResHelper_HttpLoaderHandler);
            }
            // A page number of zero means nothing has been restored yet. If no page number was
            // saved, the call ends without making a request.
            if (iPageNum == 0)
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KPageNum))
                {
                    IsolatedStorageSettings.ApplicationSettings.TryGetValue(AppSetting.KPageNum, out iPageNum);
                }
                else
                    return;
            }
            if (_cmsProduct == null)
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KNextPage))
                {
                    IsolatedStorageSettings.ApplicationSettings.TryGetValue(AppSetting.KNextPage, out _cmsProduct);
                }
                else
                    return;
            }
            // Example: a stored page of 2 becomes 3, so page 3 is requested with KMaxFrameNum
            // items per page.
            iPageNum++;
            try
            {
                if (_cmsProduct.IsMultiChild)
                {
                    // A multi-child product is requested by its parent's id together with its own
                    // id.
                    CmsMultProduct item = _cmsProduct as CmsMultProduct;
                    _cmsResHelper.QCResGetSubFile(item.ParentId, _cmsProduct.ID, iPageNum.ToString(), AppString.KMaxFrameNum.ToString());
                }
                else
                    _cmsResHelper.QCResGetFileList(_cmsProduct.ID, iPageNum.ToString(), AppString.KMaxFrameNum.ToString(), Format);
            }
            catch (Exception)
            {
            }

        }

        private void _cmsResHelper_HttpLoaderHandler(object sender, System.IO.Stream aStream, CmsResHelper.TCmsApiType cmsApiType)
        {
            // ParseCmsResData also writes the total page count into iTotalPage through its out
            // parameter.
            JArray statuses = CmsResHelper.ParseCmsResData(aStream, out iTotalPage);
            // An empty array shows the load-complete toast and returns without adding items.
            if (statuses.Count == 0)
            {
                Helper.ShowToastPrompt(SeldaDex._0.Resources.Strings.StringResources.STRING_LOAD_COMPLETE_MSG);
                return;
            }
            for (int i = 0; i < statuses.Count; i++)
            {
                CmsResDataModel cmsItem = new CmsResDataModel(CmsResDataModel.TCmsResType.EImage);
                // Thumbnail and original share the same path, and every item on the page gets the
                // same cache folder, built from the product's CachePath and MsgTip.
                cmsItem.ThumbnailUrl = cmsItem.OriginalUrl = statuses[i]["path"].ToString();
                cmsItem.ImageName = statuses[i]["name"].ToString();
                cmsItem.CachePath = System.IO.Path.Combine(_cmsProduct.CachePath, _cmsProduct.MsgTip);
                cmsItem.OriginlCachePath = cmsItem.CachePath;
                ListControl.Add(cmsItem);
            }
            // The flag is cleared only after all items are added, which lets the next LoadNextPage
            // call go ahead.
            IsLoading = false;
        }

    }

}
