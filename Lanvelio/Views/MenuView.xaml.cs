using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lanvelio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuView : ContentPage
    {
        /// <summary>
        /// The side menu; AutoWireViewModel in the XAML attaches MenuViewModel.
        /// </summary>
        public MenuView()
        {
            InitializeComponent();
        }
    }
}
