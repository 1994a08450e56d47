/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lanvelio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientListView : ContentPage
    {
        public PatientListView()
        {
            // Builds the controls defined in XAML; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
