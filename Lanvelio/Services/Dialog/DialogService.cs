using System.Threading.Tasks;
using Xamarin.Forms;

namespace Lanvelio.Services.Dialog
{
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Shown over the current main page; ends when the user closes it.
        /// </summary>
        public Task ShowAlertAsync(string message, string title, string buttonLabel)
        {
            return Application.Current.MainPage.DisplayAlert(title, message, buttonLabel);
        }
    }
}
