/*
 * Drives a paged grid of CMS resources for one parent element. The constructor loads the parent by
 * the ID and type name from navigation and pushes it as the only entry of PageManager; every
 * member reads that top entry. LoadFirstPage and LoadNextPage set curPage and call LoadCurPage,
 * which picks a server request by the parent's type and product flags and shows the progress bar.
 * BackgroundWorker_DoWork then parses resJsonStream, turns each record into a child item, adds it
 * to the list on the UI thread and hides the bar. A click either stores the list and position and
 * opens the zoom page for an image, or saves the item and opens a new display page for it.
 */
using SeldaDex._0.CustomCtrl;
using SeldaDex._0.ViewModels;
using SeldaDex._0.EnumLib;
using SeldaDex._0.PublicInc;
using SeldaDex._0.EngineLib;
using SeldaDex._0.Resources.Strings;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Windows;
using System.IO.IsolatedStorage;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Threading;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using SeldaDex._0.ViewPages.CMSModule.ViewModles;
using System.IO;
using UmengSDK;

namespace SeldaDex._0.ViewPages.CMSModule.ViewModles
{
    /// <summary>
    /// One level of browsing: the element whose children are being listed.
    /// </summary>
    public class CmsResPage
    {
        public CmsResDataModel ParentElem;
        public List<CmsResDataModel> PageDataCollection;

        public CmsResPage()
        {
        }
    }

    public class CmsDisplayModel : CmsResListViewModel
    {  
        /// <summary>
        /// Page size sent with every request; for page 3, LoadCurPage passes "3" and "21".
        /// </summary>
        const int KQCResCount = 21;
        private PerformanceProgressBar ProgressBar{set; get;}
        public Stack<CmsResPage> PageManager { set; get; }
        public string CmsFormat{set; get;}
        private FilterHelper _FilterHelper;
        /// <summary>
        /// strType is a class name as produced by item.GetType() in ListControl_ClickGridItem.
        /// "CmsMultProduct" casts the stored element to that class; any other value casts it to
        /// CmsProduct.
        /// </summary>
        public CmsDisplayModel(CustomListCtrl listCtrl, string strID, string strType, PerformanceProgressBar progressBar)
            : base(listCtrl)
        {
            ProgressBar = progressBar;
            PageManager = new Stack<CmsResPage>();
            PageManager.Push(new CmsResPage());
            switch (strType)
            {
                case "CmsMultProduct":
                    PageManager.Peek().ParentElem = Helper.LoadSetting<CmsResDataModel>(strID) as CmsMultProduct;
                    break;
                case "CmsProduct":
                default:
                    PageManager.Peek().ParentElem = Helper.LoadSetting<CmsResDataModel>(strID) as CmsProduct;
                    break;
            }

            // CmsResDataModel hides CmsType with its own property, so this cast reads the base
            // class's value. ListControl_ClickGridItem sets that value through the same cast.
            listCtrl.Type = ((WebResItemViewModel)PageManager.Peek().ParentElem).CmsType;
        }    

        public override void LoadFirstPage()
        {
            curPage = 1;

            //检查版本
            bool bChangeCheck = Helper.LoadSetting<bool>(AppString.KAppVersion);
            // When the stored version flag is false, FilterHelper connects to the server first and
            // the page loads from its completion callback. Otherwise the page loads at once.
            if (!bChangeCheck)
            {
                _FilterHelper = new FilterHelper();
                _FilterHelper.ConnectionCompleted += new EngineLib.ConnectionServerEventCompleted(_FilterHelper_ConnectionCompleted);
                _FilterHelper.ConnectionServer();
            }
            else
            {
                this.LoadCurPage();
            }
        }

        private void _FilterHelper_ConnectionCompleted(bool open)
        {
            // The page loads whatever the connection result in open is.
            this.LoadCurPage();
        }

        public override void LoadNextPage()
        {
            // Skips while a request is in flight, so curPage is not advanced for a page that has
            // not arrived yet.
            if (cmsResHelper.IsHttpRunning())
            {
                return;
            }
            curPage++;
            this.LoadCurPage();
            // The new page number replaces any earlier stored value; ListControl_ClickGridItem
            // writes the same key.
            if (IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KPageNum))
            {
                IsolatedStorageSettings.ApplicationSettings.Remove(AppSetting.KPageNum);
            }
            IsolatedStorageSettings.ApplicationSettings.Add(AppSetting.KPageNum, this.curPage);

        }

        public override void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(10);
            // With no response stream, the network error tip appears only if the list is still
            // empty, so items already shown stay without it.
            if (null == resJsonStream)
            {
                if (ListControl.ListCtrlViewModel.Count == 0)
                {
                    ListControl.SetTip(StringResources.STRING_NETWORK_ERROR_MSG);
                }
                return;
            }
            try
            {
                // totalPage is filled from the response through the out parameter.
                JArray data = CmsResHelper.ParseCmsResData(resJsonStream, out totalPage);
                if (null == data || data.Count == 0)
                {
                    // An empty page shows this tip even when earlier pages are already listed. The
                    // return still passes through the finally block.
                    ListControl.SetTip(StringResources.STRING_SHARE_WEIBO_TEXT_NULL);
                    return;
                }

                
                for ( int i = 0 ; i < data.Count ; i ++)
                {
                    // The kind of child built depends on the parent, not on the record: an image
                    // parent adds nothing, categories yield products, and products yield either
                    // sub-products or images.
                    switch (this.PageManager.Peek().ParentElem.Type)
                    {
                        case CmsResDataModel.TCmsResType.EImage:
                            break;
                        case CmsResDataModel.TCmsResType.ECategory:
                        case CmsResDataModel.TCmsResType.ETopCategory:
                            // product is declared inside the loop body, so each queued BeginInvoke
                            // delegate captures its own item. A variable shared across iterations
                            // would make every delegate add the last item.
                            CmsProduct product = new CmsProduct()
                            {
                                MsgTip = data[i]["name"].ToString(),
                                ID = data[i]["_id"].ToString(),
                                ItemStyle = TGridItemStyle.EDisplayMode210_210,
                            };
                            // Each product caches under a folder named after itself inside the
                            // parent's folder. For example, parent path "cache" and name "x" give
                            // "cache\x" through Path.Combine.
                            product.CachePath =
                                Path.Combine(PageManager.Peek().ParentElem.CachePath, product.MsgTip);
                            product.ThumbnailUrl = product.OriginalUrl = CmsCommonParams.KResFileUrl + data[i]["previewMap"].ToString();
                            Deployment.Current.Dispatcher.BeginInvoke(delegate()
                            {
                                ListControl.AddGridItem(product, false);

                            });
                            break;

                        case CmsResDataModel.TCmsResType.EProduct:
                            CmsProduct prodPar = this.PageManager.Peek().ParentElem as CmsProduct;
                            // A multi-leveled product lists sub-products. Their cache path joins
                            // the parent's cache path with the parent's name, not the child's.
                            if (prodPar.IsMultiLeveled)
                            {
                                CmsMultProduct productChild = new CmsMultProduct()
                                {
                                    ItemStyle = TGridItemStyle.EDisplayMode210_210,
                                    Index = data[i]["index"].ToString(),
                                    MsgTip = data[i]["name"].ToString(),
                                    ID = data[i]["_id"].ToString(),
                                    ParentId = data[i]["productId"].ToString()
                                };
                                productChild.ThumbnailUrl = productChild.OriginalUrl = CmsCommonParams.KResFileUrl + data[i]["previewMap"].ToString();
                                productChild.CachePath = Path.Combine(PageManager.Peek().ParentElem.CachePath, PageManager.Peek().ParentElem.MsgTip);
                                // IsDecoded is set true for every sub-product built here.
                                productChild.IsDecoded = true;
                                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                                {
                                    ListControl.AddGridItem(productChild, false);

                                });
                            }
                            else
                            {
                                // Images use the record's "path" as both URLs, without the
                                // KResFileUrl prefix that products get, and the smaller 140x196
                                // item style.
                                CmsResDataModel productImage = new CmsResDataModel(CmsResDataModel.TCmsResType.EImage)
                                {
                                    ItemStyle = TGridItemStyle.EDisplayMode140_196,
                                };
                                productImage.ThumbnailUrl = productImage.OriginalUrl = data[i]["path"].ToString();
                                productImage.ImageName = data[i]["name"].ToString();
                                productImage.CachePath = Path.Combine(PageManager.Peek().ParentElem.CachePath, PageManager.Peek().ParentElem.MsgTip);
                                // The original image shares the thumbnail's cache folder.
                                productImage.OriginlCachePath = productImage.CachePath;

                                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                                {
                                    ListControl.AddGridItem(productImage, false);

                                });
                            }
                            break;
                        default:
                            break;
                    }
                }
                // A multi-leveled parent starts the topic storyboard; any other parent starts the
                // standard one.
                CmsProduct parentElement = this.PageManager.Peek().ParentElem as CmsProduct;
                if (parentElement.IsMultiLeveled)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(delegate()
                    {
                        ListControl.StartTopicSB();

                    });
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(delegate()
                    {
                        ListControl.StartSB();
                    });
                }
            }
            catch (Exception)
            {
                // Any exception while parsing or building items lands here. As in the null-stream
                // case, the tip only appears on an empty list.
                if (ListControl.ListCtrlViewModel.Count == 0)
                {
                    ListControl.SetTip(StringResources.STRING_NETWORK_ERROR_MSG);
                }
            }
            finally
            {
                // Clearing resJsonStream means a later run without a fresh response takes the
                // null-stream branch instead of parsing this one again.
                IsDataLoaded = true;
                resJsonStream = null;
                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                    // The bar belongs to the UI thread, so it is hidden through the dispatcher;
                    // LoadCurPage is what showed it.
                    ProgressBar.Visibility = Visibility.Collapsed;
                    ProgressBar.IsIndeterminate = false;
                });
            }
        }

        public override void ListControl_ClickGridItem(object sender, int pos)
        {
            // pos indexes the list control's view model collection.
            CmsResDataModel item = ListControl.ListCtrlViewModel[pos] as CmsResDataModel;
            if (item.Type == CmsResDataModel.TCmsResType.EImage)
            {
                // The whole list, the clicked index, the parent product and the current page are
                // stored in application settings before the zoom page opens. Each key is removed
                // first because Add rejects an existing key.
                if (IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KListViewModel))
                {
                    IsolatedStorageSettings.ApplicationSettings.Remove(AppSetting.KListViewModel);
                }
                IsolatedStorageSettings.ApplicationSettings.Add(AppSetting.KListViewModel, ListControl.ListCtrlViewModel);

                if (IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KFocusItemIndex))
                {
                    IsolatedStorageSettings.ApplicationSettings.Remove(AppSetting.KFocusItemIndex);
                }
                IsolatedStorageSettings.ApplicationSettings.Add(AppSetting.KFocusItemIndex, pos);

                //存储当前页面对象信息
                if (IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KNextPage))
                {
                    IsolatedStorageSettings.ApplicationSettings.Remove(AppSetting.KNextPage);
                }
                IsolatedStorageSettings.ApplicationSettings.Add(AppSetting.KNextPage, this.PageManager.Peek().ParentElem as CmsProduct);

                //存储当前页码
                if (IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KPageNum))
                {
                    IsolatedStorageSettings.ApplicationSettings.Remove(AppSetting.KPageNum);
                }
                IsolatedStorageSettings.ApplicationSettings.Add(AppSetting.KPageNum, this.curPage);

                App.RootFrame.Navigate(new Uri("/ViewPages/CMSModule/CmsZoomPage.xaml?form=cms", UriKind.Relative));
            }
            else
            {
                // The list's type is set on both the hiding property of CmsResDataModel and the
                // base WebResItemViewModel property. The next page's constructor reads the base
                // one.
                item.CmsType = ListControl.Type;
                ((WebResItemViewModel)item).CmsType = ListControl.Type;
                // An item already saved under its ID is kept as it is. The new display page's
                // constructor loads the item by this ID.
                if (!Helper.FileExistsSetting(item.ID))
                {
                    Helper.SaveSetting<CmsResDataModel>(item.ID, item);
                }
                string strPara = "?id=" + item.ID;
                // The class name becomes the type argument the constructor switches on. A
                // CmsMultProduct with ID "42" yields "?id=42&type=CmsMultProduct", and
                // "&tile=false" is appended below.
                strPara += "&type=" + item.GetType().UnderlyingSystemType.Name;

                Dictionary<string, string> sDict = new Dictionary<string, string>();
                sDict.Add("name", item.MsgTip.ToString());
                // The clicked item's name is logged to Umeng as a chapter click.
                UmengAnalytics.onEvent("App_Click_Cartoon_Chapter", sDict);
                App.RootFrame.Navigate(new Uri("/ViewPages/CMSModule/CmsDisplayPage.xaml" + strPara + "&tile=false", UriKind.Relative));
            }
        }

        private void LoadCurPage()
        {
            // Categories request a product list, and products request one of three lists chosen by
            // their flags. Top categories and images send no request.
            switch (PageManager.Peek().ParentElem.Type)
            {
                case CmsResDataModel.TCmsResType.ECategory:
                    cmsResHelper.QCResGetProductList(PageManager.Peek().ParentElem.ID, curPage.ToString(), KQCResCount.ToString());
                    break;
                case CmsResDataModel.TCmsResType.EProduct:
                    CmsProduct curProduct = this.PageManager.Peek().ParentElem as CmsProduct;
                    // Multi-leveled products fetch sub-products. A multi-child product fetches its
                    // files with its parent's ID as well as its own. Any other product fetches its
                    // file list and passes CmsFormat.
                    if (curProduct.IsMultiLeveled)
                    {
                        cmsResHelper.QCResGetSubList(curProduct.ID, curPage.ToString(), KQCResCount.ToString());
                    }
                    else if (curProduct.IsMultiChild)
                    {
                        CmsMultProduct ParentNode = curProduct as CmsMultProduct;
                        cmsResHelper.QCResGetSubFile(ParentNode.ParentId, curProduct.ID, curPage.ToString(), KQCResCount.ToString());
                    }
                    else
                    {
                        cmsResHelper.QCResGetFileList(curProduct.ID, curPage.ToString(), KQCResCount.ToString(), this.CmsFormat);
                    }
                    break;
                default:
                    break;
            }
            // The bar shows as busy until BackgroundWorker_DoWork hides it in its finally block.
            ProgressBar.Visibility = Visibility.Visible;
            ProgressBar.IsIndeterminate = true;
        }

    }

}
