using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SeldaDex.Tests
{
    public class AdJobTests
    {
        [Fact]
        public void The_feed_shows_the_servers_ads_and_the_local_slide_and_a_tap_acts_by_the_selected_ads_type()
        {
            using var phone = new PhoneSession();
            // A short right drag settles on the last ad (the cms one), a long one goes back to the app ad.
            string output = phone.Run("cancel", "show", "drag CanvasImageView 10 0", "tap CustomADCtrl 0", "show", "back",
                "drag CanvasImageView 200 0", "tap CustomADCtrl 0");

            var banner = Regex.Match(output, @"CustomADCtrl\n(.*\n)*?\s+Border").Value;
            var slides = Regex.Matches(banner, @"Image image (\S+)").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "1.jpg", "software.jpg", "2.jpg", "4.jpg", "5.jpg", "1.jpg", "software.jpg" }, slides.Select(s => s.Substring(s.LastIndexOf('/') + 1)));
            Assert.Contains("get_ad_productid", phone.ServerLog.ToString());
            Assert.Contains("[navigate] /ViewPages/CMSModule/CmsDisplayPage.xaml?id=p001&type=ECms&f=a", output);
            Assert.Contains("TextBlock \"Chapter 1\"", output);
            Assert.Contains("[task] MarketplaceDetailTask 33333333-3333-3333-3333-333333333333", output);

            // A list without ads shows the banner's load error, and the feed goes on.
            using var none = new PhoneSession(data => File.WriteAllText(Path.Combine(data, "ads.json"), "[]"));
            output = none.Run("cancel", "show");
            Assert.Contains("\"围观广告加载失败\"", output);
            Assert.Matches("#wbModelView(.|\\n)*CustomGridItem", output);
        }
    }
}
