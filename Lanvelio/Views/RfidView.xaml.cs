/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Lanvelio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lanvelio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RfidView : ContentPage
    {
        public RfidView()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
