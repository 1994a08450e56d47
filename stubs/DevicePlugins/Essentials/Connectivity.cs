// Stand-in for the device's network state (Xamarin.Essentials throws off-device). The state is
// LANVELIO_NETWORK, "<NetworkAccess>[:<ConnectionProfile>,...]", read at each call; unset it is
// "Internet:WiFi".
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess =>
            (NetworkAccess)Enum.Parse(typeof(NetworkAccess), Setting()[0], true);

        public static IEnumerable<ConnectionProfile> Profiles =>
            Setting().Skip(1)
                .SelectMany(p => p.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                .Select(p => (ConnectionProfile)Enum.Parse(typeof(ConnectionProfile), p.Trim(), true))
                .ToList();

        static string[] Setting() =>
            (Environment.GetEnvironmentVariable("LANVELIO_NETWORK") ?? "Internet:WiFi").Split(new[] { ':' }, 2);
    }
}
