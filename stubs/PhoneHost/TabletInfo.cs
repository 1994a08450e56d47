// Host stand-in: the tablet's screen, turned as the orientation stand-in (LANVELIO_ORIENTATION)
// says when the app starts, and again at each turn it reports.
using Plugin.DeviceOrientation;
using DeviceOrientation = Xamarin.Forms.Internals.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class TabletInfo : DeviceInfo
    {
        public override Size PixelScreenSize => IsLandscape ? new Size(1920, 1200) : new Size(1200, 1920);

        public override Size ScaledScreenSize => IsLandscape ? new Size(960, 600) : new Size(600, 960);

        public override double ScalingFactor => 2;

        public TabletInfo()
        {
            Turn();
            CrossDeviceOrientation.Current.OrientationChanged += (s, e) => Turn();
        }

        void Turn() => CurrentOrientation = IsLandscape ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;

        static bool IsLandscape =>
            CrossDeviceOrientation.Current.CurrentOrientation == DeviceOrientations.LandscapeLeft ||
            CrossDeviceOrientation.Current.CurrentOrientation == DeviceOrientations.LandscapeRight;
    }
}
