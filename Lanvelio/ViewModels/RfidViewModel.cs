/*
 * Backs the RFID page: on navigation it loads the stored credentials for App.Url, and assigning
 * them also shows that URL as RfidUri. ScanAsync pushes a ZXing scanner page; on a result it stops
 * scanning, then on the main thread navigates to a new RfidViewModel page, removes the last
 * back-stack entry and shows the scanned text in an alert.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Akavache;
using Lanvelio.Models.Navigations;
using Lanvelio.ViewModels.Base;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Lanvelio.ViewModels
{
    public class RfidViewModel : ViewModelBase
    {
        private string _rfidUri;
        private LoginInfo _loginInfo;
        private MenuItem _rfidIcon;
        public string RfidUri
        {
            get => _rfidUri;
            set { _rfidUri = value; RaisePropertyChanged(() => RfidUri); }
        }
        public LoginInfo LoginInfo
        {
            get => _loginInfo;
            set { _loginInfo = value;
                RaisePropertyChanged(() => LoginInfo);
                // RfidUri always comes from App.Url, not from the credentials just assigned.
                RfidUri = App.Url;
            }
        }
        public MenuItem RfidIcon
        {
            get => _rfidIcon;
            set
            {
                _rfidIcon = value;
                RaisePropertyChanged(() => RfidIcon);
            }
        }

        public ICommand NavigateCommand => new Command(async () => await NavigateAsync());
        public ICommand ScanCommand => new Command(async () => await ScanAsync());

        public RfidViewModel()
        {
            RfidIcon = new MenuItem
            {
                Text = "Scan",
                Icon = ImageSource.FromFile(UtilityService.GetSourceImage("Base/Scanner.png")) as FileImageSource
            };
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // Unlike the other actions, loading does not set IsBusy.
            LoginInfo = await GalvanoService.GetCredentials(App.Url);
        }

        private async Task NavigateAsync()
        {
            IsBusy = true;
            await NavigationService.NavigateToAsync<ApplicationsViewModel>(null, NavigationType.NavigationPage);
            IsBusy = false;
        }

        private async Task ScanAsync()
        {
            ZXingScannerPage scan = new ZXingScannerPage();

            // The handler is attached before the page is shown, so a scan made while it appears is
            // reported too.
            scan.OnScanResult += (result) => {
                // Scanning is stopped first so no further results are raised for this page.
                scan.IsScanning = false;
                scan.AutoFocus(0, 500);

                // The three navigation and alert calls are started on the main thread without
                // awaiting, so their completion order is not enforced.
                Device.BeginInvokeOnMainThread(() => {
                    NavigationService.NavigateToAsync<RfidViewModel>(null, NavigationType.NavigationPage);
                    NavigationService.RemoveLastFromBackStackAsync();
                    DialogService.ShowAlertAsync(result.Text, "Scanned Barcode", "OK");
                });
            };
            scan.AutoFocus();
            // The scanner page is pushed as a page object rather than resolved from a view model
            // type.
            await NavigationService.InternalNavigateToAsync(scan);
        }
    }
}
