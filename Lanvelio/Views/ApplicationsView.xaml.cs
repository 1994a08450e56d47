/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lanvelio.ViewModels.Base;

namespace Lanvelio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationsView : ContentPage
    {
        public ApplicationsView()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
