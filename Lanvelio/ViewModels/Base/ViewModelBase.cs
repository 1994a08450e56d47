/*
 * Gives every view model the shared services, resolved from ViewModelLocator's single instances at
 * construction, plus bindable page state and three toolbar MenuItems. Each setter stores the value
 * and raises change notification even when the value is unchanged. InitializeAsync and BackAsync
 * are do-nothing hooks for derived view models to override, and each returns an already completed
 * task.
 */
using System.Threading.Tasks;
using Lanvelio.Services;
using Lanvelio.Services.Connectivity;
using Lanvelio.Services.Dialog;
using Lanvelio.Services.Galvano;
using Lanvelio.Services.Utilities;
using Xamarin.Forms;

namespace Lanvelio.ViewModels.Base
{
    /// <summary>
    /// Base of every view model: the services, the page state and the toolbar items shared by the
    /// pages.
    /// </summary>
    public abstract class ViewModelBase : ExtendedBindableObject
    {
        protected readonly GalvanoService GalvanoService;
        protected readonly IUtilitiesService UtilityService;
        protected readonly IDialogService DialogService;
        protected readonly INavigationService NavigationService;
        protected readonly IConnectivityService ConnectivityService;

        private string _title;
        private bool _isBusy;
        private string _messaggio;
        private MenuItem _connectivityIcon;
        private MenuItem _applicationIcon;
        private MenuItem _backIcon;

        public string Title
        {
            get => _title;
            set { _title = value; RaisePropertyChanged(() => Title); }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; RaisePropertyChanged(() => IsBusy); }
        }

        /// <summary>
        /// Il messaggio di feedback per l'utente
        /// </summary>
        public string Messaggio
        {
            get => _messaggio;
            set { _messaggio = value; RaisePropertyChanged(() => Messaggio); }
        }

        /// <summary>
        /// Lo stato della rete mostrato nella toolbar di ogni pagina
        /// </summary>
        public MenuItem ConnectivityIcon
        {
            get => _connectivityIcon;
            set { _connectivityIcon = value; RaisePropertyChanged(() => ConnectivityIcon); }
        }

        public MenuItem ApplicationIcon
        {
            get => _applicationIcon;
            set { _applicationIcon = value; RaisePropertyChanged(() => ApplicationIcon); }
        }

        public MenuItem BackIcon
        {
            get => _backIcon;
            set { _backIcon = value; RaisePropertyChanged(() => BackIcon); }
        }

        protected ViewModelBase()
        {
            // Resolve uses the dictionary indexer, so a missing registration throws
            // KeyNotFoundException. GalvanoService is registered and looked up by its class rather
            // than an interface. The locator's static constructor registers all five types before
            // the first lookup.
            GalvanoService = ViewModelLocator.Resolve<GalvanoService>();
            UtilityService = ViewModelLocator.Resolve<IUtilitiesService>();
            DialogService = ViewModelLocator.Resolve<IDialogService>();
            NavigationService = ViewModelLocator.Resolve<INavigationService>();
            ConnectivityService = ViewModelLocator.Resolve<IConnectivityService>();

            // The network state is read once, when the view model is built. A later change appears
            // only if ConnectivityIcon is set again.
            var connectivity = ConnectivityService.GetPathConnectivityIcon();
            // The as cast gives null when Path is not a FileImageSource, leaving the item without
            // an icon.
            ConnectivityIcon = new MenuItem()
            {
                Icon = connectivity.Path as FileImageSource,
                Text = connectivity.Description
            };

            // GetSourceImage lets one "Base/..." path serve every platform. Outside UWP,
            // "Base/Applications.png" becomes "applications.png".
            ApplicationIcon = new MenuItem()
            {
                Icon = ImageSource.FromFile(UtilityService.GetSourceImage("Base/Applications.png")) as FileImageSource,
                Text = "Applicazioni"
            };

            BackIcon = new MenuItem()
            {
                Icon = ImageSource.FromFile(UtilityService.GetSourceImage("Base/Back.png")) as FileImageSource,
                Text = "Indietro"
            };
        }

        /// <summary>
        /// A completed Task lets callers await the hook on view models that do not override it.
        /// </summary>
        public virtual Task InitializeAsync(object navigationData)
        {
            return Task.FromResult(false);
        }

        public virtual Task BackAsync()
        {
            return Task.FromResult(false);
        }
    }
}
