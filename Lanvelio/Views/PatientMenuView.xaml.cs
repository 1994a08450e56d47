/*
 * Code-behind for a XAML-compiled content page that does nothing beyond loading its markup.
 */
using Telerik.XamarinForms.Input;
using Lanvelio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lanvelio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientMenuView : ContentPage
    {
        public PatientMenuView()
        {
            // Builds the XAML-declared controls; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
