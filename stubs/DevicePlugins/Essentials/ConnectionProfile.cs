// Stand-in for the device's network state (Xamarin.Essentials throws off-device).
namespace Xamarin.Essentials
{
    public enum ConnectionProfile
    {
        Unknown,
        Bluetooth,
        Cellular,
        Ethernet,
        WiFi,
        Other
    }
}
