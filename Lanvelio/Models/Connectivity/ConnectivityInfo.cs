/*
 * Label and icon that ConnectivityService fills in to describe the network state.
 */
using Xamarin.Forms;


namespace Lanvelio.Models.Connectivity
{
    public class ConnectivityInfo
    {
        public string Description { get; set; }
        public ImageSource Path { get; set; }
    }
}
