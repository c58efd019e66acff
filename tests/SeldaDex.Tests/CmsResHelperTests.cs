/*
 * Checks CmsResHelper.ParseCmsResData on small JSON answers built in memory. The data array comes
 * back as a list of objects and the page count comes back through the out parameter. The count is
 * 0 when it is absent, and an answer without results gives a null list.
 */
using System.IO;
using System.Text;
using SeldaDex._0.EngineLib;
using Xunit;

namespace SeldaDex.Tests
{
    public class CmsResHelperTests
    {
        /// <summary>
        /// Wraps a JSON text as a UTF-8 stream, which is the input the parser reads.
        /// </summary>
        static Stream Json(string s) => new MemoryStream(Encoding.UTF8.GetBytes(s));

        [Fact]
        public void ParseCmsResData_reads_the_page_and_the_page_count()
        {
            int pages;
            var data = CmsResHelper.ParseCmsResData(Json("{\"results\":[{\"r\":{\"totalPage\":\"3\",\"data\":[{\"_id\":\"a\"},{\"_id\":\"b\"}]}}]}"), out pages);
            Assert.Equal(2, data.Count);
            Assert.Equal("b", data[1]["_id"].ToString());
            Assert.Equal(3, pages);
        }

        [Fact]
        public void ParseCmsResData_keeps_the_data_without_a_page_count_and_gives_null_for_a_bad_answer()
        {
            int pages;
            var data = CmsResHelper.ParseCmsResData(Json("{\"results\":[{\"r\":{\"data\":[{\"_id\":\"a\"}]}}]}"), out pages);
            Assert.Single(data);
            Assert.Equal(0, pages);

            Assert.Null(CmsResHelper.ParseCmsResData(Json("{\"error\":\"bad session\"}"), out pages));
            Assert.Equal(0, pages);
        }
    }
}
