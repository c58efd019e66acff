/*
 * Checks the zoom page for feed pictures and for cartoon pages. Left drags step to the next
 * picture and on past the page end, and double taps toggle the zoom control.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SeldaDex.Tests
{
    public class ZoomJobTests
    {
        [Fact]
        public void A_left_drag_on_a_feed_picture_shows_the_next_one_and_dragging_on_fetches_the_next_page()
        {
            using var phone = new PhoneSession();
            // The feed's first page holds items 24..5 but the gif 19; the tapped tile is 23.
            var drags = Enumerable.Repeat("drag GridMidFrame -300 0", 19);
            string output = phone.Run(new[] { "cancel", "tap CustomGridItem 1", "drag GridMidFrame -300 0", "appbar 1" }
                .Concat(drags).Concat(new[] { "appbar 1", "pictures" }).ToArray());

            var saved = Regex.Matches(output, @"\[picture\] (\d+)\.jpg").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(new[] { "3600000000000022", "3600000000000002" }, saved);
            Assert.True(Regex.Matches(phone.ServerLog.ToString(), "weibo/channel").Count > 1);
        }

        [Fact]
        public void A_double_tap_on_a_cartoon_page_zooms_in_and_a_second_one_zooms_out()
        {
            using var phone = new PhoneSession();
            string output = phone.Run("cancel", "select panoramaCtrl 1", "tap Item1", "tap CustomGridItem 1",
                "doubletap GridMidFrame", "show", "doubletap GridImage", "show");

            // Skip(1) drops the text before the first zoom page print, which leaves one part for
            // each show.
            var shows = output.Split("page /ViewPages/CMSModule/CmsZoomPage.xaml").Skip(1).ToArray();
            Assert.Equal(2, shows.Length);
            Assert.Matches(@"CustomZoomCtrl #CanvasZoomControl\n\s+Grid #GridImage", shows[0]);
            Assert.Contains("CustomZoomCtrl #CanvasZoomControl collapsed", shows[1]);
        }
    }
}
