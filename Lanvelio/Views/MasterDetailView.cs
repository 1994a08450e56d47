/*
 * A master-detail page that decides how its menu pane is shown from the device orientation and
 * idiom, and decides again on every orientation change.
 */
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Xamarin.Forms;

namespace Lanvelio.Views
{
    public class MasterDetailView : MasterDetailPage
    {
        public MasterDetailView()
        {
            ImpostaLayout();

            // The handler is attached to the plugin's shared instance, so each change reruns the
            // layout choice.
            CrossDeviceOrientation.Current.OrientationChanged += (s, args) => { ImpostaLayout(); };
        }

        /// <summary>
        /// Imposto layout per tablet
        /// </summary>
        public void ImpostaLayout()
        {
            // Phones, and any device in portrait, split only in landscape; a tablet in landscape
            // always shows the menu beside the detail.
            if (CrossDeviceOrientation.Current.CurrentOrientation == DeviceOrientations.Portrait ||
                CrossDeviceOrientation.Current.CurrentOrientation == DeviceOrientations.PortraitFlipped ||
                Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
            {
                this.MasterBehavior = MasterBehavior.SplitOnLandscape;
            }
            else
            {
                this.MasterBehavior = MasterBehavior.Split;
            }
        }
    } 
}
