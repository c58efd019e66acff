/*
 * Loads the software recommendation list. GetSoftRecommend starts a download, and the completion
 * handler reads the response into a string for the HttpLoaderComplete delegate. The consumer then
 * passes that string to LoadStream to get view models. A network error goes to the list control as
 * a tip and never reaches the delegate, and an empty data array marks the list as fully loaded.
 */
using System.IO;
using System.Net;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SeldaDex._0.Model;
using SeldaDex._0.InterFace;

namespace SeldaDex._0.EngineLib
{
    public class SoftWareRecommendHelper : WebCommonParams
    {
        /// <summary>
        /// This is a plain delegate field, not an event, so the consumer assigns or combines it
        /// directly. While it is null, a successful response is read by no one.
        /// </summary>
        public WebCommonParams.HttpLoaderCompleteEventHandler HttpLoaderComplete;

        public SoftWareRecommendHelper(ListInterface listCtrl)
        {
            ListControl = listCtrl;
            _httpRequest = new WebClient();
            _httpRequest.OpenReadCompleted += new OpenReadCompletedEventHandler(_httpRequest_OpenReadCompleted);
        }

        void _httpRequest_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                return;
            }
            // On failure only the list tip is shown, and the delegate is not called.
            if (e.Error != null)
            {
                ListControl.SetTip(SeldaDex._0.Resources.Strings.StringResources.STRING_NETWORK_ERROR_MSG);
                return;
            }
            if (HttpLoaderComplete != null)
            {
                if (e.Result == null)
                {
                    HttpLoaderComplete(sender, null);
                    return;
                }
                string strJson;
                using (StreamReader sr = new StreamReader(e.Result))
                    strJson = sr.ReadToEnd();
                HttpLoaderComplete(sender, strJson);
            }

        }

        public void GetSoftRecommend()
        {
            // A call made while a download is still running is dropped, not queued.
            if (!_httpRequest.IsBusy)
                _httpRequest.OpenReadAsync(new Uri(KServerURL2 + KSoftUrlParams(), UriKind.Absolute));
        }

        public List<SoftViewModel> LoadStream(string jsonStr)
        {
            try
            {
                List<SoftViewModel> list = new List<SoftViewModel>();
                JObject jsonValue = JObject.Parse(jsonStr);
                // Only a status of "ok" yields items. Any other status falls through and returns
                // an empty list, not null.
                if ((jsonValue["status"]).ToString() == "ok")
                {
                    JArray statuses = jsonValue["data"] as JArray;
                    // Null here means the server has no more entries: IsLoaded is set and a toast
                    // tells the user that loading is complete.
                    if (statuses.Count == 0)
                    {
                        IsLoaded=true;
                        Helper.ShowToastPrompt(SeldaDex._0.Resources.Strings.StringResources.STRING_LOAD_COMPLETE_MSG);
                        return null;
                    }
                    // Each element of data must carry name, description, picurl and appcode. A
                    // missing key makes ToString throw, which sends the whole page to the catch.
                    for (int i = 0; i < statuses.Count; i++)
                    {
                        JObject item = statuses[i] as JObject;
                        SoftViewModel model = new SoftViewModel();
                        model.Title = (item["name"]).ToString();
                        model.Content = (item["description"]).ToString();
                        model.ImageURL = (item["picurl"]).ToString();
                        model.ID = (item["appcode"]).ToString();
                        list.Add(model);
                    }
                }
                return list;
            }
            catch (System.Exception)
            {
                // Malformed JSON or a missing field lands here and is reported the same way as a
                // network error.
                ListControl.SetTip(SeldaDex._0.Resources.Strings.StringResources.STRING_NETWORK_ERROR_MSG);
                return null;
            }
        }
    }
}
