// Stand-in for the tablet's orientation sensor (Xam.Plugin.DeviceOrientation is not served).
namespace Plugin.DeviceOrientation
{
    public static class CrossDeviceOrientation
    {
        public static DeviceOrientation Current { get; } = new DeviceOrientation();
    }
}
