/*
 * Drives the app through scripted phone sessions and checks both the text log and the state the
 * app leaves on its local service. Each PhoneSession.Run takes commands such as taps, text entry,
 * app-bar presses, dialog answers and pivot selection, and returns the printed output. InOrder
 * checks that expected fragments appear in sequence. Token reads the access token saved in the
 * app's isolated-storage user file, and Home fetches the home timeline with it, so posts made
 * through the UI can be checked on the service side. Later Run calls in one test build on the
 * state left by earlier ones in the same session.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace SeldaDex.Tests
{
    // The account and settings jobs of the settings pivot, run in the stand-in phone.
    public class AccountJobTests
    {
        static readonly string[] SignIn = { "tap TextSinaWeibo", "text txtUser reader@mail.example", "text txtPassword reader-pw", "tap btnLogin" };
        /// <summary>
        /// Every script built here first answers the start-up dialog with cancel, then selects
        /// pivot item 3 (the settings panel) and appends the given steps, so Settings("show")
        /// yields three commands.
        /// </summary>
        static string[] Settings(params string[] then) => new[] { "cancel", "select panoramaCtrl 3" }.Concat(then).ToArray();

        /// <summary>
        /// Captures the text between &lt;access_Token&gt; and the next '&lt;' in the saved
        /// user-info file; when there is no such element, Groups[1].Value is empty and Home then
        /// asks with an empty token.
        /// </summary>
        static string Token(PhoneSession phone) => Regex.Match(phone.IsolatedFile("WbUserInfo"), "<access_Token>([^<]*)<").Groups[1].Value;
        static string Home(PhoneSession phone)
        {
            using var http = new HttpClient();
            // Blocking on Result makes a failing request surface as an AggregateException, which
            // fails the test.
            return http.GetStringAsync(phone.Url + "/2/statuses/home_timeline.json?access_token=" + Token(phone)).Result;
        }
        static void InOrder(string output, params string[] parts)
        {
            int at = 0;
            // Each search starts where the previous part was found, not after it, so parts may
            // overlap: "a", "a" both match a single "a". A part missing from that point on fails
            // with the whole output shown.
            foreach (var part in parts) { at = output.IndexOf(part, at); Assert.True(at >= 0, part + " missing in order:\n" + output); }
        }

        [Fact]
        public void Weibo_tile_signs_in_follows_the_official_account_keeps_the_login_and_signs_out()
        {
            using var phone = new PhoneSession();
            // SignIn taps the Weibo tile, fills in the two account fields and presses login; the
            // final "show" prints the screen, where the tile must carry its new label.
            string output = phone.Run(Settings(SignIn.Append("show").ToArray()));
            InOrder(output, "[navigate] /WeiboSdk;component/PageViews/AuthenticationView.xaml", "[popup] 登录成功", "TextSinaWeibo \"退出\"");
            Assert.Contains("Monday comic", Home(phone));

            // A second run in the same session: tapping the tile now asks for confirmation, ok
            // accepts, and the tile label must switch back.
            output = phone.Run(Settings("show", "tap TextSinaWeibo", "ok", "show"));
            InOrder(output, "TextSinaWeibo \"退出\"", "确定要退出微博账号吗?", "TextSinaWeibo \"登录\"");
        }

        [Fact]
        public void Share_posts_the_text_and_picture_refuses_empty_text_and_an_unknown_token_brings_the_sign_in_prompt()
        {
            using var phone = new PhoneSession();
            string[] share = { "select panoramaCtrl 0", "tap CustomGridItem 1", "appbar 0", "text txtShareContent hello", "appbar 0" };
            // After the first share, the app bar is pressed again with blank text, which must be
            // refused with the empty-content popup.
            string output = phone.Run(Settings(SignIn.Concat(share).Concat(new[] { "appbar 0", "text txtShareContent  ", "appbar 0" }).ToArray()));
            InOrder(output, "[popup] 转发发送", "[popup] 内容不能为空哦！");
            // Finds the posted status whose text starts with hello and captures its original_pic
            // URL; downloading that URL then proves the picture reached the service.
            var post = Regex.Match(Home(phone), "\"text\":\"hello[^\"]*\"[^}]*\"original_pic\":\"([^\"]+)\"");
            Assert.True(post.Success, Home(phone));
            using (var http = new HttpClient())
                Assert.NotEmpty(http.GetByteArrayAsync(post.Groups[1].Value).Result);

            string info = Path.Combine(phone.Data, "isolated", "WbUserInfo");
            // Replaces the saved token with one the service does not know, so the next share must
            // fail and raise the sign-in prompt.
            File.WriteAllText(info, File.ReadAllText(info).Replace(Token(phone), "2.00unknown"));
            // Cancel on the prompt gives the panel back; after a new sign-in the share goes out with the new token.
            output = phone.Run(new[] { "cancel" }.Concat(share).Concat(new[] { "cancel", "show", "appbar 0", "ok" }).Concat(SignIn.Skip(1)).Append("appbar 0").ToArray());
            // This expected fragment ends in a newline, so the app-bar button must be printed with
            // exactly that icon path at the end of its line.
            InOrder(output, "[messagebox] 登录微博有好礼途径哦！: 登录时间过长！", "appbar 0 \"搜索\" icon /Resources/Images/check_menubar.png\n",
                "登录时间过长！", "[navigate] /WeiboSdk;component/PageViews/AuthenticationView.xaml", "[popup] 登录成功", "[popup] 转发发送");
        }

        [Fact]
        public void Feedback_asks_to_sign_in_refuses_empty_text_and_posts_to_the_official_account()
        {
            using var phone = new PhoneSession();
            string output = phone.Run(Settings(new[] { "tap Feedback", "appbar 0", "ok" }.Concat(SignIn.Skip(1))
                .Concat(new[] { "appbar 0", "text txtContent great app", "appbar 0", "tap Feedback", "network none", "text txtContent again", "appbar 0" }).ToArray()));
            InOrder(output, "[messagebox] 登录微博有好礼途径哦！:", "[navigate] back /ViewPages/Feedback.xaml", "[popup] 反馈的内容不能为空",
                "[navigate] back /ModuleViewPage.xaml", "[popup] 反馈提交成功", "[popup] 无法连接到互联网");
            // The pattern uses + so that one or more spaces may separate the mention from the
            // feedback text.
            Assert.Matches("\"text\":\"@ExampleOfficial +great app\"", Home(phone));
        }

        [Fact]
        public void Settings_tiles_open_the_review_task_the_about_page_and_the_recommended_apps()
        {
            using var phone = new PhoneSession();
            string output = phone.Run(Settings("tap GridCommend", "appbar 0", "tap GridAbout", "show", "back", "tap Grid 8", "show", "tap CustomTopicCtrl 1"));
            Assert.Equal(2, Regex.Matches(output, @"\[task\] MarketplaceReviewTask").Count);
            InOrder(output, "txtAppName \"爱漫画\"", "txtVersion \"版本：1.0.0.0\"", "[navigate] /ViewPages/SoftWareRecommend.xaml",
                "\"App One\"", "\"App Two\"", "[task] MarketplaceDetailTask 22222222-2222-2222-2222-222222222222");
        }

        [Fact]
        public void Version_check_offers_a_newer_version_and_stays_silent_for_the_same_one()
        {
            using (var phone = new PhoneSession())
                InOrder(phone.Run("ok"), "发现新版本【1.1.0.0】", "[task] MarketplaceDetailTask 33333333-3333-3333-3333-333333333333");

            using var same = new PhoneSession(data => File.WriteAllText(Path.Combine(data, "update.json"), File.ReadAllText(Path.Combine(data, "update.json")).Replace("1.1.0.0", "1.0.0.0")));
            string output = same.Run("show");
            Assert.Contains("MainPage", output);
            Assert.DoesNotContain("[messagebox]", output);
        }
    }
}
