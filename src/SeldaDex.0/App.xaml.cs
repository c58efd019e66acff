/*
 * Sets up the phone application. It builds the transition root frame and keeps the Weibo user info
 * in the in-memory application settings from startup. That info is written back on closing and on
 * any unhandled exception. Launch, activation and errors are reported to Umeng analytics. On a
 * launch it also sets the primary tile once, fetches a device ID when none is stored, and checks
 * the app version. Quit exits by throwing QuitException, which the unhandled-exception handler
 * recognises and returns on without reporting.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SeldaDex._0.Resources.Strings;
using SeldaDex._0.EngineLib;
using SeldaDex._0.PublicInc;
using UmengSDK;
using System.IO.IsolatedStorage;

namespace SeldaDex._0
{
    public partial class App : Application
    {
        /// <summary>
        /// 提供对系统应用程序的根框架的轻松访问。
        /// </summary>
        /// <returns>系统应用程序的根框架。</returns>
        public static PhoneApplicationFrame RootFrame { get; private set; }
        public static System.Windows.Media.ImageSource PhoneApplicationBackground { get; set;}
        /// <summary>
        /// Leaves by throwing. Application_UnhandledException saves the settings and then returns
        /// early for this exception type, so it is never sent to Umeng as an error.
        /// </summary>
        public static void Quit()
        {        
            throw new QuitException();    
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public App()
        {
            // 全局的未捕获异常处理程序
            UnhandledException += Application_UnhandledException;

            // 标准 Silverlight 初始化
            InitializeComponent();

            // 特定于电话的初始化
            InitializePhoneApplication();

            // 调试时显示图形分析信息。
            if (Debugger.IsAttached)
            {
                // 显示每秒帧数计数器。
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // 禁用应用程序空闲检测。
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        // 启动应用程序时调用此代码(例如，从[开始]菜单)
        // 重新激活应用程序时不会调用此代码
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // The flag marks that the tile has already been set. While it reads false, the tile is
            // updated and the flag is saved as true, so this block runs on the first launch only.
            bool tbFirstStart = Helper.LoadSetting<bool>("FirstStart");

            if (!tbFirstStart)
            {
                // The first active tile is the application's primary tile. Its front and back both
                // get the app name and one of the two packaged images.
                Microsoft.Phone.Shell.ShellTile st = Microsoft.Phone.Shell.ShellTile.ActiveTiles.First();
                if (st != null)
                {
                    StandardTileData std = new StandardTileData()
                    {
                        Title =  AppString.KAppName,
                        BackgroundImage = new System.Uri("/Background.png", System.UriKind.Relative),
                        BackTitle =  AppString.KAppName,
                        BackBackgroundImage = new System.Uri("/BackBackground.png", System.UriKind.Relative)
                    };
                    
                    st.Update(std);
                }
                Helper.SaveSetting<bool>("FirstStart", true);
            }

            //获取设备ID与渠道号语句暂时保留在App文件
            string strDid = Helper.LoadSetting<string>(AppString.KDeviceDid);
            // A device ID is only requested when none is stored yet. GetDid is called here without
            // waiting on any result.
            if (string.IsNullOrEmpty(strDid))
            {
                CmsEngine engine = new CmsEngine();
                engine.GetDid();
            }
            UmengAnalytics.setDebug(false);
            // Sends the Umeng key with the main channel; Application_Activated sends the same pair
            // on resume.
            UmengAnalytics.onLaunching(AppStatistics.UmengKey, new string[] { CmsCommonParams.KMainChannel });

            //AppVersion
            VersionHelper vsHelper = new VersionHelper();
            vsHelper.CheckVersion();
        }

        // 在应用程序从后台运行状态激活时调用此代码(当用户切换回到此应用程序时)
        // 初始启动时不会调用此代码
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            UmengAnalytics.onActivated(AppStatistics.UmengKey, new string[] { CmsCommonParams.KMainChannel });
        }

        // 在应用程序正在停用时(例如，当在“后台”确定用户何时切换到另一个应用程序时)调用此代码
        // 在应用程序关闭时不会调用此代码
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // 在应用程序正在关闭时(例如，当用户点击“后退”进行浏览时)调用此代码
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            // Same write-back as the unhandled-exception path, so the Weibo info held in
            // application settings reaches Helper's storage on a normal exit.
            ApplicationSettingSave();
        }

        /// <summary>
        /// Forces a garbage collection before every page change in the root frame.
        /// </summary>
        private void RootFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {       
            //垃圾回收
            GC.Collect();          
        }

        /// <summary>
        /// 导航发生故障时执行。
        /// </summary>
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        /// <summary>
        /// 处理整个应用程序中未捕获的异常。
        /// </summary>
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            ApplicationSettingSave();
            // Settings are saved before this check, so a quit through QuitException still keeps
            // the Weibo info.
            if (e.ExceptionObject is QuitException)
            {
                return;
            }
            // Frame 1 is the caller of this handler, not the throw site, so the line and column
            // sent to Umeng describe that frame.
            StackFrame stackFrame = new StackFrame(1);
            UmengAnalytics.reportError("System_Error:" + e.ExceptionObject.Message + " Line:" + stackFrame.GetFileLineNumber().ToString() + " Num:" + stackFrame.GetFileColumnNumber().ToString());
            if (Debugger.IsAttached)
            {
                // 出现未捕获的异常时，中断进入调试器
                Debugger.Break();
            }
        }

        private void ApplicationSettingSave()
        {
            //结束程序保存微博相关信息
            WBUserInfo info;
            // If the key is absent, TryGetValue leaves info null, and that null is what gets
            // saved.
            IsolatedStorageSettings.ApplicationSettings.TryGetValue<WBUserInfo>(AppSetting.KWbUserInfo, out info);
            Helper.SaveSetting<WBUserInfo>(AppSetting.KWbUserInfo, info);
        }

        #region Phone application initialization

        /// <summary>
        /// 已初始化电话应用程序
        /// </summary>
        private bool phoneApplicationInitialized = false;

        /// <summary>
        /// 避免在电话应用程序初始化期间重复初始化
        /// </summary>
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // 创建框架，但先不把它设置为 RootVisual; 
            // 从而让启动屏幕保持活动状态
            RootFrame = new TransitionFrame();
            // The frame becomes RootVisual only after its first navigation completes, in
            // CompleteInitializePhoneApplication, which then unhooks itself.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // 处理导航故障
            RootFrame.Navigating += RootFrame_Navigating;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // 确保尚未初始化电话应用程序
            phoneApplicationInitialized = true;

            // Registers the custom grid item type for the tilt press effect and turns the effect
            // on for every page in the root frame.
            TiltEffect.TiltEffect.TiltableItems.Add(typeof(CustomCtrl.CustomGridItem));
            TiltEffect.TiltEffect.SetIsTiltEnabled(RootFrame, true);     

            //读取本地保存的微博信息
            WBUserInfo info = Helper.LoadSetting<WBUserInfo>(AppSetting.KWbUserInfo);
            // When the load yields null, a fresh WBUserInfo is used, so the entry added below is
            // not null.
            if (info == null)
            {
                info = new WBUserInfo();
            }

            // Add throws on an existing key, so the old entry is removed first.
            if (IsolatedStorageSettings.ApplicationSettings.Contains(AppSetting.KWbUserInfo))
            {
                IsolatedStorageSettings.ApplicationSettings.Remove(AppSetting.KWbUserInfo);
            }
            // This in-memory copy is what ApplicationSettingSave reads back on closing or on an
            // unhandled exception.
            IsolatedStorageSettings.ApplicationSettings.Add(AppSetting.KWbUserInfo, info);
        }

        // 在完成导航完成时不要设置 RootVisual 来允许新视觉对象呈现
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // 设置根视觉对象以允许应用程序呈现
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 删除此处理程序，因为不会再次调用它
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
