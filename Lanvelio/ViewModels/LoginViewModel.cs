/*
 * Drives the login screen. The constructor loads the last host and assigns Url; the Url setter
 * looks up credentials saved for that address and fills UserName and Password, and the Password
 * setter ticks SavePassword whenever a password is present. LoginAsync checks the address, copies
 * the fields onto App, calls GalvanoService.Authenticate, and on success saves the credentials and
 * opens the applications page; on failure it shows an alert and clears the password. Other
 * commands toggle password masking and invalidate the secure Akavache cache.
 */
using System.Windows.Input;
using Akavache;
using System.Threading.Tasks;
using System.Reactive.Linq;
using Xamarin.Forms;
using Lanvelio.Models.Navigations;
using System;
using Lanvelio.ViewModels.Base;
using System.Collections.ObjectModel;

namespace Lanvelio.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        private string _url;
        private string _userName;
        private ImageSource _lanvelioIcon;
        private string _password;
        /// <summary>
        /// True means the password field is masked; the constructor starts it at true.
        /// </summary>
        private bool _isPassword;
        private ImageSource _showHidePasswordImage;
        private bool _savePassword;
        private bool _isUserLoggedIn;
        private ObservableCollection<string> _applications;
        private bool _isDebug;

        /// <summary>
        /// L'indirizzo principale da passare alla webapi
        /// </summary>
        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
                RaisePropertyChanged(() => Url);

                //Provo a ottenere le credenziali salvate in precendenza per l'url selezionato
                // The result is applied on the main thread, and only while the address is still
                // the one it was looked up for.
                var url = Url;
                // Example: Url is set to A and then to B before A's lookup finishes; A's callback
                // compares its captured A with the current B and writes nothing.
                if (Url != null) GalvanoService.GetCredentials(Url).ContinueWith(
                    (c) => Device.BeginInvokeOnMainThread(() => { if (url == Url) { UserName = c.Result.UserName; Password = c.Result.Password; } })
                );
            }
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                RaisePropertyChanged(() => UserName);
            }
        }

        public ImageSource LanvelioIcon
        {
            get
            {
                return _lanvelioIcon;
            }
            set
            {
                _lanvelioIcon = value;
                RaisePropertyChanged(() => LanvelioIcon);
            }
        }
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
                // Any non-empty password ticks the flag, including one loaded from saved
                // credentials; clearing the field, as a failed login does, unticks it.
                SavePassword = !string.IsNullOrEmpty(Password);
            }
        }

        /// <summary>
        /// Il check del password eye del campo password
        /// Default: true
        /// </summary>
        public bool IsPassword
        {
            get
            {
                return _isPassword;
            }
            set
            {
                _isPassword = value;
                RaisePropertyChanged(() => IsPassword);
            }
        }

        public ImageSource ShowHidePasswordImage
        {
            get
            {
                return _showHidePasswordImage;
            }
            set
            {
                _showHidePasswordImage = value;
                RaisePropertyChanged(() => ShowHidePasswordImage);
            }
        }
        public bool SavePassword
        {
            get
            {
                return _savePassword;
            }
            set
            {
                _savePassword = value;
                RaisePropertyChanged(() => SavePassword);
            }
        }

        public bool IsUserLoggedIn
        {
            get
            {
                return _isUserLoggedIn;
            }
            set
            {
                _isUserLoggedIn = value;
                RaisePropertyChanged(() => IsUserLoggedIn);
            }
        }

        public ObservableCollection<string> Applications
        {
            get
            {
                return _applications;
            }
            set
            {
                _applications = value;
                RaisePropertyChanged(() => Applications);
            }
        }

        public bool IsDebug
        {
            get
            {
                return _isDebug;
            }
            set
            {
                _isDebug = value;
                RaisePropertyChanged(() => IsDebug);
            }
        }

        public ICommand LoginCommand => new Command(async () => await LoginAsync());
        public ICommand ShowHidePasswordCommand => new Command(async () => await ShowHidePasswordAsync());
        /// <summary>
        /// A public field initialized once, not a property; it wraps a static method, so it touches
        /// no instance state.
        /// </summary>
        public ICommand SvuotaCacheCommand = new Command(async () => await SvuotaCacheAsync());

        public LoginViewModel()
        {
            // Loads the last host asynchronously; assigning Url on the main thread then triggers the
            // saved-credential lookup for that address.
            GalvanoService.GetHost().ContinueWith(task => Device.BeginInvokeOnMainThread(() => Url = task.Result));

            Messaggio = string.Empty;
            IsUserLoggedIn = false;
            ShowHidePasswordImage = ImageSource.FromFile(UtilityService.GetSourceImage("Base/ShowPasswordOff.png"));
            // Pairs with the ShowPasswordOff icon loaded above, so mask and icon start in step.
            IsPassword = true;
            IsDebug = false;
            Title = "Benvenuti in Lanvelio";
            LanvelioIcon = ImageSource.FromFile(UtilityService.GetSourceImage("Base/Lanvelio.png"));
        }

        /// <summary>
        /// Comando di login dell'utente
        /// </summary>
        async Task LoginAsync()
        {
            IsBusy = true;

            // A null or relative address fails here, for example "server/api", and no
            // authentication is attempted.
            if (!Uri.IsWellFormedUriString(Url, UriKind.Absolute))
            {
                //Aggiunto messaggio di feedback per l'utente
                Messaggio = "Indirizzo non valido.";
                await DialogService.ShowAlertAsync(Messaggio, "Login fallito", "OK");
                // Clearing the password also unticks SavePassword through its setter.
                Password = string.Empty;
                IsBusy = false;
                return;
            }

            //SALVO I VALORI IMPOSTATI DA CAMPO
            App.Url = Url;
            App.Username = UserName;
            App.Password = Password;

            var result = await GalvanoService.Authenticate();

            // The chained assignment sets the App-wide flag and this view model's flag to the same
            // result.
            App.IsUserLoggedIn = IsUserLoggedIn = result;
            //Al primo accesso mi salvo le credenziali per fare login in automatico la volta successiva
            if (IsUserLoggedIn == true)
            {
                //Salvo le credenziali
                await GalvanoService.SaveCredentials(Url, UserName, SavePassword ? Password : string.Empty);
                //Non faccio POP della pagina corrente per evitare che venga pulito il backstack e il nuovo livello non abbia potestà ad agire
                await NavigationService.NavigateToAsync<ApplicationsViewModel>(
                    null, NavigationType.NavigationPage, false);
            }
            else
            {
                //Aggiunto messaggio di feedback per l'utente
                Messaggio = "Username o password incorretti.";
                await DialogService.ShowAlertAsync(Messaggio, "Login fallito", "OK");
                Password = string.Empty;
            }

            IsBusy = false;
        }

        static async Task SvuotaCacheAsync()
        {
            // The method contains no await, so it runs synchronously; Wait blocks until
            // InvalidateAll on the secure cache has finished.
            BlobCache.ForcedDateTimeKind = DateTimeKind.Local;
            BlobCache.Secure.InvalidateAll().Wait();
        }

        /// <summary>
        /// Mostra/nasconde la password
        /// </summary>
        async Task ShowHidePasswordAsync()
        {
            IsBusy = true;

            // Each call flips masking and swaps the icon, so the On image shows while the password
            // is visible.
            if (IsPassword == true)
            {
                IsPassword = false;
                ShowHidePasswordImage = ImageSource.FromFile(UtilityService.GetSourceImage("Base/ShowPasswordOn.png"));
            }
            else
            {
                IsPassword = true;
                ShowHidePasswordImage = ImageSource.FromFile(UtilityService.GetSourceImage("Base/ShowPasswordOff.png"));
            }

            IsBusy = false;
        }
    }
}
