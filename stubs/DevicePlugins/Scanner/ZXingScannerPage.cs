// Stand-in for the camera scanner page (ZXing.Net.Mobile.Forms is not served). There is no camera:
// SendCameraCode hands the page the code the camera saw.
using System.Text;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; } = true;

        /// <summary>
        /// With no camera there is nothing to focus.
        /// </summary>
        public void AutoFocus()
        {
        }

        public void AutoFocus(int x, int y)
        {
        }

        /// <summary>
        /// Reports the code while the page is scanning; a stopped scanner sees nothing.
        /// </summary>
        public bool SendCameraCode(string text, BarcodeFormat format = BarcodeFormat.QR_CODE)
        {
            if (!IsScanning)
                return false;
            OnScanResult?.Invoke(new Result(text, Encoding.UTF8.GetBytes(text), new ResultPoint[0], format));
            return true;
        }
    }
}
