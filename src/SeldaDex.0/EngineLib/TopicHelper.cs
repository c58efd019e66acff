/*
 * Loads paged topic lists. GetTopic(page) requests one page, the completion handler reads the
 * response into a string for the HttpLoaderComplete delegate, and LoadStream turns a response
 * stream into TopicItemViewModel items. A network error both shows a tip on the list control and
 * calls the delegate with null, so the consumer learns that the request ended. A page with an
 * empty data array sets IsLoaded and shows the load-complete toast.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Newtonsoft.Json.Linq;
using SeldaDex._0.ViewModels;

namespace SeldaDex._0.EngineLib
{
    public class TopicHelper : WebCommonParams
    {

        /// <summary>
        /// A public delegate field that the owner assigns before calling GetTopic.
        /// </summary>
        public WebCommonParams.HttpLoaderCompleteEventHandler HttpLoaderComplete;

        public TopicHelper(InterFace.ListInterface listCtrl)
        {
            ListControl = listCtrl;
            _httpRequest = new WebClient();
            _httpRequest.OpenReadCompleted += new OpenReadCompletedEventHandler(_httpRequest_OpenReadCompleted);
        }

        public void GetTopic(int page)
        {
            // The page number goes into KTopicUrlParams. A request made while another is still
            // running is dropped.
            if (!_httpRequest.IsBusy)
                _httpRequest.OpenReadAsync(new Uri(KServerURL2 + KTopicUrlParams(page), UriKind.Absolute));
        }

        void _httpRequest_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                return;
            }
            if (e.Error != null)
            {
                ListControl.SetTip(SeldaDex._0.Resources.Strings.StringResources.STRING_NETWORK_ERROR_MSG);
                HttpLoaderComplete(sender, null);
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

        /// <summary>
        /// Takes the raw stream, not a string, and reads it to the end itself before parsing.
        /// </summary>
        public List<TopicItemViewModel> LoadStream( Stream resStream)
        {
            try
            {
                List<TopicItemViewModel> list = new List<TopicItemViewModel>();
                StreamReader sr = new StreamReader(resStream);
                string jsonStr = sr.ReadToEnd();
                JObject jsonValue = JObject.Parse(jsonStr);
                if ((jsonValue["status"]).ToString() == "ok")
                {
                    JArray statuses = jsonValue["data"] as JArray;
                    // An empty page returns null, not an empty list, so callers must check for
                    // null before using the result.
                    if (statuses.Count == 0)
                    {
                        IsLoaded=true;
                        Helper.ShowToastPrompt(SeldaDex._0.Resources.Strings.StringResources.STRING_LOAD_COMPLETE_MSG);
                        return null;
                    }
                    // Every field is read with ToString. A key missing from any one element throws
                    // and sends the whole page to the catch, so no items from that page are
                    // returned.
                    for (int i = 0; i < statuses.Count; i++)
                    {
                        JObject item = statuses[i] as JObject;
                        TopicItemViewModel model = new TopicItemViewModel();
                        model.Title = (item["title"]).ToString();
                        model.Content = (item["description"]).ToString();
                        model.UserID = (item["account_name"]).ToString();
                        model.ScreenName = (item["screen_name"]).ToString();
                        model.Password = (item["password"]).ToString();
                        model.ImageURL = (item["picurl"]).ToString();
                        list.Add(model);    
                    }
                }
                return list;
            }
            catch (System.Exception)
            {
                // Both malformed JSON and a missing field are reported with the network error tip.
                ListControl.SetTip(SeldaDex._0.Resources.Strings.StringResources.STRING_NETWORK_ERROR_MSG);
                return null;
            }
        }
    }
}
