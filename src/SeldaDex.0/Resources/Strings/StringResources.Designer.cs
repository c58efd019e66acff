namespace SeldaDex._0.Resources.Strings {
    using System.Reflection;
    
    
    ///<summary>
    ///  一个强类型的资源类，用于查找本地化的字符串等。
    ///</summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class StringResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal StringResources() {
        }
        
        /// <summary>
        ///返回此类使用的缓存的 ResourceManager 实例。
        ///</summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SeldaDex._0.Resources.Strings.StringResources", typeof(StringResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///使用此强类型资源类，为所有资源查找
        ///  重写当前线程的 CurrentUICulture 属性。
        ///</summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///查找类似 搜索 的本地化字符串。
        ///</summary>
        public static string STRIMG_ZOOMEPAGE_SUBMIT {
            get {
                return ResourceManager.GetString("STRIMG_ZOOMEPAGE_SUBMIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 您预计会访问 &apos;{0}&apos; 个主题区域吗?
        ///</summary>
        public static string STRING_ACTIVITY_ZONE_RES {
            get {
                return ResourceManager.GetString("STRING_ACTIVITY_ZONE_RES", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 围观广告加载失败 的本地化字符串。
        ///</summary>
        public static string STRING_AD_LOAD_ERROR {
            get {
                return ResourceManager.GetString("STRING_AD_LOAD_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 为您加载所有本地图片 的本地化字符串。
        ///</summary>
        public static string STRING_ALL_LOCAL_MSG {
            get {
                return ResourceManager.GetString("STRING_ALL_LOCAL_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 应用程序发生异常,是否退出应用程序？ 的本地化字符串。
        ///</summary>
        public static string STRING_APPLICATION_ERROR_QUIT {
            get {
                return ResourceManager.GetString("STRING_APPLICATION_ERROR_QUIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 要退出应用程序吗？ 的本地化字符串。
        ///</summary>
        public static string STRING_APPLICATION_EXIT {
            get {
                return ResourceManager.GetString("STRING_APPLICATION_EXIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 最强大的无忧图片库 的本地化字符串。
        ///</summary>
        public static string STRING_APPLICATION_NAME {
            get {
                return ResourceManager.GetString("STRING_APPLICATION_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 确定要固定到开始屏幕吗？ 的本地化字符串。
        ///</summary>
        public static string STRING_APPLICATION_PINTOSTART {
            get {
                return ResourceManager.GetString("STRING_APPLICATION_PINTOSTART", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 暂时没有访问记录呢，快去逛逛吧！ 的本地化字符串。
        ///</summary>
        public static string STRING_BROWSER_RECORD_RES {
            get {
                return ResourceManager.GetString("STRING_BROWSER_RECORD_RES", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 赞一下 的本地化字符串。
        ///</summary>
        public static string STRING_BUTTON_COMMEND {
            get {
                return ResourceManager.GetString("STRING_BUTTON_COMMEND", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 删除 的本地化字符串。
        ///</summary>
        public static string STRING_BUTTON_DELETE {
            get {
                return ResourceManager.GetString("STRING_BUTTON_DELETE", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 标签 的本地化字符串。
        ///</summary>
        public static string STRING_BUTTON_FONT {
            get {
                return ResourceManager.GetString("STRING_BUTTON_FONT", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 前进 的本地化字符串。
        ///</summary>
        public static string STRING_BUTTON_FORWARD {
            get {
                return ResourceManager.GetString("STRING_BUTTON_FORWARD", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 查看原图 的本地化字符串。
        ///</summary>
        public static string STRING_BUTTON_IMAGE_UNLOAD {
            get {
                return ResourceManager.GetString("STRING_BUTTON_IMAGE_UNLOAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 退出 的本地化字符串。
        ///</summary>
        public static string STRING_BUTTON_LOGOUT {
            get {
                return ResourceManager.GetString("STRING_BUTTON_LOGOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 下载 的本地化字符串。
        ///</summary>
        public static string STRING_BUTTON_SAVE {
            get {
                return ResourceManager.GetString("STRING_BUTTON_SAVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 转发 的本地化字符串。
        ///</summary>
        public static string STRING_BUTTON_SHARE {
            get {
                return ResourceManager.GetString("STRING_BUTTON_SHARE", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 当前缓存为空 的本地化字符串。
        ///</summary>
        public static string STRING_CACHE_IMAGE_NULL {
            get {
                return ResourceManager.GetString("STRING_CACHE_IMAGE_NULL", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 其实我很少出门呢，找不到本地摄影呀！ 的本地化字符串。
        ///</summary>
        public static string STRING_CAMARA_LOCAL_RES {
            get {
                return ResourceManager.GetString("STRING_CAMARA_LOCAL_RES", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 我们没有漫画呀！ 的本地化字符串。
        ///</summary>
        public static string STRING_CARTOON_LOCAL_RES {
            get {
                return ResourceManager.GetString("STRING_CARTOON_LOCAL_RES", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 栏目名不能为空! 的本地化字符串。
        ///</summary>
        public static string STRING_COLUMN_ADD_NAME_ERROR {
            get {
                return ResourceManager.GetString("STRING_COLUMN_ADD_NAME_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 自定义栏目 的本地化字符串。
        ///</summary>
        public static string STRING_COLUMN_ADD_RES {
            get {
                return ResourceManager.GetString("STRING_COLUMN_ADD_RES", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 漫画 的本地化字符串。
        ///</summary>
        public static string STRING_COULUMN_CARTROON {
            get {
                return ResourceManager.GetString("STRING_COULUMN_CARTROON", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 美图 的本地化字符串。
        ///</summary>
        public static string STRING_COULUMN_MITO {
            get {
                return ResourceManager.GetString("STRING_COULUMN_MITO", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 邮箱不能为空 的本地化字符串。
        ///</summary>
        public static string STRING_EMAIL_NULL_MSG {
            get {
                return ResourceManager.GetString("STRING_EMAIL_NULL_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 亲，您的收藏夹为空呢！ 的本地化字符串。
        ///</summary>
        public static string STRING_FAVORITE_LOACAL_RES {
            get {
                return ResourceManager.GetString("STRING_FAVORITE_LOACAL_RES", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 提交反馈失败，请尝试重新发送！ 的本地化字符串。
        ///</summary>
        public static string STRING_FEEDBACK_FAILURE {
            get {
                return ResourceManager.GetString("STRING_FEEDBACK_FAILURE", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 反馈的内容不能为空,请尝试重新输入！ 的本地化字符串。
        ///</summary>
        public static string STRING_FEEDBACK_NULL {
            get {
                return ResourceManager.GetString("STRING_FEEDBACK_NULL", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 反馈提交成功，我们会尽快回复呢！ 的本地化字符串。
        ///</summary>
        public static string STRING_FEEDBACK_SUCCESS {
            get {
                return ResourceManager.GetString("STRING_FEEDBACK_SUCCESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 添加的信息过长,请尝试重新输入！ 的本地化字符串。
        ///</summary>
        public static string STRING_FEEDBACK_TOOLONG {
            get {
                return ResourceManager.GetString("STRING_FEEDBACK_TOOLONG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 已经全部加载完毕 的本地化字符串。
        ///</summary>
        public static string STRING_LOAD_COMPLETE_MSG {
            get {
                return ResourceManager.GetString("STRING_LOAD_COMPLETE_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 微博登录错误,请尝试重新登录！ 的本地化字符串。
        ///</summary>
        public static string STRING_LOGIN_ERROR {
            get {
                return ResourceManager.GetString("STRING_LOGIN_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 微博登录失败，请再次尝试登录！ 的本地化字符串。
        ///</summary>
        public static string STRING_LOGIN_ERROR_MSG {
            get {
                return ResourceManager.GetString("STRING_LOGIN_ERROR_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 登录成功 的本地化字符串。
        ///</summary>
        public static string STRING_LOGIN_SUCCESS_MSG {
            get {
                return ResourceManager.GetString("STRING_LOGIN_SUCCESS_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 登录时间过长！ 的本地化字符串。
        ///</summary>
        public static string STRING_LOGIN_TIMEOUT {
            get {
                return ResourceManager.GetString("STRING_LOGIN_TIMEOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 您还没有登录,请登录微博账号! 的本地化字符串。
        ///</summary>
        public static string STRING_LOGIN_TIP_MSG {
            get {
                return ResourceManager.GetString("STRING_LOGIN_TIP_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 登录微博有好礼途径哦！ 的本地化字符串。
        ///</summary>
        public static string STRING_LOGON_WB_RES {
            get {
                return ResourceManager.GetString("STRING_LOGON_WB_RES", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 登录 的本地化字符串。
        ///</summary>
        public static string STRING_MAIN_LOGIN_WB {
            get {
                return ResourceManager.GetString("STRING_MAIN_LOGIN_WB", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 退出后，将清除您的收藏数据！ 的本地化字符串。
        ///</summary>
        public static string STRING_MAIN_LOGOUT_MSG {
            get {
                return ResourceManager.GetString("STRING_MAIN_LOGOUT_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 退出 的本地化字符串。
        ///</summary>
        public static string STRING_MAIN_LOGOUT_WB {
            get {
                return ResourceManager.GetString("STRING_MAIN_LOGOUT_WB", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 无法连接到互联网,请检查您的网络设置! 的本地化字符串。
        ///</summary>
        public static string STRING_NETWORK_ERROR_MSG {
            get {
                return ResourceManager.GetString("STRING_NETWORK_ERROR_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 密码不能为空 的本地化字符串。
        ///</summary>
        public static string STRING_PASSWORD_NULL_MSG {
            get {
                return ResourceManager.GetString("STRING_PASSWORD_NULL_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 固定至开始屏幕失败！ 的本地化字符串。
        ///</summary>
        public static string STRING_PINTOSTART_ERROR {
            get {
                return ResourceManager.GetString("STRING_PINTOSTART_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 官方没有自动上传呢，技术写手正赶来排了点资源呢！ 的本地化字符串。
        ///</summary>
        public static string STRING_QCRES_LOCAL_RES {
            get {
                return ResourceManager.GetString("STRING_QCRES_LOCAL_RES", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 确定要退出微博账号吗? 的本地化字符串。
        ///</summary>
        public static string STRING_QUIT_SINA_MSG {
            get {
                return ResourceManager.GetString("STRING_QUIT_SINA_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 分享到微博 的本地化字符串。
        ///</summary>
        public static string STRING_SHARE_DEFAULT_MSG {
            get {
                return ResourceManager.GetString("STRING_SHARE_DEFAULT_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 分享至微博失败 的本地化字符串。
        ///</summary>
        public static string STRING_SHARE_FAILURE {
            get {
                return ResourceManager.GetString("STRING_SHARE_FAILURE", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 已分享到微博 的本地化字符串。
        ///</summary>
        public static string STRING_SHARE_WEIBO {
            get {
                return ResourceManager.GetString("STRING_SHARE_WEIBO", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 取消 的本地化字符串。
        ///</summary>
        public static string STRING_SHARE_WEIBO_NO {
            get {
                return ResourceManager.GetString("STRING_SHARE_WEIBO_NO", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 发送 的本地化字符串。
        ///</summary>
        public static string STRING_SHARE_WEIBO_OK {
            get {
                return ResourceManager.GetString("STRING_SHARE_WEIBO_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 说点什么吧 的本地化字符串。
        ///</summary>
        public static string STRING_SHARE_WEIBO_TALKABOUT {
            get {
                return ResourceManager.GetString("STRING_SHARE_WEIBO_TALKABOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 分享微博 的本地化字符串。
        ///</summary>
        public static string STRING_SHARE_WEIBO_TEXT {
            get {
                return ResourceManager.GetString("STRING_SHARE_WEIBO_TEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 内容不能为空哦！ 的本地化字符串。
        ///</summary>
        public static string STRING_SHARE_WEIBO_TEXT_NULL {
            get {
                return ResourceManager.GetString("STRING_SHARE_WEIBO_TEXT_NULL", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 新浪微博 的本地化字符串。
        ///</summary>
        public static string STRING_SHARE_WEIBO_TITLE {
            get {
                return ResourceManager.GetString("STRING_SHARE_WEIBO_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 请求的时间超过最大的时间限制，请尝试再次访问！ 的本地化字符串。
        ///</summary>
        public static string STRING_TIMEOUT {
            get {
                return ResourceManager.GetString("STRING_TIMEOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 我们没有工具呀！ 的本地化字符串。
        ///</summary>
        public static string STRING_TOOLCAMERA_LOCAL_RES {
            get {
                return ResourceManager.GetString("STRING_TOOLCAMERA_LOCAL_RES", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 应用程序有新的版本更新哦，亲！ 的本地化字符串。
        ///</summary>
        public static string STRING_VERSION_MESSAGE {
            get {
                return ResourceManager.GetString("STRING_VERSION_MESSAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 版本更新: 的本地化字符串。
        ///</summary>
        public static string STRING_VERSION_TITLE {
            get {
                return ResourceManager.GetString("STRING_VERSION_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 亲，此专辑尚长着长头发呢，快快来吧！ 的本地化字符串。
        ///</summary>
        public static string STRING_WALLPAPER_LOCAL_RES {
            get {
                return ResourceManager.GetString("STRING_WALLPAPER_LOCAL_RES", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 输入的内容不能为空 的本地化字符串。
        ///</summary>
        public static string STRING_WBSEARCH_NULL_MSG {
            get {
                return ResourceManager.GetString("STRING_WBSEARCH_NULL_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 官方微博 的本地化字符串。
        ///</summary>
        public static string STRING_WEIBO_FEEDBACK {
            get {
                return ResourceManager.GetString("STRING_WEIBO_FEEDBACK", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 亲，您还没有微博账号呢！ 的本地化字符串。
        ///</summary>
        public static string STRING_WEIBO_HOME_RES {
            get {
                return ResourceManager.GetString("STRING_WEIBO_HOME_RES", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 微博有精彩分享哪 的本地化字符串。
        ///</summary>
        public static string STRING_WEIBO_LOCAL_RES {
            get {
                return ResourceManager.GetString("STRING_WEIBO_LOCAL_RES", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 By:  的本地化字符串。
        ///</summary>
        public static string STRING_WEIBO_TIP_FROM {
            get {
                return ResourceManager.GetString("STRING_WEIBO_TIP_FROM", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 来自微博  的本地化字符串。
        ///</summary>
        public static string STRING_WEIBO_TIP_SINA {
            get {
                return ResourceManager.GetString("STRING_WEIBO_TIP_SINA", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 关于 的本地化字符串。
        ///</summary>
        public static string STRING_ZOOMPAGE_BUTTON_ABOUT {
            get {
                return ResourceManager.GetString("STRING_ZOOMPAGE_BUTTON_ABOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 删除 的本地化字符串。
        ///</summary>
        public static string STRING_ZOOMPAGE_BUTTON_DELETE {
            get {
                return ResourceManager.GetString("STRING_ZOOMPAGE_BUTTON_DELETE", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 反馈 的本地化字符串。
        ///</summary>
        public static string STRING_ZOOMPAGE_BUTTON_HELP {
            get {
                return ResourceManager.GetString("STRING_ZOOMPAGE_BUTTON_HELP", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 保存至本地 的本地化字符串。
        ///</summary>
        public static string STRING_ZOOMPAGE_BUTTON_SAVE {
            get {
                return ResourceManager.GetString("STRING_ZOOMPAGE_BUTTON_SAVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 保存 的本地化字符串。
        ///</summary>
        public static string STRING_ZOOMPAGE_BUTTON_SAVE_MSG {
            get {
                return ResourceManager.GetString("STRING_ZOOMPAGE_BUTTON_SAVE_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 上传 的本地化字符串。
        ///</summary>
        public static string STRING_ZOOMPAGE_BUTTON_UPLOAD {
            get {
                return ResourceManager.GetString("STRING_ZOOMPAGE_BUTTON_UPLOAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 删除失败！ 的本地化字符串。
        ///</summary>
        public static string STRING_ZOOMPAGE_DELETE_ERROR {
            get {
                return ResourceManager.GetString("STRING_ZOOMPAGE_DELETE_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 确认要删除本地图片吗? 的本地化字符串。
        ///</summary>
        public static string STRING_ZOOMPAGE_DELETEMSG {
            get {
                return ResourceManager.GetString("STRING_ZOOMPAGE_DELETEMSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 删除后无法恢复 的本地化字符串。
        ///</summary>
        public static string STRING_ZOOMPAGE_DELETEMSG_TITLE {
            get {
                return ResourceManager.GetString("STRING_ZOOMPAGE_DELETEMSG_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 动态图保存失败. 的本地化字符串。
        ///</summary>
        public static string STRING_ZOOMPAGE_GIF_SAVE_ERROR {
            get {
                return ResourceManager.GetString("STRING_ZOOMPAGE_GIF_SAVE_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 保存后可在相机摄像卡片查看 的本地化字符串。
        ///</summary>
        public static string STRING_ZOOMPAGE_PREVIEW {
            get {
                return ResourceManager.GetString("STRING_ZOOMPAGE_PREVIEW", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 保存到本地成功 的本地化字符串。
        ///</summary>
        public static string STRING_ZOOMPAGE_SAVE_MSG {
            get {
                return ResourceManager.GetString("STRING_ZOOMPAGE_SAVE_MSG", resourceCulture);
            }
        }
        
        /// <summary>
        ///查找类似 图片已保存到手机相簿 的本地化字符串。
        ///</summary>
        public static string STRING_ZOOMPAGE_SAVE_PHONE_MSG {
            get {
                return ResourceManager.GetString("STRING_ZOOMPAGE_SAVE_PHONE_MSG", resourceCulture);
            }
        }
    }
    public class StringLoader
    {
        private static StringResources stringResources = new StringResources();

        public StringResources StringResources
        {
            get { return stringResources; }
        }
    }
}
