/*
 * Holds the type, URL and HTTP method that describe one CMS request.
 */
namespace SeldaDex._0.EnumLib
{
    public struct CMSHttpArgs
    {
        public THttpEnum HttpType { get; set; }
        public string HttpUrl { get; set; }
        public THttpMethod Method { get; set; }
    }
}
