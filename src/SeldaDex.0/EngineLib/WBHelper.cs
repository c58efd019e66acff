/*
 * Keeps the Weibo login state and turns server JSON into WBStatus items. WBUserInfo is the stored
 * record of one login: setting its token also stamps the time, and IsTimeOut reads that stamp
 * back. WBHelper chooses which app key the Weibo SDK uses, checks and clears the login kept in
 * isolated storage, and fills WBStatus image URLs and cache paths from three JSON shapes.
 * GoLoginPage hooks VerifyBack and cancelEvent onto the SDK's authentication page before
 * navigating to it. VerifyBack then fills and saves the stored record.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SeldaDex._0.ViewPages.WBModule.ViewModels;
using SeldaDex._0.PublicInc;
using SeldaDex._0.Resources.Strings;
using Newtonsoft.Json.Linq;
using System.IO.IsolatedStorage;



namespace SeldaDex._0.EngineLib
{
    /// <summary>
    /// One account's login record. It is saved whole in application settings under
    /// AppSetting.KWbUserInfo, and IsLogin, Logout and VerifyBack read it back from there.
    /// </summary>
    public class WBUserInfo
    {
        private string _access_token;
        public string ScreenName
        {
            get;
            set;
        }
        public string LoginKey
        {
            get;
            set;
        }
        public string LoginSecret
        {
            get;
            set;
        }

        /// <summary>
        /// Writing a token also overwrites access_Token_Time with the current local time, so the
        /// expiry check starts counting from the latest assignment.
        /// </summary>
        public string access_Token
        {
            get
            {
                return _access_token;
            }
            set
            {
                _access_token = value;
                access_Token_Time = DateTime.Now.ToString("yyyy-MM-dd HH时mm分ss秒");
            }
        }
        public string refleshToken
        {
            get;
            set;
        }
        public string expriesIn
        {
            get;
            set;
        }
        public bool IsAuthorized
        {
            get;
            set;
        }
        public string access_Token_Time
        {
            get;
            set;
        }

        /// <summary>
        /// Adds expriesIn seconds to the stamped token time and compares the result with now. For
        /// example, a token stamped at 10:00:00 with expriesIn "3600" reports false until 11:00:00
        /// and true after it.
        /// </summary>
        public bool IsTimeOut
        {
            get
            {
                DateTime tObjDate = Convert.ToDateTime(access_Token_Time).AddSeconds(Convert.ToDouble(expriesIn));

                if (DateTime.Compare(DateTime.Now, tObjDate) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        
        }
        public string UID
        {
            get;
            set;
          }

    }

    /// <summary>
    /// Static helpers and account constants for the Weibo features. Apart from the empty
    /// constructor, every member is static.
    /// </summary>
    public class WBHelper
    {

        //官方最大本文长度
//        最大140单字符
//注：无论是汉字、字母、中文标点、英文标点，都是1个单字符。“联系我！~~~@?//<”这段文字总长度为12个单字符。
//同时，最大140全角字符等同于280个半角字符。如果你不记得哪些是全角字符和半角字符的话，只要记住一点：所有你平时看起来像1个字的，都是1个全角字符。
        public static readonly string KWBUserUID = "YOUR_OFFICIAL_UID";

        public static readonly string KWBScreenName = "@ExampleOfficial ";
        //防止出现删除的情况，同时备份一下微博应用的账号
        public static readonly string KGarraViksKey = "YOUR_APP_KEY";
        public static readonly string KGarraViksSecret = "YOUR_APP_SECRET";
        public static readonly string KCartoonKey = "YOUR_CARTOON_APP_KEY";
        public static readonly string KCartoonSecret = "YOUR_CARTOON_APP_SECRET";
        /// <summary>
        /// Limit on post length that StatusConvert measures against.
        /// </summary>
        public static readonly int KWBTextMaxLength = 140;

        /// <summary>
        /// Preset official account record. It has no token and IsAuthorized is false.
        /// </summary>
        public static WBUserInfo AppOfficialAuthorize = new WBUserInfo()
        {
            ScreenName = "ExampleOfficial",
            LoginKey = "official@mail.example",
            LoginSecret = "YOUR_PASSWORD"
            
           
        };


        /// <summary>
        /// A second preset account record, built the same way as the official one.
        /// </summary>
        public static WBUserInfo DefaultAppOfficialAuthorize = new WBUserInfo()
        {
            ScreenName = "ExampleTester",
            LoginKey = "tester@mail.example",
            LoginSecret = "YOUR_TEST_PASSWORD"
        };

        //旧API参数
        public static int KWBCount = 20;
        //通过feature参数过滤包含图片的微博列表。0—全部，1—图片，2—视频，3—音乐，4—短链，默认为0。
        public static int KWBFeature = 1;
        public WBHelper()
        {

        }

        /// <summary>
        /// Adds the app's follow message to a post only when the post length, plus the message
        /// length, plus 5 stays under 140. For example, a 100-character post with a 20-character
        /// message gives 125, so the message is added; a 120-character post gives 145 and is
        /// returned unchanged.
        /// </summary>
        public static string StatusConvert(string status)
        {
           //截取微博文本长度
            if (status.Length + AppString.KAppWBFlowMessage.Length + 5 < WBHelper.KWBTextMaxLength)
            {
                string app_wb_str = AppString.KAppWBFlowMessage;
                //插入随机数
                Random rnd = new Random();
                // Next(10) returns 0 to 9, so from zero to nine spaces go before the message,
                // which makes repeated posts of the same text differ.
                int random = rnd.Next(10);
                for (int i = 0; i < random; i++)
                {
                    app_wb_str = " " + app_wb_str;
                }

                return status + app_wb_str;
            }
            else
                return status;
        }

        /// <summary>
        /// Write-only switch that rewrites the Weibo SDK's global key, secret and redirect URI.
        /// True selects the cartoon key pair and false the other pair. Both branches use the same
        /// redirect URI.
        /// </summary>
        public static bool IsCartoonKey
        {
            set
            {
                if (value)
                {
                    WeiboSdk.SdkData.AppKey = KCartoonKey;
                    WeiboSdk.SdkData.AppSecret = KCartoonSecret;
                    WeiboSdk.SdkData.RedirectUri = "https://api.weibo.com/oauth2/default.html";
                }
                else
                {
                    WeiboSdk.SdkData.AppKey = KGarraViksKey;
                    WeiboSdk.SdkData.AppSecret = KGarraViksSecret;
                    WeiboSdk.SdkData.RedirectUri = "https://api.weibo.com/oauth2/default.html";

                }
            }
        
        }


        /// <summary>
        /// Returns true only when a stored record exists and its IsAuthorized flag is set. A
        /// missing setting leaves loginInfo null and returns false.
        /// </summary>
        public static  bool IsLogin()
        {
            //判断当前APP是否登录
            WBUserInfo loginInfo = null;
            IsolatedStorageSettings.ApplicationSettings.TryGetValue<WBUserInfo>(AppSetting.KWbUserInfo, out loginInfo);

            if (loginInfo != null && loginInfo.IsAuthorized)
                return true;
            
            return false;
        
        }

        /// <summary>
        /// Clears only the IsAuthorized flag and saves the record back. Token, UID and expiry stay
        /// stored, so IsLogin turns false while the old token data remains.
        /// </summary>
        public static void Logout()
        {
            WBUserInfo loginInfo = null;
            IsolatedStorageSettings.ApplicationSettings.TryGetValue<WBUserInfo>(AppSetting.KWbUserInfo, out loginInfo);

            loginInfo.IsAuthorized = false;

            Helper.SaveSetting(AppSetting.KWbUserInfo, loginInfo);
        
        }

        /// <summary>
        /// Fills a status from the captured-feed JSON shape. The id comes from "weibo_id" and both
        /// image URLs from "murl". The cache path is the root alone for an empty column name, or
        /// root + "/" + column otherwise, and originals go one level deeper, under "/Origin".
        /// </summary>
        public static void SetCaptureStatus(ref WBStatus status,JToken jobject,string columnname)
        {
            status.StatusId = jobject["weibo_id"].ToString();
            status.CachePath = AppString.KWBCacheRootPath + (string.IsNullOrEmpty(columnname) ? "" : "/" + columnname); 
            status.OriginlCachePath = AppString.KWBCacheRootPath + (string.IsNullOrEmpty(columnname) ? "" : "/" + columnname) + "/Origin";
            // A missing "murl" makes the indexer return null, so ToString throws. The catch leaves
            // both URLs unset while the id and paths are already filled.
            try
            {
                status.ThumbnailUrl = jobject["murl"].ToString();
                status.OriginalUrl = jobject["murl"].ToString();
            }
            catch (System.Exception)
            {
               
            }

        }

         /// <summary>
         /// Same as SetCaptureStatus, but for the server's filtered shape: the thumbnail comes from
         /// "furl" and the original from "surl".
         /// </summary>
         public static void SetStatusServer(ref WBStatus status, JToken jobject,string columnname)
        {
            status.StatusId = jobject["weibo_id"].ToString();
            status.CachePath = AppString.KWBCacheRootPath + (string.IsNullOrEmpty(columnname) ? "" : "/" + columnname); 
            status.OriginlCachePath = AppString.KWBCacheRootPath + (string.IsNullOrEmpty(columnname) ? "" : "/" + columnname) + "/Origin";
            try
            {
                status.ThumbnailUrl = jobject["furl"].ToString();
                status.OriginalUrl = jobject["surl"].ToString();
            }
            catch (System.Exception)
            {

            }
                
         }

         /// <summary>
         /// Fills a status from the Weibo API's own shape, which uses "id" and "bmiddle_pic".
         /// Thumbnail and original share one URL and one cache folder, with no "/Origin" subfolder.
         /// </summary>
         public static void SetStatus(ref WBStatus status, JToken jobject,string columnname)
         {
             status.StatusId = jobject["id"].ToString();
             status.OriginlCachePath = status.CachePath = AppString.KWBCacheRootPath + (string.IsNullOrEmpty(columnname) ? "" : "/" + columnname); 
             try
             {
                 status.ThumbnailUrl = jobject["bmiddle_pic"].ToString();
                 status.OriginalUrl = jobject["bmiddle_pic"].ToString();
             }
             catch (System.Exception)
             {

             }

         }


         /// <summary>
         /// Forces the cartoon key pair and sets both SDK callbacks before navigating. The
         /// authentication page reports through these static hooks, so they must be in place first.
         /// </summary>
         public static void GoLoginPage()
         {
             IsCartoonKey = true;
             WeiboSdk.PageViews.AuthenticationView.OAuth2VerifyCompleted = (success, authError, authResponse) => VerifyBack(success, authError, authResponse);
             WeiboSdk.PageViews.AuthenticationView.OBrowserCancelled = new EventHandler(cancelEvent);
             App.RootFrame.Navigate(new Uri("/WeiboSdk;component/PageViews/AuthenticationView.xaml", UriKind.Relative));
         }


         
         //登录完成

         private static void VerifyBack(bool isSucess,WeiboSdk.SdkAuthError errCode, WeiboSdk.SdkAuth2Res response)
        {

            // Only three SDK results are handled: success, network failure and server error. Any
            // other code does nothing, and so does success with a null response.
            if (errCode.errCode == WeiboSdk.SdkErrCode.SUCCESS)
            {
                if(response != null)
                {
                    try
                    {
                        //保存 
                        WBUserInfo loginInfo = null;
                        IsolatedStorageSettings.ApplicationSettings.TryGetValue<WBUserInfo>(AppSetting.KWbUserInfo, out loginInfo);

                        // Sends an analytics event that carries the returned uid.
                        Dictionary<string, string> dict = new Dictionary<string, string>();///统计监控
                        dict.Add("uid", response.uid);
                        UmengSDK.UmengAnalytics.onEvent("App_Login_Success", dict);

                        // Updates the record already in storage instead of creating a new one. If
                        // no record was stored, this throws and the catch shows the login-error
                        // toast. access_Token is set before expriesIn, and its setter stamps the
                        // time that IsTimeOut uses.
                        loginInfo.UID = response.uid;
                        loginInfo.IsAuthorized = true;
                        loginInfo.access_Token = response.accesssToken;
                        loginInfo.refleshToken = response.refleshToken;
                        loginInfo.expriesIn = response.expriesIn;
                        Helper.ShowToastPrompt(StringResources.STRING_LOGIN_SUCCESS_MSG);
                        Helper.SaveSetting(AppSetting.KWbUserInfo, loginInfo);


                        // Returns to the page that opened the login. This is posted to the
                        // dispatcher because the SDK callback may not run on the UI thread.
                        Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (App.RootFrame.CanGoBack)
                                App.RootFrame.GoBack();

                        }));
                        // After saving, the new token is used to follow the official UID. Any
                        // exception from this call also ends in the login-error toast, even though
                        // the login is already saved.
                        QCSinaHelper.SinaWeibo wb = new QCSinaHelper.SinaWeibo()
                        {
                            Access_Token = loginInfo.access_Token
                        };
                        wb.FollowUser(KWBUserUID, "");

                    }
                    catch (System.Exception)
                    {
                        Helper.ShowToastPrompt(StringResources.STRING_LOGIN_ERROR);
                    }
                }
            }else if (errCode.errCode == WeiboSdk.SdkErrCode.NET_UNUSUAL)
            {
                
                // Toasts for the error branches are posted to the UI thread.
                Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                  
                    Helper.ShowToastPrompt(StringResources.STRING_NETWORK_ERROR_MSG);
                  
                }));
          
            }
            else if(errCode.errCode == WeiboSdk.SdkErrCode.SERVER_ERR)
            {
                
                Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Helper.ShowToastPrompt(Helper.WBErrorMessage(errCode.specificCode.ToString()));
                  
                }));


                
            }



        }

        /// <summary>
        /// The user closed the SDK browser: an analytics event is sent and the app navigates back
        /// if it can. The stored login record is not touched.
        /// </summary>
        private static void cancelEvent(object sender, EventArgs e)
        {
            UmengSDK.UmengAnalytics.onEvent("App_Login_Cancle");

            Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
     
                if (App.RootFrame.CanGoBack)
                    App.RootFrame.GoBack();

            }));

        

        }

    
}


}
