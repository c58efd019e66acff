/*
 * Downloads the ad list from the CMS and turns each JSON entry into an ADModel. It feeds the
 * models to the ADinterface control through the UI dispatcher. LoadAD only starts the request; the
 * completion handler builds the whole sequence. That sequence is the last server entry, a local
 * "software recommendation" entry, every entry for this product, and the local entry again. The
 * handler then sets the control's Count and starts its timer. Failures and empty answers go to
 * LoadError instead.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;
using SeldaDex._0.EngineLib;
using SeldaDex._0.InterFace;
using SeldaDex._0.Model;
using SeldaDex._0.EnumLib;
using System.IO;
using System.Windows;
using SeldaDex._0.ViewModels;
using System.Threading;

namespace SeldaDex._0.ViewModels
{
    public class ADViewModel : WebCommonParams
    {
        public List<ADModel> ADList { get; set; }

        /// <summary>
        /// Receives every result and error of the load.
        /// </summary>
        private ADinterface AdControl;

        public ADViewModel(ADinterface ad)
        {
            ADList = new List<ADModel>();
            AdControl = ad;
        }

        /// <summary>
        /// The TGet_ADS entry's URL from CMSHTTPFORM, plus the shared public query parameters and
        /// the platform. LoadAD prefixes it with KServerURL2.
        /// </summary>
        private string KAdPar
        {
            get
            {
                string param = WebCommonParams.CMSHTTPFORM[(int)THttpEnum.TGet_ADS].HttpUrl + "?" + PublicParams();
                param += "&platform=WP7";
                return param;
            }
        }
        public void LoadAD()
        {
            WebClient webLoad = new WebClient();
            //Json获得成功执行方法
            webLoad.OpenReadCompleted += new OpenReadCompletedEventHandler(webLoad_OpenReadCompleted);
            // Each call uses a new WebClient. ADList is never cleared, so a second load appends to
            // the items from the first.
            webLoad.OpenReadAsync(new Uri(KServerURL2 + KAdPar, UriKind.Absolute));
        }

        /// <summary>
        /// Maps ad_image, ad_name and ad_url onto an ADModel. The "type" query parameter of ad_url
        /// then picks the ADType and its extra fields. For example, "...?type=app&amp;id=12" gives
        /// EApp with ID "12". Link stays equal to ad_url except for "website", which takes
        /// targetUrl. An unknown type leaves Type at its default.
        /// </summary>
        private ADModel GetADModel(JObject jobj)
        {
            ADModel adModel = new ADModel();
            adModel.ImageURL = jobj["ad_image"].ToString();
            adModel.Text = jobj["ad_name"].ToString();
            adModel.URL = adModel.Link = jobj["ad_url"].ToString();
            switch (Helper.GetUrlParameter(adModel.URL, "type"))
            {
                case "weibo":
                    adModel.Type = ADType.EWeibo;
                    adModel.UserName = Helper.GetUrlParameter(adModel.URL, "uid");
                    adModel.Password = Helper.GetUrlParameter(adModel.URL, "pwd");
                    break;
                case "website":
                    adModel.Type = ADType.EWebsite;
                    adModel.Link = Helper.GetUrlParameter(adModel.URL, "targetUrl");
                    break;
                case "app":
                    adModel.Type = ADType.EApp;
                    adModel.ID = Helper.GetUrlParameter(adModel.URL, "id");
                    break;
                case "cms":
                    adModel.Type = ADType.ECms;
                    adModel.ID = Helper.GetUrlParameter(adModel.URL, "id");
                    break;
                default:
                    break;
            }
            return adModel;

        }

        void webLoad_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // && binds tighter than ||, so this reads (e != null && e.Error != null) || e.Result
            // == null.
            if (e != null && e.Error != null || e.Result == null)
            {
                AdControl.LoadError();
                return;
            }
            string resData;
            using (StreamReader cmsResUrlSR = new StreamReader(e.Result))
                resData = cmsResUrlSR.ReadToEnd();
            // The body must be a JSON object with a "status" string and a "data" array.
            JObject jrd = JObject.Parse(resData);
            JArray jrdlist = jrd["data"] as JArray;
            // An answer without ads is reported like a failed one.
            if (jrd["status"].ToString() != "ok" || jrdlist.Count == 0)
            {
                AdControl.LoadError();
                return;
            }
            // The last server entry is shown first. It can appear again in the loop below if its
            // productId matches.
            ADModel lastmodel=GetADModel(jrdlist[jrdlist.Count - 1] as JObject);
            ADList.Add(lastmodel);
            // Items go into ADList at once, but the control receives them in the order these
            // UI-thread calls are queued.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
               AdControl.Add(lastmodel);
            });
            System.Threading.Thread.Sleep(100);

            // A local entry that opens an in-app page and is not sent by the server. The same
            // instance is added here and again at the end.
            ADModel admodel = new ADModel();
            admodel.Text = "软件推荐";
            admodel.ImageURL = "/Resources/Images/software.jpg";
            admodel.Type = ADType.ELocal;
            admodel.Link = "/ViewPages/SoftWareRecommend.xaml";
            ADList.Add(admodel);
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                AdControl.Add(admodel);
            });


            // Only entries whose ad_url carries this app's productId are kept.
            for (int i = 0; i < jrdlist.Count; i++)
            {
                ADModel model = GetADModel(jrdlist[i] as JObject);
                if (Helper.GetUrlParameter(model.URL, "productId") == CmsCommonParams.KProductId)
                {
                    ADList.Add(model);
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        AdControl.Add(model);
                    });
                    System.Threading.Thread.Sleep(100);
                }

            }
            // Count is set before the trailing local entry is added. With 2 matching entries,
            // ADList holds 4 here, Count becomes 3, and the list ends with 5.
            AdControl.Count=ADList.Count-1;
            ADList.Add(admodel);
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                AdControl.Add(admodel);
            });
            // Called on the handler's thread, so some of the queued Add calls may not have run
            // yet.
            AdControl.StartTime();
        }
    }
}
