/*
 * Starts the phone, opens the help page and goes back. It then checks the main page's three lists
 * and progress bar, the return to the same main page, and the stored first start flag.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace SeldaDex.Tests
{
    public class StartTests
    {
        [Fact]
        public void The_phone_shows_MainPage_with_its_three_lists_and_Launching_stores_the_first_start()
        {
            using var phone = new PhoneSession();
            string output = phone.Run("cancel", "show", "tap GridHelp", "back", "show");

            int first = output.IndexOf("MainPage");
            Assert.True(first >= 0, output);
            foreach (var name in new[] { "wbModelView", "cartoonModuleView", "TopicView", "ProgressBar" })
                Assert.Contains(name, output);
            Assert.Contains("[navigate] /ViewPages/IntroducePage.xaml", output);
            Assert.True(output.LastIndexOf("MainPage") > output.IndexOf("IntroducePage"), output);
            // The feed must hold at least one item by the first show.
            Assert.Matches("#VirtualItemContainer items=[1-9]", output);
            // Back returns to the same MainPage: its feed is not asked for again.
            Assert.Single(Regex.Matches(phone.ServerLog.ToString(), "weibo/channel"));
            Assert.Contains("true", phone.IsolatedFile("FirstStart"));
        }
    }
}
