// Stand-in of the phone: the console start of the host (PHONE_DATA names the phone's data folder).
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main() => Host.Run(Console.In, Console.Out, Environment.GetEnvironmentVariable("PHONE_DATA") ?? "phone-data");
    }
}
