/*
 * Starts the Xamarin.Forms app: the constructor loads the XAML and sets up the Akavache cache,
 * then the navigation service is started, from the constructor on UWP and from OnStart on other
 * platforms. The secure cache is flushed whenever the app goes to sleep.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Akavache;

using Lanvelio.Services;
using Lanvelio.Views;
using Lanvelio.ViewModels.Base;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lanvelio
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            InitCache();

            // On UWP the returned task is not awaited, so the constructor goes on before
            // navigation has finished starting.
            if (Device.RuntimePlatform == Device.UWP)
                InitNavigation();
        }

        /// <summary>
        /// Static, so these values are shared across the whole app rather than held per page.
        /// </summary>
        public static bool IsUserLoggedIn { get; set; }
        public static string Url { get; set; }
        public static string Username { get; set; }
        public static string Password { get; set; }

        protected async override void OnStart()
        {
            base.OnStart();

            if (Device.RuntimePlatform != Device.UWP)
                await InitNavigation();

            base.OnResume();
        }

        protected override void OnSleep()
        {
            // Wait blocks until pending secure writes are saved, before the app is suspended.
            BlobCache.Secure.Flush().Wait();
        }

        protected override void OnResume()
        {
        }

        private void InitCache()
        {
            // Set before the first cache access below, so the cache is stored under this name.
            BlobCache.ApplicationName = "Lanvelio";

            // https://github.com/reactiveui/Akavache/wiki/API-Guide#key-derived-iv-customization
            BlobCache.Secure.InsertObject("dummy", "dummy");
        }

        private Task InitNavigation()
        {
            var navigationService = ViewModelLocator.Resolve<INavigationService>();
            return navigationService.InitializeAsync();
        }
    }
}
