/*
 * Holds the app-wide settings as static fields: service and version URLs, resource and cache
 * paths, config file names, regular expressions and a few counts. Other classes read these fields
 * directly. Most are plain values that any code can reassign. Two getters compute a new value on
 * every read: a seconds timestamp and a rotating default picture path.
 */
using System;
using System.Reflection;


namespace SeldaDex._0.PublicInc
{
    /// <summary>
    /// 全局字符串类
    /// </summary>
    public class AppString
    {
        /// <summary>
        /// Whole seconds from the date parsed from the literal up to DateTime.Now, truncated by the
        /// int cast. Because Now is local time, the count includes the device's time zone offset.
        /// </summary>
        public static string Timestamp { get { return ((int)(DateTime.Now - Convert.ToDateTime("1970 - 1 - 1")).TotalSeconds).ToString(); } }
        public static string KDeviceDid = "DeviceDid";

        /// <summary>
        /// cms外网服务地址
        /// </summary>
        public static string KCMSUrl = "http://api.normeto.com/cms";
        /// <summary>
        /// 微博请求超时错误码
        /// </summary>
        public static string KWBLoginTimeOutCode = "21315,21327,21332";
        /// <summary>
        /// 用于识别core版本服务器上相关信息文件
        /// </summary>
        public static string KVersionURL = "http://d.normeto.com/qc_pic/wp/version/cartoon.json";
        /// <summary>
        /// 用于识别core版本的标识
        /// </summary>
        public static string KVersionStatus = "Version";
        /// <summary>
        /// 当前应用设计的程序版本
        /// </summary>
        public static string KAppVersion = new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version.ToString();
        /// <summary>
        /// 当前应用程序的名字
        /// </summary>
        public static string KAppName = "爱漫画";
        public static string KAppWBFlowMessage = "（#爱漫画微博# http://t.cn/zW9UVwx）";

        /// <summary>
        /// A single character class, so each match is one character. The set is full-width braces,
        /// slash, colon, asterisk, question mark, double quote, angle brackets and pipe. The
        /// backslash in the literal only escapes the colon inside the class.
        /// </summary>
        public static string KFolderRegex = "([｛/\\:*?\"<>|｝])";
        //微博内容解析正则表达式
        public static string KWBStatusRegex = @"(http://t.cn/[a-zA-Z0-9]{6,7})|(@([^\@|.|^ |^】|^【|^\[^\]|^,|^，^.|^。|^：|^:|^#|^(|^)|^（|^）|^{|^}]+))|(#([^\\#|.]+)#)";
        /// <summary>
        /// apple挂载目录名
        /// </summary>
        public static string KShellContent = "/Shared/ShellContent/";
        /// <summary>
        /// Relative path with no leading slash. CartoonListViewModel opens it with
        /// Application.GetResourceStream and UriKind.Relative when filtering is off.
        /// </summary>
        public static string KFilterCartoonCfg = "Resources/Settings/CartoonFilter.json";
        /// <summary>
        /// 默认图片错误路径
        /// </summary>
        public static string KDefaultError = "/Resources/Images/Error.jpg";
        /// <summary>
        /// 漫画瓷贴的缺省图
        /// </summary>
        public static string KDefaultTileCartoon = "/Resources/Images/CartoonTile.png";
        /// <summary>
        /// Shared counter for KDefaultPic. It starts at 0 and is never reset.
        /// </summary>
        private static int _kdefaultNum = 0;
        public static string KDefaultPic { 
            get {
                // Each read advances the counter and wraps after 3: 0→1, 1→2, 2→3, 3→1. Successive
                // reads therefore cycle through 1.jpg, 2.jpg and 3.jpg, starting with 1.jpg.
                _kdefaultNum=_kdefaultNum>=3?1:_kdefaultNum+1;
                return String.Format("SeldaDex.0;component/Resources/Images/default/{0}.jpg", _kdefaultNum);
            }
        }
        /// <summary>
        /// ListBox控件长按后出现ContextMenu自动创建Item是，绑定的菜单项名字
        /// </summary>
        public static string KSharList = "SharList";
        /// <summary>
        /// 收藏的保存路径
        /// </summary>
        public static string KFavoritePath = "/Favorite";
        /// <summary>
        /// 漫画缓存的总目录
        /// </summary>
        public static string KCartoonCacheRootPath = "/Cartoon/";
        /// <summary>
        /// 壁纸缓存的总目录
        /// </summary>
        public static string KWallpaperCacheRootPath = "/Wallpaper";
        /// <summary>
        /// 微博缓存的总目录
        /// </summary>
        public static string KWBCacheRootPath = "/WBCache";
        /// <summary>
        /// 微博原图缓存的目录
        /// </summary>
        public static string KWBOriginalCacheRootPath = "/Original";
        /// <summary>
        /// 默认图片根目录
        /// </summary>
        public static string KResourcesImageRootPath = "/Resources/Images/";
        /// <summary>
        /// 默认壁纸命名
        /// </summary>
        public static string KWallpaperDefaultPath = "/Resources/Images/WallpaperIcon/";
        /// <summary>
        /// 默认相册缩略图命名
        /// </summary>
        public static string KAlbumDefaultPath = "/Resources/Images/AlbumIcon/";
        /// <summary>
        /// 默认微博缩略图的路径
        /// </summary>
        public static string KWeiBoDefaultPath = "/Resources/Images/WeiboIcon/";
        /// <summary>
        /// 微博栏目分类xml配置
        /// </summary>
        public static string KWBColumnCfg = "Resources/Settings/WBColumnCfg.xml";
        /// <summary>
        /// 过滤微博栏目分类xml配置
        /// </summary>
        public static string KFilterWBColumnCfg = "Resources/Settings/FilterWBColumnCfg.xml";
        /// <summary>
        /// 微博栏目错误信息分类xml
        /// </summary>
        public static string KWBErrorCfg = "Resources/Settings/wbErrorMsg.xml";
        /// <summary>
        /// 微博栏目分类xml配置保存路径
        /// </summary>
        public static string KWBNewColumnCfg = "\\Temp\\Settings\\WBNewColumnCfg.xml";
        /// <summary>
        /// 微博离线Json文件
        /// </summary>
        public static string KWBOffLineFileCfg = "offline.json";
        public static int KWBDefaultTextNum = 0;//清0为使用后台配置文件，非0则为覆盖后台配置项
        public static int KMaxFrameNum=21;
    }
}
