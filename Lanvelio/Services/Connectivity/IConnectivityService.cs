/*
 * Reports network state as toolbar icon data and a connected flag.
 */
using Lanvelio.Models.Connectivity;

namespace Lanvelio.Services.Connectivity
{
    public interface IConnectivityService
    {
        ConnectivityInfo GetPathConnectivityIcon();

        bool IsConnected();
    }
}
