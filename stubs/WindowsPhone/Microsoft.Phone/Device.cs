// Stand-in of the Windows Phone platform: Microsoft.Phone.Info (device id and name fixed per phone data folder, memory figures) and Microsoft.Phone.Net.NetworkInformation (network type from the host).
using System;
using System.IO;
using System.Security.Cryptography;

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        public static object GetValue(string propertyName)
        {
            switch (propertyName)
            {
                case "DeviceUniqueId":
                    var file = StandIn.Phone.DataPath("device-id");
                    if (!File.Exists(file)) File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(20));
                    return File.ReadAllBytes(file);
                // This is fixed text here; the platform reports the handset's model name.
                case "DeviceName": return "StandIn Phone";
                default: throw new ArgumentOutOfRangeException(nameof(propertyName));
            }
        }
    }

    public static class DeviceStatus
    {
        static long _peak;
        public static long ApplicationCurrentMemoryUsage { get { var m = GC.GetTotalMemory(false); if (m > _peak) _peak = m; return m; } }
        public static long ApplicationPeakMemoryUsage => Math.Max(_peak, ApplicationCurrentMemoryUsage);
        /// <summary>
        /// This and DeviceTotalMemory are fixed here, at 300 MB and 1 GB, and are not the handset's
        /// figures.
        /// </summary>
        public static long ApplicationMemoryUsageLimit => 300L << 20;
        public static long DeviceTotalMemory => 1L << 30;
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType { None = 0, Unknown = 1, Ethernet = 6, Wireless80211 = 71, MobileBroadbandGsm = 145, MobileBroadbandCdma = 146 }

    public static class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType => StandIn.Phone.Network;
    }
}
