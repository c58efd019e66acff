/*
 * Runs the offline download page through PhoneSession and checks what lands in the phone's
 * isolated folder. That covers the stored list, a thumbnail and an Origin copy for each item, and
 * the cleared cache. offline.json is read as XML whose text holds the JSON list, so each check
 * parses both layers.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SeldaDex.Tests
{
    public class OfflineJobTests
    {
        [Fact]
        public void Back_during_an_offline_download_stops_it_and_stores_nothing()
        {
            using var phone = new PhoneSession();
            // The & leaves the download running while back asks to leave. ok confirms, so the
            // download ends as failed and neither the list nor the Origin folder may be written.
            string output = phone.Run("cancel", "tap OffLine", "appbar 0 &", "back", "ok", "show");

            Assert.Contains("[messagebox] 提示: 正在下载，是否退出?", output);
            Assert.Contains("#txtCompletedMsg \"下载失败\"", output);
            Assert.False(File.Exists(Path.Combine(phone.Data, "isolated", "offline.json")));
            Assert.False(Directory.Exists(Path.Combine(phone.Data, "isolated", "WBCache", "Origin")));        }

        [Fact]
        public void The_download_button_starts_a_new_download_once_the_last_one_ended()
        {
            using var phone = new PhoneSession();
            // There are two downloads in one run, the second after choosing the second count
            // option. A stored list of 20 items shows that the second download ran and replaced
            // the first, which used the default of 10.
            phone.Run("cancel", "tap OffLine", "appbar 0", "select offlineNum 1", "appbar 0");

            Assert.Equal(20, JObject.Parse(System.Xml.Linq.XElement.Parse(phone.IsolatedFile("offline.json")).Value)["data"].Count());
        }

        [Fact]
        public void An_offline_download_stores_the_list_and_both_pictures_of_each_item_and_the_feed_reads_them_without_network()
        {
            using var phone = new PhoneSession();
            string output = phone.Run("cancel", "tap OffLine", "appbar 0", "show", "network none");

            Assert.Contains("#txtCompletedMsg \"下载成功\"", output);
            // The default count stores 10 items. Each item needs its picture under WBCache and a
            // copy under WBCache/Origin.
            var ids = JObject.Parse(System.Xml.Linq.XElement.Parse(phone.IsolatedFile("offline.json")).Value)["data"].Select(i => (string)i["weibo_id"]).ToArray();
            Assert.Equal(10, ids.Length);
            string cache = Path.Combine(phone.Data, "isolated", "WBCache");
            foreach (var id in ids)
            {
                Assert.True(File.Exists(Path.Combine(cache, id + ".jpg")), id);
                Assert.True(File.Exists(Path.Combine(cache, "Origin", id + ".jpg")), id);
            }

            // Clearing the log before the next run lets the last check prove that the feed fetched
            // no picture from the network.
            phone.ServerLog.GetStringBuilder().Clear();
            output = phone.Run("show");
            Assert.Contains("[popup] 离线阅读模式启动", output);
            Assert.Contains("#VirtualItemContainer items=3", output);
            Assert.Contains("Image #ImageEntry image WriteableBitmap 140x196", output);
            Assert.DoesNotContain("/feed/", phone.ServerLog.ToString());
        }

        [Fact]
        public void A_list_the_server_refuses_ends_the_offline_download_as_failed()
        {
            // Replacing the official mail address in the feed data makes the list unusable for the
            // download, so it must end with the error popup and the failed message.
            using var phone = new PhoneSession(data => File.WriteAllText(Path.Combine(data, "feed.json"), File.ReadAllText(Path.Combine(data, "feed.json")).Replace("\"official@mail.example\"", "\"other@mail.example\"")));
            string output = phone.Run("cancel", "tap OffLine", "appbar 0", "show");

            Assert.Contains("[popup] 下载过程中出现错误，请重试！", output);
            Assert.Contains("#txtCompletedMsg \"下载失败\"", output);
        }

        [Fact]
        public void Clearing_the_cache_removes_the_cached_pictures()
        {
            using var phone = new PhoneSession();
            string output = phone.Run("cancel", "select panoramaCtrl 1", "tap GridClearCache");

            Assert.Contains("[popup] 正在清除...", output);
            Assert.Contains("[popup] 缓存清除成功", output);
            // After clearing, neither the WBCache folder nor any jpg anywhere under isolated may
            // remain.
            Assert.False(Directory.Exists(Path.Combine(phone.Data, "isolated", "WBCache")));
            Assert.Empty(Directory.GetFiles(Path.Combine(phone.Data, "isolated"), "*.jpg", SearchOption.AllDirectories));
        }
    }
}
