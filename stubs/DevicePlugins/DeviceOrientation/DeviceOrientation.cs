// Stand-in for the tablet's orientation sensor (Xam.Plugin.DeviceOrientation is not served). The
// orientation is LANVELIO_ORIENTATION, a DeviceOrientations name read at each call; unset it is
// Portrait. SendOrientationChanged plays the sensor reporting a turn.
using System;
using Plugin.DeviceOrientation.Abstractions;

namespace Plugin.DeviceOrientation
{
    public class DeviceOrientation
    {
        public DeviceOrientations CurrentOrientation =>
            (DeviceOrientations)Enum.Parse(typeof(DeviceOrientations),
                Environment.GetEnvironmentVariable("LANVELIO_ORIENTATION") ?? nameof(DeviceOrientations.Portrait), true);

        public event EventHandler OrientationChanged;

        /// <summary>
        /// Turns the tablet: from now on CurrentOrientation reports the new orientation, and
        /// OrientationChanged is raised on the caller's thread.
        /// </summary>
        public void SendOrientationChanged(DeviceOrientations orientation)
        {
            Environment.SetEnvironmentVariable("LANVELIO_ORIENTATION", orientation.ToString());
            OrientationChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
