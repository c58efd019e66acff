/*
 * Static device UID and Umeng app key strings, both publicly writable.
 */
using System;

namespace SeldaDex._0.PublicInc
{
    public class AppStatistics
    {
        static public String DeviceUID = "DiversUID";
        static public String UmengKey = "YOUR_UMENG_APP_KEY";
    }
}
