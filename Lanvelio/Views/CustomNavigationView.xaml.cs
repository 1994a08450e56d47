/*
 * A navigation page whose two constructors each load its compiled XAML, one also taking a starting
 * page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lanvelio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomNavigationView : NavigationPage
    {
        public string connIcon;
        public CustomNavigationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base constructor pushes root as the first page on the navigation stack before the
        /// XAML loads.
        /// </summary>
        public CustomNavigationView(Page root) : base(root)
        {
            InitializeComponent();
        }
    }
}
