/*
 * Serves as the app's service container and wires each view to its view model. The static
 * constructor builds every service once, passing shared instances into the services that need
 * them, and Resolve hands them out by their exact registered type. Setting the AutoWireViewModel
 * attached property to true on a page derives a view model type from the page's type name and
 * assembly. It then creates that view model with its parameterless constructor and makes it the
 * page's BindingContext.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Lanvelio.Services;
using Lanvelio.Services.Connectivity;
using Lanvelio.Services.Dialog;
using Lanvelio.Services.Galvano;
using Lanvelio.Services.Navigation;
using Lanvelio.Services.Settings;
using Lanvelio.Services.Utilities;
using Xamarin.Forms;

namespace Lanvelio.ViewModels.Base
{
    /// <summary>
    /// Holds one instance of each service and gives each view, by naming convention, its view
    /// model: Lanvelio.Views.LoginView gets Lanvelio.ViewModels.LoginViewModel.
    /// </summary>
    public static class ViewModelLocator
    {
        /// <summary>
        /// Keys are the types callers ask for: interfaces for most services, but the concrete class
        /// for GalvanoService.
        /// </summary>
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static readonly BindableProperty AutoWireViewModelProperty =
            BindableProperty.CreateAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), default(bool),
                propertyChanged: OnAutoWireViewModelChanged);

        static ViewModelLocator()
        {
            // Construction order matters because each instance is passed into the next.
            // UtilitiesService goes into ConnectivityService, ConnectivityService into
            // GalvanoService, and SettingsService into NavigationService. These same instances are
            // the ones Resolve later returns.
            var utilitiesService = new UtilitiesService();
            var connectivityService = new ConnectivityService(utilitiesService);
            var settingsService = new SettingsService();

            services[typeof(IUtilitiesService)] = utilitiesService;
            services[typeof(IConnectivityService)] = connectivityService;
            services[typeof(ISettingsService)] = settingsService;
            services[typeof(GalvanoService)] = new GalvanoService(connectivityService);
            services[typeof(IDialogService)] = new DialogService();
            services[typeof(INavigationService)] = new NavigationService(settingsService);
        }

        public static bool GetAutoWireViewModel(BindableObject bindable)
        {
            return (bool)bindable.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(BindableObject bindable, bool value)
        {
            bindable.SetValue(AutoWireViewModelProperty, value);
        }

        public static T Resolve<T>() where T : class
        {
            // An unregistered type throws KeyNotFoundException. T must match the key exactly, so
            // Resolve<UtilitiesService>() fails even though that instance exists under
            // IUtilitiesService.
            return (T)services[typeof(T)];
        }

        private static void OnAutoWireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only a change to true on an Element wires a view model. Setting the property to
            // false leaves the current BindingContext in place.
            if (!(bindable is Element view) || !(bool)newValue)
                return;

            // The mirror of NavigationService.GetPageTypeForViewModel.
            var viewType = view.GetType();
            // Example: Lanvelio.Views.MenuView becomes "Lanvelio.ViewModels.MenuViewModel, "
            // followed by the assembly's full name. That assembly-qualified name lets Type.GetType
            // look in the page's own assembly.
            var viewModelName = string.Format(CultureInfo.InvariantCulture, "{0}Model, {1}",
                viewType.FullName.Replace(".Views.", ".ViewModels."), viewType.GetTypeInfo().Assembly.FullName);
            var viewModelType = Type.GetType(viewModelName);
            // A page with no matching view model type is left unchanged, without any error.
            if (viewModelType == null)
                return;

            // Activator needs a public parameterless constructor. By this point the locator's
            // static constructor has already run, so the services resolved by ViewModelBase's
            // constructor exist.
            view.BindingContext = Activator.CreateInstance(viewModelType);
        }
    }
}
