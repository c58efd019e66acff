/*
 * Checks for a newer app version and offers to open its Store page. CheckVersion starts an update
 * query through the Umeng SDK and subscribes UmengAnalytics_UpdateEvent. When the SDK reports an
 * available update, that handler takes over the prompt. It shows the version name and update log
 * in a message box on the deployment dispatcher, logs the user's choice as an Umeng event, and on
 * OK opens the Store detail page for the product id the SDK returned. wbVersion_OpenReadCompleted
 * gives the same prompt from a downloaded JSON version document.
 */
using System;
using System.Net;
using System.Windows;
using UmengSDK;
using System.Windows.Resources;
using System.IO;
using Newtonsoft.Json.Linq;
using Microsoft.Phone.Tasks;
using SeldaDex._0.Resources.Strings;
using SeldaDex._0.PublicInc;

namespace SeldaDex._0.EngineLib
{
    public class VersionHelper
    {

        public void CheckVersion() {
            UmengAnalytics.update(AppStatistics.UmengKey);
            UmengAnalytics.UpdateEvent += new UmengAnalytics.UpdateEventHandler(UmengAnalytics_UpdateEvent);
            
        }

        void UmengAnalytics_UpdateEvent(int statusCode, UpdateEventArgs e) {
            // Only a status code of 0, with non-null arguments and the update flag set, leads to a
            // prompt. In every other case Handled is left unset and nothing is shown.
            if (statusCode == 0 && e != null && e.update) {
                // Setting Handled before the prompt stops the SDK from showing its own upgrade
                // dialog alongside this one.
                e.Handled = true; // 该属性设置为true后SDK将不再帮你处理升级，如果你需要(比如提示升级放到你自己的界面)依据自己app升级提示方式调用showUpdate方法不会出错
                string version = e.VersionName;
                string updateLog = e.UpdateLog;
                string productId = e.ProductID;
                // Version, log and product id are copied into locals first, so the dispatched
                // lambda captures plain strings instead of the event arguments.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    string strMessage = string.Format("发现新版本【{0}】。\r为您更新了以下内容：\r{1}\r是否前去市场更新？  ", version, updateLog);
                    MessageBoxResult result = MessageBox.Show(strMessage, StringResources.STRING_VERSION_TITLE, MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        // The event names tell OK and Cancel apart in the analytics data. The
                        // wbVersion_OpenReadCompleted prompt uses the same two names.
                        UmengAnalytics.onEvent("App_Click_Version_OK");
                        MarketplaceDetailTask detailTask = new MarketplaceDetailTask();
                        detailTask.ContentIdentifier = productId;
                        detailTask.Show();
                    }
                    else
                    {
                        UmengAnalytics.onEvent("App_Click_Version_Cancel");
                    }
                });
            }
        }

        void wbVersion_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                // Reading e.Result throws if the download failed. That exception, a JSON parse
                // error, and a missing version or description key (the indexer returns null, and
                // ToString on it throws) all end in the catch, which reports the error and shows
                // no prompt.
                StreamReader reader = new StreamReader(e.Result);
                string json = reader.ReadToEnd();
                JObject modelobj = JObject.Parse(json);
                string product_ver = modelobj["version"].ToString();
                string app_key = modelobj["app_key"].ToString();
                string product_content = modelobj["description"].ToString();
                // This message adds blank lines around the description, which the SDK-based prompt
                // does not do.
                string strMessage = string.Format("发现新版本【{0}】。\r为您更新了以下内容：\r\r {1}\r\r是否前去市场更新？  ",product_ver, product_content);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    MessageBoxResult result = MessageBox.Show(strMessage, StringResources.STRING_VERSION_TITLE, MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        UmengAnalytics.onEvent("App_Click_Version_OK");
                        MarketplaceDetailTask detailTask = new MarketplaceDetailTask();
                        detailTask.ContentIdentifier = "00000000-0000-0000-0000-000000000000";
                        detailTask.Show();
                    }
                    else
                    {
                        UmengAnalytics.onEvent("App_Click_Version_Cancel");
                    }
                });
            }
            catch (Exception ex)
            {
                UmengAnalytics.reportError("Error_Version:" + ex.Message);
            }

        }

    }
}
