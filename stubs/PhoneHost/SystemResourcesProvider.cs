// Host stand-in: the phone's system styles; a phone with no renderer has none.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
