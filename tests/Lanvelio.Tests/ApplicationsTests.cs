/*
 * Tests what the applications screen shows once a user signs in, and how the connectivity service
 * reads each network state. The ADI and RFID buttons are checked for a user with the ADI grant and
 * for one without it. The network item is checked on the applications toolbar and on the login
 * toolbar after logout. A theory then checks the label, the icon and the connected flag that each
 * network state gives.
 */
using Lanvelio.Services.Connectivity;
using Lanvelio.Tests.Support;
using Lanvelio.ViewModels.Base;
using Lanvelio.Views;
using Xamarin.Forms;
using Xunit;

namespace Lanvelio.Tests
{
    public class ApplicationsTests : AppTest
    {
        /// <summary>
        /// The frames come in the order Find returns them. Index 0 is the ADI button and index 1
        /// the RFID button, as the wait messages name them.
        /// </summary>
        List<Frame> Buttons(ApplicationsView page) => Find<Frame>(page);

        [Fact]
        public void AdiShowsOnlyWhenGrantedAndRfidAlways()
        {
            var granted = Buttons(SignIn());
            WaitUntil(() => granted[0].IsVisible, "the ADI button");
            Assert.True(granted[1].IsVisible);

            // The first phone puts its app to sleep and stops its UI thread before the second
            // sign-in, which uses a user without the ADI grant.
            Phone.Dispose();
            Phone = null;
            var notGranted = Buttons(SignIn("lbianchi", "Magazzino2"));
            // The test waits for RFID before it checks ADI. Otherwise the check could pass only
            // because the buttons had not been set yet.
            WaitUntil(() => notGranted[1].IsVisible, "the RFID button");
            Assert.False(notGranted[0].IsVisible);
        }

        [Fact]
        public void EveryToolbarShowsTheNetworkState()
        {
            Network("Internet:Cellular");
            var applications = SignIn();
            // The network item is the last item on the toolbar. With "Internet:Cellular" it reads
            // "Rete", the same label as the "Internet:Bluetooth,Other" row below.
            var state = applications.ToolbarItems.Last();
            Assert.Equal("Rete", state.Text);
            Assert.Equal("network.png", state.IconImageSource is FileImageSource icon ? icon.File : null);

            Network("Local");
            Tap(applications.ToolbarItems.First(t => t.Text == "Logout"));
            // After logout the login toolbar has a single item, and it already shows the state set
            // just before logout.
            Assert.Equal("Rete locale", WaitForPage<LoginView>().ToolbarItems.Single().Text);
        }

        /// <summary>
        /// With WiFi and Bluetooth both listed, the expected label is Bluetooth. Bare "Internet" is
        /// connected but has no label or icon.
        /// </summary>
        [Theory]
        [InlineData("None", "Non connesso", "noconnection.png", false)]
        [InlineData("Unknown", "Non connesso", "noconnection.png", false)]
        [InlineData("ConstrainedInternet", "Non connesso", "noconnection.png", false)]
        [InlineData("Local", "Rete locale", "ethernet.png", false)]
        [InlineData("Internet:Ethernet", "Wi-fi", "wifi.png", true)]
        [InlineData("Internet:WiFi,Bluetooth", "Bluetooth", "bluetooth.png", true)]
        [InlineData("Internet:Bluetooth,Other", "Rete", "network.png", true)]
        [InlineData("Internet", null, null, true)]
        public void ConnectivityServiceMapsEachNetworkState(string network, string label, string icon, bool connected)
        {
            Network(network);
            var connectivity = ViewModelLocator.Resolve<IConnectivityService>();

            var info = connectivity.GetPathConnectivityIcon();

            Assert.Equal(label, info.Description);
            // The cast gives null when there is no file image, so a null icon row passes.
            Assert.Equal(icon, (info.Path as FileImageSource)?.File);
            Assert.Equal(connected, connectivity.IsConnected());
        }
    }
}
