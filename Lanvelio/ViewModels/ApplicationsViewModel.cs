/*
 * Builds the application-selection screen from the list of application names returned by
 * GalvanoService. InitializeAsync assigns that list to Applications, and the setter calls
 * GenerateMenuItem, which turns the names "ADI" and "RFID" into visible ButtonMenu entries; the
 * RFID button is made visible whether or not the service returned a list. NavigateCommand receives
 * the tapped button's value and opens the matching page. LogoutCommand opens the login page.
 * IsBusy is raised and lowered around each of these steps.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Lanvelio.Models.Navigations;
using Lanvelio.ViewModels.Base;
using System.Collections.Generic;
using System.Windows.Input;
using ZXing.Net.Mobile.Forms;
using Lanvelio.Views;
using Lanvelio.Models.Layout;

namespace Lanvelio.ViewModels
{
    public class ApplicationsViewModel : ViewModelBase
    {
        private MenuItem _logoutIcon;
        private List<string> _applications;
        private string _linkApplicazioni;

        /// <summary>
        /// Stays null until a list containing "ADI" passes through GenerateMenuItem.
        /// </summary>
        private ButtonMenu _buttonAdi;
        private ButtonMenu _buttonRfid;

        public MenuItem LogoutIcon
        {
            get
            {
                return _logoutIcon;
            }
            set
            {
                _logoutIcon = value;
                RaisePropertyChanged(() => LogoutIcon);
            }
        }

        public List<string> Applications
        {
            get
            {
                return _applications;
            }
            set
            {
                _applications = value;
                //IMPOSTO LE APPLICAZIONI NEL MENU DI NAVIGAZIONE A FIANCO DELLE IMMAGINI
                RaisePropertyChanged(() => Applications);
                // Runs on every assignment; the fallback list of GenerateMenuItem is stored in the
                // field, so it does not run again.
                GenerateMenuItem();
            }
        }

        public string LinkApplicazioni
        {
            get
            {
                return _linkApplicazioni;
            }
            set
            {
                _linkApplicazioni = value;
                RaisePropertyChanged(() => LinkApplicazioni);
            }
        }

        public ButtonMenu ButtonAdi
        {
            get
            {
                // While no ADI button has been built, each read returns a new hidden button so the
                // view never binds to null; that placeholder is not stored.
                if (_buttonAdi == null)
                {
                    return new ButtonMenu()
                    {
                        IsVisible = false
                    };
                }
                return _buttonAdi;
            }
            set
            {
                _buttonAdi = value;
                RaisePropertyChanged(() => ButtonAdi);
            }
        }

        /// <summary>
        /// Unlike ButtonAdi, this returns null until GenerateMenuItem has run.
        /// </summary>
        public ButtonMenu Button_RFID
        {
            get
            {
                return _buttonRfid;
            }
            set
            {
                _buttonRfid = value;
                RaisePropertyChanged(() => Button_RFID);
            }
        }

        /// <summary>
        /// Being expression-bodied, this builds a new Command on every read; the command parameter
        /// arrives as value.
        /// </summary>
        public ICommand NavigateCommand => new Command(async (object value) => await NavigateAsync(value));
        public ICommand LogoutCommand => new Command(async () => await LogoutAsync());

        async Task NavigateAsync(object value)
        {
            IsBusy = true;

            // Matching is on exact strings, so a value other than "ADI" or "RFID", or a
            // non-string, only toggles IsBusy.
            switch (value)
            {
                case "ADI":
                    await NavigationService.NavigateToAsync<PatientListViewModel>(
                        null, NavigationType.NavigationPage, false);
                    break;
                case "RFID":
                    await NavigationService.NavigateToAsync<RfidViewModel>(
                        null, NavigationType.NavigationPage, false);
                    break;
                default: break;
            }

            IsBusy = false;
        }

        async Task LogoutAsync()
        {
            IsBusy = true;

            // The login page is reached by a forward navigation like the others; nothing is
            // cleared in this method.
            await NavigationService.NavigateToAsync<LoginViewModel>(
                null, NavigationType.NavigationPage, false);

            IsBusy = false;
        }

        public ApplicationsViewModel()
        {
            Title = "Applicazioni";

            LogoutIcon = new MenuItem()
            {
                Icon = ImageSource.FromFile(
                    UtilityService.GetSourceImage("Base/Logout.png")) as FileImageSource,
                Text = "Logout"
            };
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;

            // The setter of Applications, not this method, runs GenerateMenuItem on the awaited
            // result.
            Applications = await GalvanoService.Applications();

            IsBusy = false;
        }

        /// <summary>
        /// Gestisco il menu delle applicazioni nella pagina
        /// </summary>
        private void GenerateMenuItem()
        {
            IsBusy = true;

            // A null list from the service takes the RFID-only branch below.
            if (Applications != null)
            {
                // Appends to the list object itself, so the list handed in grows; for example
                // ["ADI"] becomes ["ADI", "RFID"] and both buttons end up visible.
                Applications.Add("RFID");

                //SCORRO LE APPLICAZIONI
                foreach (string row in Applications)
                {
                    // Names are compared case-sensitively, and names other than the two cases are
                    // skipped without a button.
                    switch (row)
                    {
                        case "ADI":
                            ButtonAdi = new ButtonMenu()
                            {
                                IsVisible = true,
                                Text = row,
                                IconSource = ImageSource.FromFile(UtilityService.GetSourceImage("Application/ADI.png"))
                            };
                            break;
                        case "RFID":
                            Button_RFID = new ButtonMenu()
                            {
                                IsVisible = true,
                                Text = row,
                                IconSource = ImageSource.FromFile(UtilityService.GetSourceImage("Application/RFID.png"))
                            };
                            break;
                    }
                }
            }
            else
            {
                //Configuro in caso rfid
                _applications = new List<string>() { "RFID" };

                Button_RFID = new ButtonMenu()
                {
                    IsVisible = true,
                    Text = "RFID",
                    IconSource = ImageSource.FromFile(UtilityService.GetSourceImage("Application/RFID.png"))
                };
            }

            // IsBusy is reset here as well as by InitializeAsync, because a setter call can also
            // reach this method.
            IsBusy = false;
        }
    }
}
