/*
 * Contract for showing a one-button alert and awaiting it.
 */
using System.Threading.Tasks;

namespace Lanvelio.Services.Dialog
{
    public interface IDialogService
    {
        Task ShowAlertAsync(string message, string title, string buttonLabel);
    }
}
