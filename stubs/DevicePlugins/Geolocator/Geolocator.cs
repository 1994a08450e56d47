// Stand-in for the tablet's GPS (Xam.Plugin.Geolocator is not served). The fix is
// LANVELIO_POSITION, "latitude,longitude" in invariant culture, or "denied" when the app may not
// use the position, read at each call.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public class Geolocator
    {
        /// <summary>
        /// Metres; a stand-in fix is exact, so it only records what was asked.
        /// </summary>
        public double DesiredAccuracy { get; set; }

        /// <summary>
        /// With no fix set the call waits out its timeout and fails, as a GPS with no fix does.
        /// </summary>
        public async Task<Position> GetPositionAsync(TimeSpan timeout)
        {
            var fix = Environment.GetEnvironmentVariable("LANVELIO_POSITION");
            if (string.IsNullOrWhiteSpace(fix))
            {
                await Task.Delay(timeout);
                throw new TimeoutException($"Nessuna posizione GPS entro {timeout.TotalSeconds} secondi.");
            }

            if (fix == "denied")
                throw new UnauthorizedAccessException("Permesso di localizzazione negato.");

            var parts = fix.Split(',');
            return new Position(double.Parse(parts[0], CultureInfo.InvariantCulture),
                double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }
}
