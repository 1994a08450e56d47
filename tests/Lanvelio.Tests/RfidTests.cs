/*
 * Signs in as a different user, opens the RFID page from the last application frame and runs the
 * barcode scanner twice. Each scan is expected to show the code in an alert, stop scanning, and
 * replace the RFID page with a new one that no longer has the scanner in its stack. The toolbar
 * then returns to Applications.
 */
using Lanvelio.Tests.Support;
using Lanvelio.Views;
using Xamarin.Forms;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace Lanvelio.Tests
{
    public class RfidTests : AppTest
    {
        [Fact]
        public void ScannedCodesComeBackInAlertsOnAFreshRfidPage()
        {
            var applications = SignIn("lbianchi", "Magazzino2");
            // The RFID entry is the last frame on the Applications page, while the patient steps
            // tap the first.
            Tap((TapGestureRecognizer)Find<Frame>(applications).Last().GestureRecognizers[0]);
            var rfid = WaitForPage<RfidView>();
            var web = Find<WebView>(rfid).Single();
            WaitUntil(() => web.Source is UrlWebViewSource source && source.Url == Server.Url, "the server address in the web view");

            foreach (var code in new[] { "LANV-0001", "PAZ-42" })
            {
                Tap(rfid.ToolbarItems.First(t => t.Text == "Scan"));
                var scanner = WaitForPage<ZXingScannerPage>();
                Assert.True(OnMain(() => scanner.SendCameraCode(code)));

                Assert.Equal("Scanned Barcode", WaitForAlert(code).Title);
                Assert.False(scanner.IsScanning);
                WaitUntil(() => Phone.TopPage is RfidView fresh && fresh != rfid, "a fresh RFID page");
                // Reassigned each round so the next scan starts from the new page's toolbar.
                rfid = (RfidView)Phone.TopPage;
                Assert.DoesNotContain(scanner, rfid.Navigation.NavigationStack);
            }

            Tap(rfid.ToolbarItems.First(t => t.Text == "Applicazioni"));
            WaitForPage<ApplicationsView>();
        }
    }
}
