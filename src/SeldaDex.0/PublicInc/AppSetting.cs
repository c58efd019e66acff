/*
 * Static application-wide values: signature credentials, wallpaper categories, a thread sleep
 * interval, and the key names under which cached, focused and paging values are stored.
 */
namespace SeldaDex._0.PublicInc
{
    public class AppSetting
    {
        public static string KSignatureAppKey = "YOUR_APP_KEY";
        public static string KSignatureAppSecret = "YOUR_APP_SECRET";
        public static string KSignatureString = "YOUR_SIGNATURE_SECRET";

        /// <summary>
        /// The categories are held as one string separated by full-width commas.
        /// </summary>
        public static string KWallpaperType = "日本女星，汽车壁纸，美女明星，美丽风景，高清美女，高清壁纸，非主流，动物世界，动漫壁纸" ;
        public static int KThreadSleep = 50;


        public static string KUserSearch = "Search";

        public static string KWbUserInfo = "WbUserInfo";
        public static string KWbNewColumn = "WbNewColumn";

        public static string KCacheFocusItem = "CacheFocusItem";
        public static string KCacheFocusItemType = "CacheFocusItemType";

        public static string KWBFocusColumnItem = "WBFocusColumnItem";
        public static string KQCResFocusItem = "QCResFocusItem";


        public static string KFocusItemIndex="FocusItemIndex";
        public static string KListViewModel = "ListViewModel";

        public static string ShareTempPath = "\\Temp\\Share\\Images";
        //LoadNextPageModel
        public static string KNextPage = "NextPage";
        /// <summary>
        /// KPageNum holds the page last shown. The load-next models read it and request the page
        /// after it.
        /// </summary>
        public static string KPageNum = "PageNum";
        public static string KTotalPage = "TotalPage";

        public static bool IsFilter = true;

    }

}
