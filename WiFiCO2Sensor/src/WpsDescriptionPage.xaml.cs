/*
 * Explains connecting by WPS. The WPS button opens a QR code page in WPS connection mode as
 * another modal page, and the back button closes this modal page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WiFiCO2Sensor
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WpsDescriptionPage
    {
        public WpsDescriptionPage()
        {
            InitializeComponent();
        }

        private void OnWpsButtonClicked(object sender, EventArgs args)
        {
            this.Navigation.PushModalAsync(new QrCodePage(WFEVS.CONNECTION_MODE.CONNECT_BY_WPS_MODE));
        }

        private void BackButton_Clicked(object sender, EventArgs args)
        {

            this.Navigation.PopModalAsync();
        }
    }
}
