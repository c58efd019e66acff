/*
 * Defines the enumerations shared across the app: offline cache kinds, network states, HTTP verbs
 * and request tags, data cache modes, exit choices, scroll modes, grid item display styles and ad
 * click targets. No member sets an explicit number, so each value is its zero-based position, and
 * reordering members changes the stored values.
 */
namespace SeldaDex._0.EnumLib
{
    /// <summary>
    /// 离线缓存类型
    /// </summary>
    public enum TCmsType
    {
        ECartoon,
        EMito,
        EWeibo,
        ELocation,
        ETopic,
    }

    /// <summary>
    /// 网络类型
    /// </summary>
    public enum TNetworkStates : int
    {
        /// <summary>
        /// TCDMA is 0 and TOther is 5; the int base only fixes the underlying storage type.
        /// </summary>
        TCDMA,
        TCSM,
        TWiFi,
        TEthernet,
        TNone,
        TOther,
    };

    /// <summary>
    /// 网络请求类型
    /// </summary>
    public enum THttpMethod
    {
        /// <summary>
        /// Post is 0, so an unassigned THttpMethod field reads as Post.
        /// </summary>
        Post,
        Get
    }

    /// <summary>
    /// 网络请求标识
    /// </summary>
    public enum THttpEnum
    {
        TRecommend_Weibo,
        TColcategory,
        TChannel,
        TImage,
        TFavor,
        TCapture,
        TFuzzy_search_wbacc,
        TCommentreplycount,
        TComments,
        TSearch_weibo_bykword,
        TRecommend_keyword,
        TFunction_toggle,
        TRecommend_apps,
        TWbcapture,
        TColbycategory,
        TWallpaper_show,
        TGet_ADS
    }

    /// <summary>
    /// 数据缓存类型
    /// </summary>
    public enum TDataMode
    {
        /// <summary>
        /// IDecodeTask.DataMode holds one of these values.
        /// </summary>
        EMobile,
        EStorage,
        EWebRes,
        ENone,
        ETopic,
        ESoftWare
    };

    /// <summary>
    /// 退出应用程序时的，清除缓存类型
    /// </summary>
    public enum TExit
    {
        /// <summary>
        /// HandleAppExitEvent callbacks receive one of these values.
        /// </summary>
        EExit,
        EExitClearCache,
        ECancel
    }

    /// <summary>
    /// 滚动模式
    /// </summary>
    public enum TScrollMode
    {
        /// <summary>
        /// ENone is 0, so an unset TScrollMode reads as ENone.
        /// </summary>
        ENone,
        EPreview,
        EBack,
        ENext
    }

    /// <summary>
    /// ItemControl 显示类型
    /// </summary>
    public enum TGridItemStyle
    {
        EDisplayMode135_135,
        EDisplayMode140_196,
        EDisplayMode135_225,
        EDisplayMode210_210,
        EDisplayMode210_350,
        EDisplayMode372_120,
        EDisplayMode384_120,
        EDisplayMode372_180,
        EDisplayMode282_282,    
        EDisplayMode252_120,   
        EOrignStyle,
    }

    /// <summary>
    /// 点击广告类型
    /// </summary>
    public enum ADType
    {
        ELocal,      //本地资源
        EWebsite,    //跳转网站
        EApp,        //开发商发布app
        EWeibo,      //开发商发布微博
        ECms,        //CMS资源
    }
}
