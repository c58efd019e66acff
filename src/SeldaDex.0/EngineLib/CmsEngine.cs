/*
 * Asks the CMS server for a device id and stores it in the app settings. GetDid builds a query
 * string with product and channel values, the app version, and an MD5 signature over the product
 * id, app key, app secret, signature string and timestamp. It adds an uppercase MD5 of the device
 * id and the device name with spaces removed, then starts an asynchronous WebClient read.
 * wb_OpenReadCompleted parses the JSON reply and saves its "data" value only when "status" is
 * "ok". Any exception in either step is swallowed, so a failure leaves the setting unchanged.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SeldaDex._0.PublicInc;
using System.Windows.Resources;
using System.IO;
using System.IO.IsolatedStorage;
using Newtonsoft.Json.Linq;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;

namespace SeldaDex._0.EngineLib
{
    public class CmsEngine
    {
        #region 获取设备ID

        /// <summary>
        /// 获取设备信息
        /// </summary>
        public void GetDid()
        {
            try
            {
                // The timestamp is read once so that the signature and the requesttime parameter
                // carry the same value.
                string time = AppString.Timestamp;//时间
                string strUrl = "";

                strUrl += "productid=" + CmsCommonParams.KProductId;
                strUrl += "&channel=" + CmsCommonParams.KMainChannel;
                strUrl += "&subchannel=" + CmsCommonParams.KSubChannel;
                strUrl += "&clientversion=" + AppString.KAppVersion;
                // The signature input is these values concatenated in this order before hashing,
                // so reordering them changes the signature.
                strUrl += "&signature=" + MD5.GetMd5String(CmsCommonParams.KProductId + AppSetting.KSignatureAppKey + AppSetting.KSignatureAppSecret + AppSetting.KSignatureString + time);
                strUrl += "&requesttime=" + time;
                strUrl += "&appkey=" + AppSetting.KSignatureAppKey;
                strUrl += "&imei=" + MD5.GetMd5String(Helper.GetDeviceID()).ToUpper();
                strUrl += "&cua=" + DeviceExtendedProperties.GetValue("DeviceName").ToString().Replace(" ", "");
                strUrl += "&verify=111";

                WebClient wc = new WebClient();
                wc.OpenReadCompleted += new OpenReadCompletedEventHandler(wb_OpenReadCompleted);
                // GetDid returns right away; the response is handled later in
                // wb_OpenReadCompleted.
                wc.OpenReadAsync(new Uri(AppString.KCMSUrl + "/cms/user/get_did?" + strUrl, UriKind.Absolute));
            }
            catch (Exception)
            {
            }
        }

        void wb_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                string strResult;
                // Reading e.Result throws when the request failed, and the empty catch below
                // absorbs it.
                using (StreamReader reader = new StreamReader(e.Result))
                    strResult = reader.ReadToEnd();

                JObject json = JObject.Parse(strResult);

                // If the "status" key is missing, the indexer returns null and ToString throws
                // into the catch.
                if (json["status"].ToString() == "ok")
                {
                    Helper.SaveSetting<string>(AppString.KDeviceDid, json["data"].ToString());
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
