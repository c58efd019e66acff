/*
 * Serves as the shared base for the network helpers. It holds the endpoint table, builds the
 * common query string that each request carries, including a signature, and assembles the request
 * paths for topics, app recommendations, cartoon channels and Weibo capture. Each builder picks
 * its path from CMSHTTPFORM by THttpEnum value and appends PublicParams before its own arguments.
 * The builders return a path and query with no host.
 */
using System;
using System.Net;
using SeldaDex._0.EnumLib;
using SeldaDex._0.InterFace;
using SeldaDex._0.PublicInc;

namespace SeldaDex._0.EngineLib
{
    /// <summary>
    /// 通信共同参数
    /// </summary>
    public class WebCommonParams
    {
        private const string KSecret_key = "YOUR_SECRET_KEY";

        // 服务器URL
        protected const string KServerURL2 = "http://api.picservice.example/garravik";

        protected const string KServerStatus = "http://d.picservice.example/qc_pic/wp/status/cartoon/";

        protected WebClient _httpRequest;

        /// <summary>
        /// Marks that no further pages are available; TopicListViewModel sets it when a topic page
        /// returns no data and checks it before loading the next page.
        /// </summary>
        public bool IsLoaded;

        /// <summary>
        /// 协议ArrayList
        /// </summary>
        protected static CMSHttpArgs[] CMSHTTPFORM =  
        {
            new CMSHttpArgs
            {
                // The table is indexed by casting a THttpEnum to int, so each entry's position
                // must equal its HttpType's numeric value; inserting or reordering entries would
                // make the builders pick the wrong path. Method records whether the endpoint is
                // called with POST or GET.
                HttpType = THttpEnum.TRecommend_Weibo,
                Method = THttpMethod.Post,
                HttpUrl = "/garravik/weibo/recommend_weibo"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TColcategory,
                Method = THttpMethod.Post,
                HttpUrl = "/garravik/weibo/get_colcategory"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TChannel,
                Method = THttpMethod.Post,
                HttpUrl = "/garravik/weibo/channel"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TImage,
                Method = THttpMethod.Post,
                HttpUrl = "/garravik/weibo/image"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TFavor,
                Method = THttpMethod.Post,
                HttpUrl = "/garravik/weibo/favor"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TCapture,
                Method = THttpMethod.Post,
                HttpUrl = "/garravik/weibo/capture"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TFuzzy_search_wbacc,
                Method = THttpMethod.Post,
                HttpUrl = "/garravik/weibo/fuzzy_search_wbacc"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TCommentreplycount,
                Method = THttpMethod.Post,
                HttpUrl = "/garravik/weibo/get_weibo_commentreplycount"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TComments,
                Method = THttpMethod.Post,
                HttpUrl = "/garravik/weibo/get_wb_comments"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TSearch_weibo_bykword,
                Method = THttpMethod.Post,
                HttpUrl = "/garravik/weibo/search_weibo_bykword"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TRecommend_keyword,
                Method = THttpMethod.Post,
                HttpUrl = "/garravik/keyword/apis/recommend_keyword"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TFunction_toggle,
                Method = THttpMethod.Get,
                HttpUrl = "/garravik/manage/apis/function_toggle"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TRecommend_apps,
                Method = THttpMethod.Get,
                HttpUrl = "/garravik/manage/apis/recommend_apps"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TWbcapture,
                Method = THttpMethod.Get,
                HttpUrl = "/garravik/wbcapture/wbcapture"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TColbycategory,
                Method = THttpMethod.Post,
                HttpUrl = "/garravik/weibo/get_colbycategory"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TWallpaper_show,
                Method = THttpMethod.Post,
                HttpUrl = "/garravik/manage/apis/wallpaper_show"
            },
            new CMSHttpArgs
            {
                HttpType = THttpEnum.TGet_ADS,
                Method = THttpMethod.Get,
                HttpUrl = "/garravik/statistc/get_ad_productid"
            }
        };

        /// <summary>
        /// Signature for completion callbacks that hand over the raw JSON text of a response.
        /// </summary>
        public delegate void HttpLoaderCompleteEventHandler(object sender, string strJson);

        protected ListInterface ListControl { get; set; }

        /// <summary>
        /// 公共参数
        /// </summary>
        /// <returns>共同参数</returns>
        protected static string PublicParams()
        {
            // The timestamp is read once, so the value hashed into the signature and the
            // requesttime value sent with it are identical.
            string strUrl = "";
            string Timestamp = AppString.Timestamp;

            // The device id comes from saved settings; none of the values in this string are
            // URL-encoded.
            strUrl += "did=" + Helper.LoadSetting<string>(AppString.KDeviceDid);
            strUrl += "&productid=" + CmsCommonParams.KProductId;
            strUrl += "&channel=" + CmsCommonParams.KMainChannel;
            strUrl += "&subchannel=" + CmsCommonParams.KSubChannel;
            strUrl += "&clientversion=" + AppString.KAppVersion;
            // The signature is the MD5 of product id, app key, app secret, signature string and
            // timestamp, concatenated in that order; the secret is not part of the query, only the
            // key and the timestamp are.
            strUrl += "&signature=" +
                      MD5.GetMd5String(CmsCommonParams.KProductId + AppSetting.KSignatureAppKey + AppSetting.KSignatureAppSecret + AppSetting.KSignatureString+ Timestamp);
            strUrl += "&requesttime=" + Timestamp;
            strUrl += "&appkey=" + AppSetting.KSignatureAppKey;
            return strUrl;
        }

        /// <summary>
        /// 话题请求连接
        /// </summary>
        /// <param name="page">当前页</param>
        /// <returns>返回Url</returns>
        protected string KTopicUrlParams(int page)
        {
            // For page 2 this yields the wallpaper_show path, "?", the common parameters, then
            // &page=2&type=cartoon&count=100.
            string strUrl = CMSHTTPFORM[(int)THttpEnum.TWallpaper_show].HttpUrl + "?" + PublicParams();
            strUrl += "&page=" + page;
            strUrl += "&type=cartoon";
            strUrl += "&count=100";
            return strUrl;
        }

        /// <summary>
        /// 软件通知请求连接
        /// </summary>
        /// <returns></returns>
        protected string KSoftUrlParams()
        {
            string strUrl = CMSHTTPFORM[(int)THttpEnum.TRecommend_apps].HttpUrl + "?" + PublicParams();
            // Only the app name is encoded; the platform value is fixed.
            strUrl += "&name=" + System.Net.HttpUtility.UrlEncode(AppString.KAppName);
            strUrl += "&platform=WP7";
            return strUrl;
        }

        /// <summary>
        /// 原创动漫请求连接
        /// </summary>
        /// <param name="account_name"> 账户名称</param>
        /// <param name="page"> 页码</param>
        /// <param name="count"> 单页条数</param>
        /// <param name="min_wbid"> id最小值</param>
        /// <returns> 返回Url</returns>
        protected string KCartoonSource(string account_name, string page, string count, string min_wbid)
        {
            // This overload reads a channel account through the channel endpoint with a fixed
            // 480x800 preview and resolution; page, count and min_wbid are appended as given,
            // without encoding.
            string strUrl = CMSHTTPFORM[(int)THttpEnum.TChannel].HttpUrl + "?" + PublicParams();
            strUrl += "&account_name=" + System.Net.HttpUtility.UrlEncode(account_name);
            strUrl += "&min_wbid=" + min_wbid;
            strUrl += "&page=" + page;
            strUrl += "&count=" + count;
            strUrl += "&preview=480x800";
            strUrl += "&resolution=480x800";
            return strUrl;
        }

        /// <summary>
        /// 微博动漫请求连接
        /// </summary>
        /// <param name="account_name"> 账户名称</param>
        /// <param name="pwd"> 密码</param>
        /// <param name="page">页码</param>
        /// <param name="count"> 单页条数</param>
        /// <param name="min_wbid"> id最小值</param>
        /// <returns> 返回Url</returns>
        protected string KCartoonSource(string account_name, string pwd, string page, string count, string min_wbid)
        {
            // The five-argument overload targets the Weibo capture endpoint instead, sending the
            // encoded account name and password and vendor sinawb.
            string strUrl = CMSHTTPFORM[(int)THttpEnum.TWbcapture].HttpUrl + "?" + PublicParams();
            strUrl += "&account_name=" + System.Net.HttpUtility.UrlEncode(account_name);
            strUrl += "&password=" + System.Net.HttpUtility.UrlEncode(pwd);
            strUrl += "&min_wbid=" + min_wbid;
            strUrl += "&page=" + page;
            strUrl += "&count=" + count;
            strUrl += "&vendor=sinawb";
            return strUrl;
        }

        /// <summary>
        /// 过滤开关文件名（主版本.次版本）
        /// </summary>
        /// <returns>版本号</returns>
        protected static string KFilterFileName()
        {
            // Keeps the first two dot-separated parts: "2.1.3" gives "2.1". A version without a
            // dot has only one part, and versions[1] then throws IndexOutOfRangeException.
            string[] versions = AppString.KAppVersion.Split(new char[] { '.' });
            return versions[0] + "." + versions[1];
        }
    }
}
