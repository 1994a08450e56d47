/*
 * Navigation keyed by view-model type. Each call names the target view model, a parameter, and
 * whether the page is pushed on the stack or shown as the menu detail. The scanner page has its
 * own entry point.
 */
using System;
using System.Threading.Tasks;
using Lanvelio.Models.Navigations;
using Lanvelio.ViewModels.Base;
using ZXing.Net.Mobile.Forms;

namespace Lanvelio.Services
{
    public interface INavigationService
    {
        Task InitializeAsync();

        Task NavigateToAsync(Type viewModelType, object parameter, NavigationType navigationType, bool createNew);

        Task NavigateToAsync<TViewModel>(object parameter, NavigationType navigationType, bool createNew = false) where TViewModel : ViewModelBase;

        Task RemoveLastFromBackStackAsync();

        Task InternalNavigateToAsync(ZXingScannerPage scannerPage);
    }
}
