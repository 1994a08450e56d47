// Stand-in for the tablet's orientation sensor (Xam.Plugin.DeviceOrientation is not served).
namespace Plugin.DeviceOrientation.Abstractions
{
    public enum DeviceOrientations
    {
        Undefined,
        Portrait,
        PortraitFlipped,
        LandscapeLeft,
        LandscapeRight
    }
}
