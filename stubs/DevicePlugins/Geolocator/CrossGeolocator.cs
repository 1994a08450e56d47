// Stand-in for the tablet's GPS (Xam.Plugin.Geolocator is not served).
namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static Geolocator Current { get; } = new Geolocator();
    }
}
