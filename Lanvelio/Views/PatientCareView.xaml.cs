/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML; it only loads that
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lanvelio.ViewModels.Base;
using Lanvelio.Models;

namespace Lanvelio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientCareView : ContentPage
    {
        public PatientCareView()
        {
            // Builds the page from XAML; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
