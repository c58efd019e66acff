using System;
using Hammock;
using WeiboSdk;
using System.IO;
using Hammock.Web;

namespace QCSinaHelper
{
    /// <summary>
    /// 新浪微博
    /// </summary>
    public class SinaWeibo
    {
        /// <summary>
        /// 请求未取消标记，false表示已取消
        /// </summary>
        bool _cancelasync = true;
        /// <summary>
        /// 请求操作是否进行中（只读）
        /// </summary>
        public bool IsBusy
        {
            get;
            private set;
        }

        /// <summary>
        /// acess_token
        /// </summary>
        public string Access_Token
        {
            get;set;
        }

        /// <summary>
        /// 发信息
        /// </summary>
        public void Share(string status)
        {
            try
            { 
                RestRequest rest = new RestRequest();
                rest.Method = WebMethod.Post;
                rest.Path = "statuses/update.json";
                rest.AddParameter("status", status);
                DoHttpRequest(rest);
            }
            catch (Exception)
            {
                throw;  
            }
        }

        /// <summary>
        /// 发信息带图
        /// </summary>
        public void Share(string status,string pic)
        {
            try
            {
                RestRequest rest = new RestRequest();
                rest.Method = WebMethod.Post;
                rest.Path = "statuses/upload.json";
                // The picture upload is sent as a multipart form, so the text goes in as a form
                // field rather than a parameter.
                rest.AddField("status", status);
                // The content type is image/jpeg for a path ending in ".jpg" or ".jpeg" in any case;
                // every other path is sent as image/png.
                rest.AddFile("pic", Path.GetFileName(pic), pic, pic.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || pic.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase) ? "image/jpeg" : "image/png");
                DoHttpRequest(rest);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 取得当前登录用户及其所关注用户的微博列表，即首页数据。
        /// </summary>
        public void Home_Line(int count, int page, int feature)
        {
            SdkNetEngine engine = new SdkNetEngine();
            // The timeline request sets IsBusy before sending, unlike the REST requests; its answer
            // honours and resets the cancel flag as theirs do.
            IsBusy = true;
            cmdNormalMessages cmn = new cmdNormalMessages();
            cmn.acessToken = Access_Token;
            cmn.count = count.ToString();
            cmn.page = page.ToString();
            cmn.feature = feature.ToString();
            engine.RequestCmd(SdkRequestType.FRIENDS_TIMELINE, cmn, new SdkNetEngine.SdkCallBack(Friends_CallBack));
        }

        /// <summary>
        /// 返回首页消息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="response"></param>
        private void Friends_CallBack(SdkRequestType type, SdkResponse response)
        {
            // Every timeline answer is raised through the same RequestComplete event as post and
            // follow answers, so a handler cannot tell them apart by event alone.
            if (RequestComplete != null && _cancelasync)
            {
                RequestComplete(response);
            }
            IsBusy = false;
            _cancelasync = true;
        }

        /// <summary>
        /// 请求应答处理事件
        /// </summary>
        public event RequestCompleteEventHandler RequestComplete;
        /// <summary>
        /// 取消请求
        /// </summary>
        public void CancelAsync() 
        {
            // Only one flag is kept for this instance, so a cancel affects whichever answer, REST
            // or home timeline, arrives next.
            _cancelasync = false;
        }

        /// <summary>
        /// Http访问
        /// </summary>
        /// <param name="rest"></param>
        private void DoHttpRequest(RestRequest rest)
        {
            try
            {
                SdkNetEngine engine = new SdkNetEngine();
                // The access token is read at send time, so it must be set before posting or
                // following.
                engine.SendRequest(rest, new SdkCmdBase() { acessToken = Access_Token }, new SdkNetEngine.RequestBack(RestClientCallback));
                // IsBusy is set only after SendRequest returns; if SendRequest throws, the flag
                // keeps its old value.
                IsBusy = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 返回信息
        /// </summary>
        /// <param name="response"></param>
        private void RestClientCallback(SdkResponse response)
        {
            try
            {
                // When the flag is false the answer is dropped silently, yet IsBusy is still
                // cleared in the finally block.
                if (RequestComplete != null && _cancelasync)
                {
                    RequestComplete(response); 
                }
            }
            catch (Exception)
            { 
            }
            finally
            {
                IsBusy = false;
                // The flag is reset after every REST answer, so a cancel drops just one pending
                // answer and later requests report normally again.
                _cancelasync = true;
            }
        }

        /// <summary>
        /// 新浪微博2.0登录接口
        /// </summary>
        public event RequestOAuth2LoginBackEventHandler LoginCallBack;

        /// <summary>
        /// OAuth2 登录
        /// </summary>
        public void OAuth2ClientLogin(string UserID, string Password) 
        {
            try
            {
                // Any exception from starting the login is swallowed, so LoginCallBack may never
                // be raised for that attempt.
                ClientOAuth.GetAccessToken(UserID, Password, new OAuth2LoginBack(ClientOAuthLoginBack));
            }
            catch (Exception)
            {
            }
            
        }

        /// <summary>
        ///OAuth2 登录返回信息
        /// </summary>
        /// <param name="isSucess"></param>
        /// <param name="err"></param>
        /// <param name="response"></param>
        private void ClientOAuthLoginBack(bool isSucess, SdkAuthError err, SdkAuth2Res response)
        {
            if (LoginCallBack != null) 
            {
                LoginCallBack(isSucess,err,response);
            }
        }

        /// <summary>
        /// 关注某用户
        /// </summary>
        /// <param name="UserUID"></param>
        /// <param name="UserScreen_Name"></param>
        public void FollowUser(string UserUID,string UserScreen_Name)
        {
            //参数：uid、screen_name。uid和screen_name二者选其一
            //https://api.weibo.com/2/friendships/create.json
            try
            {
                RestRequest rest = new RestRequest();
                rest.Method = WebMethod.Post;
                rest.Path = "friendships/create.json";
                // Both uid and screen_name are always added, even when one of them is null or
                // empty.
                rest.AddParameter("uid", UserUID);
                rest.AddParameter("screen_name", UserScreen_Name);
                DoHttpRequest(rest);
            }
            catch (Exception)
            {
            }
        }

        #region 相关类型定义

        public delegate void RequestCompleteEventHandler(SdkResponse response);

        public delegate void RequestOAuth2LoginBackEventHandler(bool isSucess, SdkAuthError err, SdkAuth2Res response);        

        #endregion
    }
}
