// Host stand-in: the phone's UI thread as a synchronization context, so that an await on it comes
// back to it.
using System.Threading;

namespace PhoneHost
{
    public class MainThreadContext : SynchronizationContext
    {
        readonly MainThread mainThread;

        public MainThreadContext(MainThread mainThread)
        {
            this.mainThread = mainThread;
        }

        public override void Post(SendOrPostCallback work, object state) => mainThread.Post(() => work(state));

        public override void Send(SendOrPostCallback work, object state) => mainThread.Invoke(() => work(state));

        public override SynchronizationContext CreateCopy() => this;
    }
}
