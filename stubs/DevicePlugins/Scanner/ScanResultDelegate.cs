// Stand-in for the camera scanner page (ZXing.Net.Mobile.Forms is not served).
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);
}
