/*
 * Turns the device's current network access, read from Xamarin.Essentials, into a label with an
 * icon, and reports whether full internet access exists. Icon file paths are resolved through the
 * injected utilities service, so that service must be supplied before either method is called.
 * Nothing is cached: each call reads the live connectivity state.
 */
using System;
using System.Linq;
using Lanvelio.Models.Connectivity;
using Lanvelio.Services.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Lanvelio.Services.Connectivity
{
    public class ConnectivityService : IConnectivityService
    {
        readonly IUtilitiesService _utilityService;

        public ConnectivityService(IUtilitiesService utilityService)
        {
            _utilityService = utilityService;
        }

        public ConnectivityInfo GetPathConnectivityIcon()
        {
            ConnectivityInfo ci = new ConnectivityInfo();

            var current = Xamarin.Essentials.Connectivity.NetworkAccess;

            // Unknown access, no access and constrained internet all show as not connected.
            // Local-only access gets its own icon.
            switch (current)
            {
                case NetworkAccess.Unknown:
                case NetworkAccess.None:
                case NetworkAccess.ConstrainedInternet:
                    ci.Path = ImageSource.FromFile(_utilityService.GetSourceImage("Connectivity/NoConnection.png"));
                    ci.Description = "Non connesso";
                    break;

                case NetworkAccess.Local:
                    ci.Path = ImageSource.FromFile(_utilityService.GetSourceImage("Connectivity/Ethernet.png"));
                    ci.Description = "Rete locale";
                    break;

                case NetworkAccess.Internet:

                    // Connection to internet available
                    var profiles = Xamarin.Essentials.Connectivity.Profiles;
                    // The three profile checks are not exclusive and run in order, so the last
                    // match wins: a device on both Wi-Fi and cellular ends up labelled Rete. If no
                    // profile matches, Path and Description stay null.
                    if (profiles.Contains(ConnectionProfile.WiFi) || profiles.Contains(ConnectionProfile.Ethernet))
                    {
                        ci.Path = ImageSource.FromFile(_utilityService.GetSourceImage("Connectivity/WiFi.png"));
                        ci.Description = "Wi-fi";
                    }

                    if (profiles.Contains(ConnectionProfile.Bluetooth))
                    {
                        ci.Path = ImageSource.FromFile(_utilityService.GetSourceImage("Connectivity/Bluetooth.png"));
                        ci.Description = "Bluetooth";
                    }

                    if (profiles.Contains(ConnectionProfile.Cellular) || profiles.Contains(ConnectionProfile.Other) || profiles.Contains(ConnectionProfile.Unknown))
                    {
                        ci.Path = ImageSource.FromFile(_utilityService.GetSourceImage("Connectivity/Network.png"));
                        ci.Description = "Rete";
                    }
                    break;
            }

            return ci;

        }

        public bool IsConnected()
        {
            var current = Xamarin.Essentials.Connectivity.NetworkAccess;

            // Only NetworkAccess.Internet counts. Local access returns false here even though the
            // icon method gives it its own icon.
            if (current != NetworkAccess.Internet)
                return false;
            else
                return true;
        }
    }
}
