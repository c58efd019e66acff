// Stand-in of the Hammock REST library as bundled with the Weibo SDK: RestRequest, WebMethod, WebParameter.
using System.Collections.Generic;
using Hammock.Web;

namespace Hammock.Web
{
    public enum WebMethod { Get, Post }

    public class WebParameter
    {
        public WebParameter(string name, string value) { Name = name; Value = value; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

namespace Hammock
{
    public class RestRequest
    {
        internal readonly List<WebParameter> Parameters = new List<WebParameter>();
        internal readonly List<WebParameter> Fields = new List<WebParameter>();
        internal readonly List<string[]> Files = new List<string[]>();
        public WebMethod Method { get; set; }
        public string Path { get; set; }
        public void AddParameter(string name, string value) { Parameters.Add(new WebParameter(name, value)); }
        public void AddField(string name, string value) { Fields.Add(new WebParameter(name, value)); }
        public void AddFile(string name, string fileName, string filePath, string contentType) { Files.Add(new[] { name, fileName, filePath, contentType }); }
    }
}
