/*
 * Finds the view type for a view model type by naming convention, creates the page, places it in
 * the app's main page, and then initializes its view model with the navigation parameter. The main
 * page is either a CustomNavigationView stack or a MasterDetailView whose Detail hosts such a
 * stack. Showing the login view always replaces everything with a fresh stack. All NavigateToAsync
 * overloads lead into one private method, which by default uses MasterDetail style and keeps the
 * existing menu shell. The back-stack helpers act only when the main page itself is a
 * CustomNavigationView.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Lanvelio.Models.Navigations;
using Lanvelio.Services.Settings;
using Lanvelio.ViewModels;
using Lanvelio.ViewModels.Base;
using Lanvelio.Views;
using Xamarin.Forms;
using Page = Xamarin.Forms.Page;
using ZXing.Net.Mobile.Forms;

namespace Lanvelio.Services.Navigation
{
    public class NavigationService : INavigationService
    {
        private readonly ISettingsService settingsService;

        public NavigationService(ISettingsService settingsService)
        {
            this.settingsService = settingsService;
        }

        /// <summary>
        /// Returns the binding context of the page just below the top, or null if that context is
        /// not a ViewModelBase. The main page must be a CustomNavigationView holding at least two
        /// pages; with a single page the index becomes -1 and the lookup throws.
        /// </summary>
        public ViewModelBase PreviousPageViewModel
        {
            get
            {
                var mainPage = Application.Current.MainPage as CustomNavigationView;
                var viewModel = mainPage.Navigation.NavigationStack[mainPage.Navigation.NavigationStack.Count - 2].BindingContext;
                return viewModel as ViewModelBase;
            }
        }

        /// <summary>
        /// Startup goes to the login view model, whose view resets the main page to a new stack.
        /// </summary>
        public Task InitializeAsync() => NavigateToAsync<LoginViewModel>();

        public Task NavigateToAsync(Type viewModelType) => InternalNavigateToAsync(viewModelType, null);

        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
            => InternalNavigateToAsync(typeof(TViewModel), null);

        public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
            => InternalNavigateToAsync(typeof(TViewModel), parameter);

        /// <summary>
        /// createNew matters only for MasterDetail: it builds a whole new menu shell instead of
        /// swapping the Detail page.
        /// </summary>
        public Task NavigateToAsync(Type viewModelType, object parameter, NavigationType navigationType, bool createNew)
            => InternalNavigateToAsync(viewModelType, parameter, navigationType, createNew);

        public Task NavigateToAsync<TViewModel>(object parameter, NavigationType navigationType, bool createNew) where TViewModel : ViewModelBase
            => InternalNavigateToAsync(typeof(TViewModel), parameter, navigationType, createNew);
        public Task RemoveLastFromBackStackAsync()
        {
            // Removes the page just beneath the top, so the stack must hold at least two pages. If
            // the main page is any other type, nothing happens.
            if (Application.Current.MainPage is CustomNavigationView mainPage)
            {
                var page = mainPage.Navigation.NavigationStack[mainPage.Navigation.NavigationStack.Count - 2];
                mainPage.Navigation.RemovePage(page);
            }

            // The work is synchronous; the completed task only satisfies the async signature.
            return Task.FromResult(true);
        }
        public Task RemoveBackStackAsync()
        {
            if (Application.Current.MainPage is CustomNavigationView mainPage)
            {
                // Walks down from the page under the top to the root, leaving only the current
                // page. Going from the high index downward keeps the lower indices valid while
                // pages are removed.
                for (int i = mainPage.Navigation.NavigationStack.Count - 2; i >= 0; i--)
                {
                    var page = mainPage.Navigation.NavigationStack[i];
                    mainPage.Navigation.RemovePage(page);
                }
              }

            return Task.FromResult(true);
        }
        private async Task InternalNavigateToAsync(Type viewModelType, object parameter)
        {
            // Overloads without a style land here, using MasterDetail and reusing an existing
            // shell.
            await InternalNavigateToAsync(viewModelType, parameter, NavigationType.MasterDetail, false);
        }
        public async Task InternalNavigateToAsync(ZXingScannerPage scannerPage)
        {
            // Pushes the scanner page directly and initializes no view model. The main page must
            // be a CustomNavigationView.
            await (Application.Current.MainPage as CustomNavigationView).PushAsync(scannerPage);
        }
        private async Task InternalNavigateToAsync(Type viewModelType, object parameter, NavigationType navigationType, bool createNew)
        {
            // The page is created before any branch runs, so an unresolved view type throws before
            // the main page changes.
            var page = CreatePage(viewModelType, parameter);

            // Login ignores navigationType and resets the app to a one-page stack, dropping any
            // menu shell.
            if (page is LoginView)
            {
                Application.Current.MainPage = new CustomNavigationView(page);
            }
            else
            {
                switch (navigationType)
                {
                    case NavigationType.NavigationPage:
                        // Pushes onto an existing stack, or replaces a menu shell with a new
                        // stack. With any other main page type the page is not shown, but its view
                        // model is still initialized below.
                        if (Application.Current.MainPage is CustomNavigationView navigationPage)
                        {
                            await navigationPage.PushAsync(page);
                        }
                        else if (Application.Current.MainPage is MasterDetailView)
                        {
                            Application.Current.MainPage = new CustomNavigationView(page);
                        }
                        break;

                    case NavigationType.MasterDetail:

                        // With an existing shell, createNew rebuilds it with a fresh menu;
                        // otherwise only Detail is swapped and the menu is kept. Without a shell,
                        // a new one is always built.
                        if (Application.Current.MainPage is MasterDetailView masterDetailPage)
                        {
                        
                            if (createNew)
                            {
                                await CreateMaster(page, parameter);
                            }
                            else
                            {
                                masterDetailPage.Detail = new CustomNavigationView(page);

                                // On phones and in landscape the side menu closes after a page is
                                // picked, unless the shell is split and always shows it. On a tablet
                                // in portrait its state is left unchanged.
                                if (masterDetailPage.MasterBehavior != MasterBehavior.Split && (Device.Idiom == TargetIdiom.Phone || CrossDeviceOrientation.Current.CurrentOrientation == DeviceOrientations.LandscapeLeft || CrossDeviceOrientation.Current.CurrentOrientation == DeviceOrientations.LandscapeRight))
                                {
                                    masterDetailPage.IsPresented = false;
                                }
                            }
                        }
                        else
                        {
                            await CreateMaster(page, parameter);
                        }
                        break;
                }
            }
            
            // The view model is initialized after the page is placed and gets the same parameter.
            // A page whose BindingContext is not a ViewModelBase makes this line throw.
            await (page.BindingContext as ViewModelBase).InitializeAsync(parameter);
        }
        /// <summary>
        /// Builds a new menu shell. The menu's view model is initialized with the same parameter
        /// and waited on synchronously, so the menu is filled before the shell becomes the main
        /// page; the target page then goes in as the Detail stack.
        /// </summary>
        private async Task CreateMaster(Page page, object parameter)
        {
            MenuView menuPage = new MenuView();
            (menuPage.BindingContext as ViewModelBase).InitializeAsync(parameter).Wait();

            MasterDetailView masterDetailPage = new MasterDetailView()
            {
                Master = menuPage,
                Detail = new CustomNavigationView(page)
            };


            // Same rule as when swapping Detail: on a phone or in landscape the menu starts
            // closed, unless the shell is split.
            if (masterDetailPage.MasterBehavior != MasterBehavior.Split && (Device.Idiom == TargetIdiom.Phone || CrossDeviceOrientation.Current.CurrentOrientation == DeviceOrientations.LandscapeLeft || CrossDeviceOrientation.Current.CurrentOrientation == DeviceOrientations.LandscapeRight))
            {
                masterDetailPage.IsPresented = false;
            }

            // The shell becomes the main page only after setup, replacing any earlier stack or
            // shell.
            Application.Current.MainPage = masterDetailPage;
        }

        public Type GetPageTypeForViewModel(Type viewModelType)
        {
            // Every "Model" is removed from the full name, e.g. Lanvelio.ViewModels.LoginViewModel
            // becomes Lanvelio.Views.LoginView. The view must live in the same assembly.
            var viewName = viewModelType.FullName.Replace("Model", string.Empty);

            var viewModelAssembly = viewModelType.GetTypeInfo().Assembly.FullName;

            // Type.GetType returns null when no type has the derived name, and CreatePage turns
            // that null into an exception.
            return Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewName, viewModelAssembly));
        }

        private Page CreatePage(Type viewModelType, object parameter)
        {
            Type pageType = GetPageTypeForViewModel(viewModelType);
            if (pageType == null)
            {
                throw new Exception($"Cannot locate page type for {viewModelType}");
            }

            // The view needs a public parameterless constructor. A type that is not a Page yields
            // null here.
            return Activator.CreateInstance(pageType) as Page;
        }
    }
}
