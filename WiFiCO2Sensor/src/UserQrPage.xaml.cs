/*
 * Displays a QR code built from a caller-supplied string, plus a title, description and date-time
 * label, each set through its own setter after construction. Leaving the page fetches the sensors
 * and rebuilds the app's flyout page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfBarcode;
using ZXing.Net.Mobile.Forms;

namespace WiFiCO2Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserQrPage : ContentPage
    {
        public UserQrPage()
        {
            InitializeComponent();
        }
        protected override void OnDisappearing()
        {
            //ReloadFlyoutPageを呼ぶとOnDisappearingも呼ばれるので、
            //本来はFlyoutのそれをoverrideするのが好ましいだろう
            UserDataModel.GetInstance().GetSensors();
            ((App)Application.Current).ReloadFlyoutPage();
            base.OnDisappearing();
            return;
        }
        public void SetTitle( string title )
        {
            this.Title = title;
        }
        public void SetQrStr( string qrStr )
        {
            // Text is cleared first and the symbology is set before the new string, so the new
            // string is only ever assigned under QR symbology.
            QrView.Text = "";
            QrView.Symbology = Syncfusion.SfBarcode.XForms.BarcodeSymbolType.QRBarcode;
            QrView.Text = qrStr;
            QrView.ShowText = false;
            // Each call replaces any earlier symbology settings with a fresh QR settings object.
            QrView.SymbologySettings = new Syncfusion.SfBarcode.XForms.QRBarcodeSettings();
        }
        public void SetQrDescText(string descStr)
        {
            this.DescLabel.Text = descStr;
        }
        public void SetQrDateTimeText(string dateTimeStr)
        {
            this.DateTimeLabel.Text = dateTimeStr;
        }
    }
}
