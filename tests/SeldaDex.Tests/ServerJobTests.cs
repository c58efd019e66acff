/*
 * Checks how the phone deals with the servers. The phone registers on the content server once and
 * logs in with the stored uid on the next start. The SinaWeibo client signs in, posts, reports
 * error codes and cancels. The second test calls that client in this process, points its API at
 * the session's server through an environment variable, and waits on its callbacks with one shared
 * event.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using QCSinaHelper;
using SeldaDex._0.EngineLib;
using WeiboSdk;
using Xunit;

namespace SeldaDex.Tests
{
    public class ServerJobTests
    {
        [Fact]
        public void MainPage_registers_on_the_content_server_then_logs_in_with_the_stored_uid()
        {
            using var phone = new PhoneSession();
            phone.Run("cancel");
            // The first start has no stored uid, so it registers with -1. The uid in the server's
            // answer must then be stored in DiversUID.
            var reg = Regex.Match(phone.ServerLog.ToString(), "cms register uid=-1 -> \\{\"uid\":\"(\\d+)\"\\}");
            Assert.True(reg.Success, phone.ServerLog.ToString());
            string uid = reg.Groups[1].Value;
            Assert.Contains(">" + uid + "<", phone.IsolatedFile("DiversUID"));
            Assert.Contains(">D-0001<", phone.IsolatedFile("DeviceDid"));

            // A second start in the same data folder logs in with that uid and must not register
            // again.
            phone.Run("cancel");
            Assert.Contains("cms login uid=" + uid + " -> {\"uid\":\"" + uid + "\"}", phone.ServerLog.ToString());
            Assert.Single(Regex.Matches(phone.ServerLog.ToString(), "cms register"));
        }

        [Fact]
        public void SinaWeibo_posts_with_the_token_it_signed_in_for_and_a_bad_token_gets_Weibos_error()
        {
            using var phone = new PhoneSession();
            Environment.SetEnvironmentVariable("WEIBO_API", phone.Url + "/");
            WBHelper.IsCartoonKey = true;
            var sina = new SinaWeibo();
            SdkAuth2Res auth = null;
            // This one event serves every callback, so it is reset before each request that waits
            // on it.
            var done = new ManualResetEventSlim();
            sina.LoginCallBack += (ok, err, res) => { auth = ok ? res : null; done.Set(); };
            sina.OAuth2ClientLogin("reader@mail.example", "reader-pw");
            Assert.True(done.Wait(10000));
            Assert.NotNull(auth);

            SdkResponse answer = null;
            sina.RequestComplete += r => { answer = r; done.Set(); };
            done.Reset();
            sina.Access_Token = auth.accesssToken;
            sina.Share("hello from the phone");
            Assert.True(done.Wait(10000));
            Assert.Equal(SdkErrCode.SUCCESS, answer.errCode);
            // The post must show up in the home timeline that is read back with the same token.
            using (var http = new HttpClient())
                Assert.Contains("hello from the phone", http.GetStringAsync(phone.Url + "/2/statuses/home_timeline.json?access_token=" + auth.accesssToken).Result);

            done.Reset();
            sina.Access_Token = "not-a-token";
            sina.Share("never posted");
            Assert.True(done.Wait(10000));
            Assert.Equal(SdkErrCode.SERVER_ERR, answer.errCode);
            // A bad token is answered as a server error that carries the code 21332.
            Assert.Equal("21332", answer.specificCode);

            // A cancelled home timeline is not delivered, and the next post is.
            sina.Access_Token = auth.accesssToken;
            answer = null;
            // The cancel follows the request at once. The wait then polls up to 100 times, 100 ms
            // apart, about 10 seconds, until the client is no longer busy, and no answer may
            // arrive.
            sina.Home_Line(20, 1, 1);
            sina.CancelAsync();
            for (int i = 0; i < 100 && sina.IsBusy; i++) Thread.Sleep(100);
            Assert.Null(answer);
            done.Reset();
            sina.Share("after a cancel");
            Assert.True(done.Wait(10000));
            Assert.Equal(SdkErrCode.SUCCESS, answer.errCode);
        }
    }
}
