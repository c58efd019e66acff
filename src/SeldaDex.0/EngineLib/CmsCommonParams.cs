using System;
using System.Windows;
using System.IO.IsolatedStorage;


namespace SeldaDex._0.EngineLib
{
    public class CmsCommonParams
    {
        /// <summary>
        /// 访问的网址URL
        /// </summary>
        public const string KUrl = "http://da.contenthub.example/core/entry";
        /// <summary>
        /// 资源路径
        /// </summary>
        public static readonly string KResFileUrl = "http://d.contenthub.example/cms/resfile/";

        /// <summary>
        /// 用户的唯一标识ID
        /// </summary>
        public static string KUid = Helper.GetDeviceUID();
        /// <summary>
        /// 用户的session id
        /// </summary>
        public static string KSid = "YOUR_SESSION_ID";
        /// <summary>
        /// 手机唯一序列号
        /// </summary>
        public static string KImei = MD5.GetMd5String(Helper.GetDeviceID()).ToUpper();
        /// <summary>
        /// 主渠道名
        /// </summary>
        public static readonly string KMainChannel = "0029";
        /// <summary>
        /// 子渠道名
        /// </summary>
        public static readonly string KSubChannel = "0001";
        /// <summary>
        /// 客户端版本号
        /// </summary>
        public static readonly string KVer = "111";
        /// <summary>
        /// 产品即MBPS,版权方产品的id
        /// </summary>
        public static readonly string KProductId = "80";
        /// <summary>
        /// 客户端平台名称如：android、wp、winpc,pc web 将此类信息放入一个String 字符串：
        /// </summary>
        public static readonly string KUserAgent = "WP";
        /// <summary>
        /// 设备类型
        /// </summary>
        public static readonly string KPlatformdes = "WP";
        /// <summary>
        /// 分辨率
        /// </summary>
        public static readonly string KResolution = "0,0";

        /// <summary>
        /// 扩展信息
        /// </summary>
        public static readonly string KExInfo = "p2spformat_v:20101224%%p2spdomain_t:20101224";
        /// <summary>
        /// CMS连接应用名称
        /// </summary>
        public static readonly string KAppName = "";

        /// <summary>
        /// 随机字符串
        /// </summary>
        public static readonly string KRandomStr = "YOUR_RANDOM_STRING";
    }
}
