/*
 * Icon and text for a menu button. A new instance starts hidden until IsVisible is set to true.
 */
using Xamarin.Forms;

namespace Lanvelio.Models.Layout
{
    public class ButtonMenu
    {
        public bool IsVisible { get; set; }
        public ImageSource IconSource { get; set; }
        public string Text { get; set; }

        public ButtonMenu()
        {
            IsVisible = false;
        }
    }
}
