// Stand-in for the tablet's orientation sensor (Xam.Plugin.DeviceOrientation is not served). The
// orientation is LANVELIO_ORIENTATION, a DeviceOrientations name read at each call; unset it is
// Portrait.
using System;
using Plugin.DeviceOrientation.Abstractions;

namespace Plugin.DeviceOrientation
{
    public class DeviceOrientation
    {
        public DeviceOrientations CurrentOrientation =>
            (DeviceOrientations)Enum.Parse(typeof(DeviceOrientations),
                Environment.GetEnvironmentVariable("LANVELIO_ORIENTATION") ?? nameof(DeviceOrientations.Portrait), true);

        /// <summary>
        /// A setting has no sensor behind it to report a turn, so this is never raised.
        /// </summary>
        public event EventHandler OrientationChanged { add { } remove { } }
    }
}
