// Stand-in for the device's network state (Xamarin.Essentials throws off-device).
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }
}
