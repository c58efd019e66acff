// Stand-in of the Windows Phone platform: Microsoft.Phone.Tasks launchers (print what they would open).
using System;

namespace Microsoft.Phone.Tasks
{
    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }
        public void Show() => StandIn.Phone.Print("[task] WebBrowserTask " + Uri);
    }

    public sealed class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }
        public void Show() => StandIn.Phone.Print("[task] MarketplaceDetailTask " + ContentIdentifier);
    }

    public sealed class MarketplaceReviewTask
    {
        public void Show() => StandIn.Phone.Print("[task] MarketplaceReviewTask");
    }
}
