// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerPage (ZXing.Net.Mobile.Forms): a page that scans while IsScanning
// is true; it starts when it appears and stops when it disappears. Scan(text) is the camera seeing a code: while
// scanning, it raises OnScanResult with a ZXing.Result (served ZXing.Net) holding that text.
using System.Text;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        public ZXingScannerPage(MobileBarcodeScanningOptions options = null)
        {
            Options = options ?? new MobileBarcodeScanningOptions();
        }

        public MobileBarcodeScanningOptions Options { get; }

        public bool IsScanning { get; set; }

        public event ScanResultDelegate OnScanResult;

        public bool Scan(string text)
        {
            if (!IsScanning)
            {
                return false;
            }
            OnScanResult?.Invoke(new Result(text, Encoding.UTF8.GetBytes(text), null, BarcodeFormat.QR_CODE));
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
    }
}
