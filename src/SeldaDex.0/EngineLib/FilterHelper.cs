/*
 * Decides whether filtering is on for this app version. IsFilter reads the stored switch once and
 * caches it. ConnectionServer fetches the switch file for the app's major.minor version, stores
 * the result and reports it through ConnectionCompleted. Both paths use one setting keyed by
 * AppString.KAppVersion.
 */
using System;
using System.Net;
using System.IO.IsolatedStorage;
using SeldaDex._0.PublicInc;

namespace SeldaDex._0.EngineLib
{
    /// <summary>
    /// 请求完成处理
    /// </summary>
    /// <param name="Success">是否成功</param>
    public delegate void ConnectionServerEventCompleted(bool Success);

    public class FilterHelper : WebCommonParams
    {
        // 过滤开关
        private static bool _isfilter;

        /// <summary>
        /// 连接完成事件
        /// </summary>
        public event ConnectionServerEventCompleted ConnectionCompleted;

        /// <summary>
        /// 读取开关
        /// </summary>
        public static bool IsFilter
        {
            get
            {
                // The first read fixes the value in static fields for the rest of the process; a
                // later SaveConfig changes the stored setting but not what this property returns.
                if(IsRead)
                {
                    return _isfilter;
                }
                // Filtering defaults to on; the stored switch is consulted only when
                // AppSetting.IsFilter is set.
                bool isfilter = true;
                if (AppSetting.IsFilter)
                {
                    isfilter = Helper.LoadSetting<bool>(AppString.KAppVersion);                  
                }
                IsRead = true;
                _isfilter = isfilter;
                return isfilter;
            }
        }

        // 已经到Read
        private static bool IsRead=false;


        /// <summary>
        /// 连接过滤服务器
        /// </summary>
        public void ConnectionServer()
        {
            try
            {
                var webClient = new WebClient();
                webClient.OpenReadCompleted += webClient_OpenReadCompleted;
                // Requests the switch file named after the major.minor version, e.g. version 2.1.3
                // requests 2.1.json under KServerStatus. Exceptions while starting the request are
                // swallowed, and no completion event is raised for them.
                webClient.OpenReadAsync(new Uri(KServerStatus + KFilterFileName()+".json", UriKind.Absolute));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 服务器连接完成
        /// </summary>
        /// <param name="sender">点</param>
        /// <param name="e">数据</param>
        private void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            bool IsSuccess = false;
            try
            {
                // Reading e.Result throws when the request failed, which lands in the catch and
                // reports false.
                if (e.Result == null)
                {
                    IsSuccess = false;
                    return;
                }
                string dataInfo;
                using (var resstreamReader = new System.IO.StreamReader(e.Result))
                    dataInfo = resstreamReader.ReadToEnd();
                // The body must be exactly "on" to enable filtering and report success; "off" and
                // any other text, including "on" with trailing whitespace, store false and report
                // false.
                switch (dataInfo)
                {
                    case "on":     // 开启
                        SaveConfig(true);
                        IsSuccess = true;
                        break;
                    case "off":    // 关闭
                        SaveConfig(false);
                        break;
                    default:       // 默认关闭
                        SaveConfig(false);
                        break;
                }
            }
            catch (Exception)
            {
                IsSuccess = false;
            }
            finally
            {
                // Runs on every path, including the early return for a null result, so listeners
                // hear once for each completed request.
                if (ConnectionCompleted != null)
                {
                    ConnectionCompleted(IsSuccess);
                }
            }
        }


        /// <summary>
        /// 保存配置过滤
        /// </summary>
        /// <param name="IsOpen">开关</param>
        private static void SaveConfig(bool IsOpen)
        {
            try
            {
                // Writes under the app version key, the same key IsFilter reads; write errors are
                // ignored.
                Helper.SaveSetting<bool>(AppString.KAppVersion, IsOpen);              
            }
            catch (Exception)
            {
            }
        }
    }
}
