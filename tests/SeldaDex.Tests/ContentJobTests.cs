/*
 * Drives the phone through PhoneSession runs and checks the printed view tree and the server log
 * for the content lists. These cover the picture feed with its paging, and the switch that moves
 * the feed to a built-in account and the catalogue to a local filter file. They also cover cartoon
 * chapters, pages and pinned tiles, the topic list and picture saving. Each test starts a fresh
 * session and sends input lines. It then cuts the output at page headers or view names and counts
 * the decoded pictures in those slices.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SeldaDex.Tests
{
    public class ContentJobTests
    {
        // The text of `show` between two names, and the decoded pictures in it.
        static string Part(string s, string from, string to) { int i = s.IndexOf(from); Assert.True(i >= 0, s); return s.Substring(i, s.IndexOf(to, i) - i); }
        static int Pictures(string s) => Regex.Matches(s, "image WriteableBitmap").Count;

        [Fact]
        public void Feed_fills_with_the_servers_pictures_scroll_adds_the_next_page_then_says_all_loaded()
        {
            using var phone = new PhoneSession();
            // The first show follows the first page. The last two scrolls go past the end, so the
            // end popup must appear exactly once.
            string output = phone.Run("cancel", "show", "scroll wbModelView", "show", "scroll wbModelView", "scroll wbModelView");
            // Each print of the main page starts a new part, so shows[1] and shows[2] are the
            // prints before and after the first scroll.
            string[] shows = output.Split("page /ModuleViewPage.xaml");
            Assert.True(shows.Length > 2, output);
            // 24 posts, 20 a page, the gif one left out.
            Assert.Equal(19, Pictures(Part(shows[1], "#wbModelView", "#cartoonModuleView")));
            Assert.Equal(23, Pictures(Part(shows[2], "#wbModelView", "#cartoonModuleView")));
            // This log line shows that a thumbnail was fetched through the proxy and answered with
            // 200.
            Assert.Contains("feed/t/3600000000000001.jpg -> 200", phone.ServerLog.ToString());
            Assert.Single(Regex.Matches(output, "\\[popup\\] 已经全部加载完毕"));
            // The popup must come after the last feed print, so the end notice follows the final
            // load.
            Assert.True(output.IndexOf("[popup]") > output.LastIndexOf("#wbModelView"), output);
        }

        [Fact]
        public void Switch_off_takes_the_feed_from_the_builtin_accounts_capture_and_the_catalogue_from_CartoonFilter()
        {
            // A switch file that maps "1.0" to off changes where the lists come from. Only this
            // session's copy of the server data is edited, so other tests keep the default.
            using var phone = new PhoneSession(data => File.WriteAllText(Path.Combine(data, "switch.json"), "{\"1.0\": \"off\"}"));
            string output = phone.Run("cancel", "select panoramaCtrl 1", "show"), log = phone.ServerLog.ToString();
            // With the switch off, the phone first gets an access token and then reads the
            // account's pictures from the m folder. It never calls the channel route that the
            // default feed uses.
            Assert.Contains("POST api.weibo.com/oauth2/access_token -> 200", log);
            Assert.Contains("feed/m/3600000000000340.jpg -> 200", log);
            Assert.DoesNotContain("weibo/channel", log);
            // A page of the capture holds as many as the feed asks for: all 20 of the built-in account's.
            Assert.Equal(20, Pictures(Part(output, "#wbModelView", "#cartoonModuleView")));
            // CartoonFilter.json has two of the server's three cartoons.
            Assert.Equal(2, Pictures(Part(output, "#cartoonModuleView", "#TopicView")));
        }

        [Fact]
        public void Cartoons_list_chapters_or_pages_pin_to_a_tile_that_reopens_them_and_a_page_opens_the_zoom_page()
        {
            using var phone = new PhoneSession();
            // Item0 opens the first cartoon's chapter list and then a chapter, and two backs
            // return to the catalogue. Item1 is then opened and pinned with the first app bar
            // button, reopened from tile 1, and its second page is tapped.
            string output = phone.Run("cancel", "select panoramaCtrl 1", "show", "tap Item0", "show", "tap CustomChapterCtrl 0", "show",
                "back", "back", "tap Item1", "appbar 0", "tiles", "tile 1", "show", "tap CustomGridItem 1");
            // Splitting at page headers gives shows[1] a main page print with the catalogue and
            // shows[2] the chapter list of p001. shows[3] starts at the pages of c001 and runs on
            // through the pinning of p002, and shows[4] is p002 reopened from its tile.
            string[] shows = output.Split("\npage ");
            Assert.Equal(3, Pictures(Part(shows[1], "#cartoonModuleView", "#TopicView")));
            Assert.StartsWith("/ViewPages/CMSModule/CmsDisplayPage.xaml?id=p001\n", shows[2]);
            Assert.Matches("CustomChapterCtrl(.|\\n)*\"Chapter 1\"(.|\\n)*CustomChapterCtrl(.|\\n)*\"Chapter 2\"", shows[2]);
            Assert.StartsWith("/ViewPages/CMSModule/CmsDisplayPage.xaml?id=c001&type=CmsMultProduct", shows[3]);
            Assert.Equal(3, Pictures(shows[3]));
            Assert.Contains("[tile] 1 /ViewPages/CMSModule/CmsDisplayPage.xaml?id=p002&tile=true \"Dog Tales\"", shows[3]);
            Assert.StartsWith("/ViewPages/CMSModule/CmsDisplayPage.xaml?id=p002&tile=true\n", shows[4]);
            Assert.Contains("#txtTitle \"Dog Tales\"", shows[4]);
            Assert.Equal(21, Regex.Matches(shows[4], "CustomGridItem").Count);
            Assert.Contains("[navigate] /ViewPages/CMSModule/CmsZoomPage.xaml?form=cms", shows[4]);
        }

        [Fact]
        public void Cartoons_beyond_one_template_go_into_right_and_left_templates_in_turn()
        {
            // Ten extra products, each with one picture, go in front of the existing ones so that
            // the catalogue outgrows one template.
            string more = string.Concat(Enumerable.Range(1, 10).Select(i => "{\"_id\": \"q" + i + "\", \"name\": \"Q" + i + "\", \"img\": \"1.jpg\", \"pages\": [\"1.jpg\"]},"));
            using var phone = new PhoneSession(data => File.WriteAllText(Path.Combine(data, "cms.json"), File.ReadAllText(Path.Combine(data, "cms.json")).Replace("\"products\": [", "\"products\": [" + more)));
            string cartoons = Part(phone.Run("cancel", "select panoramaCtrl 1", "show"), "#cartoonModuleView", "#TopicView");
            // The 10 added cartoons plus the server's 3 give 13 pictures. These fill a right
            // template, then a left one, then a right one again.
            Assert.Equal(new[] { "RightModelCtrl", "LeftModelCtrl", "RightModelCtrl" }, Regex.Matches(cartoons, @"\w+ModelCtrl").Select(m => m.Value));
            Assert.Equal(13, Pictures(cartoons));
        }

        [Fact]
        public void Topics_list_the_servers_topics_page_by_page_and_a_tap_opens_that_accounts_pictures()
        {
            // 101 topics: a page of 100, then one more, then the end.
            string more = string.Concat(Enumerable.Range(1, 99).Select(i => ",{\"title\": \"T" + i + "\", \"description\": \"d\", \"account_name\": \"t" + i + "\", \"screen_name\": \"T\", \"password\": \"p\", \"picurl\": \"http://img.picservice.example/img/2.jpg\"}"));
            // The topics file ends with its closing bracket. Trimming that bracket and appending
            // 99 entries, each led by a comma, keeps a single JSON array, and with the existing
            // Cats and Dogs that makes 101 topics.
            using var phone = new PhoneSession(data => File.WriteAllText(Path.Combine(data, "topics.json"), File.ReadAllText(Path.Combine(data, "topics.json")).TrimEnd().TrimEnd(']') + more + "]"));
            string output = phone.Run("cancel", "select panoramaCtrl 2", "scroll TopicView", "scroll TopicView", "scroll TopicView", "show", "tap CustomTopicCtrl 1", "show");
            string topics = Part(output, "#TopicView", "PivotItem");
            Assert.Contains("#txtTitle \"Cats\"", topics);
            Assert.Contains("#txtTitle \"Dogs\"", topics);
            Assert.Equal(101, Regex.Matches(topics, "CustomTopicCtrl").Count);
            Assert.Contains("#txtTitle \"T99\"", topics);
            Assert.DoesNotContain("transparent", topics);
            Assert.Single(Regex.Matches(output, "\\[popup\\] 已经全部加载完毕"));
            // The progress bar must already be hidden on the main page before the topic tap
            // navigates away.
            Assert.Contains("#ProgressBar collapsed", Part(output, "page /ModuleViewPage.xaml", "[navigate]"));
            // Tapping CustomTopicCtrl 1 opens the second topic, Dogs. Its page shows four pictures
            // of that account, and the server log shows them fetched from the m folder.
            string page = output.Substring(output.IndexOf("page /ViewPages/WBModule/WBStatusPage.xaml?type=topic&title=Dogs"));
            Assert.Contains("#txtTitle \"Dogs\"", page);
            Assert.Equal(4, Pictures(page));
            Assert.Contains("feed/m/3600000000000540.jpg -> 200", phone.ServerLog.ToString());
        }

        [Fact]
        public void Save_stores_the_shown_picture_once_and_a_second_save_says_it_is_saved()
        {
            using var phone = new PhoneSession();
            // Each pictures command lists the stored files. With one stored file, splitting at the
            // marker gives 3 parts, and a second stored copy would add more.
            string output = phone.Run("cancel", "tap CustomGridItem 0", "appbar 1", "pictures", "appbar 1", "pictures");
            string[] saves = output.Split("[picture] ");
            Assert.Equal(3, saves.Length);
            Assert.StartsWith("3600000000000024.jpg 1200 bytes", saves[1]);
            // The first save shows no popup. The popup in saves[1] comes from the second press,
            // after the first listing.
            Assert.DoesNotContain("[popup]", saves[0]);
            Assert.Contains("[popup] 图片已保存到手机相簿", saves[1]);

            // The share panel opened and closed while a save runs: one later tap saves once.
            output = phone.Run("cancel", "tap CustomGridItem 0", "appbar 1 &", "appbar 0", "back", "appbar 1");
            Assert.DoesNotContain("Exception", output);
            // There are two popups in all, one for each press, so neither press reports twice.
            Assert.Equal(2, Regex.Matches(output, "\\[popup\\] 图片已保存到手机相簿").Count);
            // Back while a save runs leaves the page.
            output = phone.Run("cancel", "tap CustomGridItem 1", "appbar 1 &", "back", "show");
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("page /ModuleViewPage.xaml", output);
        }
    }
}
