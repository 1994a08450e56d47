// Host stand-in: the frame clock that Xamarin.Forms animations run on, about 60 frames a second.
using System.Threading;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class TimerTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer()
        {
            timer = new Timer(_ => SendSignals(), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
