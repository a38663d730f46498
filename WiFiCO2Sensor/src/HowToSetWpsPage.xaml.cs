/*
 * Shows a XAML page whose click handler opens a QR code page set to WPS connection mode.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace WiFiCO2Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HowToSetWpsPage : ContentPage
    {
        public HowToSetWpsPage()
        {
            InitializeComponent();
        }

        private async void OnSearchSensorButtonClicked(object sender, EventArgs args)
        {
            // Pushing keeps this page on the navigation stack, so going back returns here.
            await Navigation.PushAsync(new QrCodePage(WFEVS.CONNECTION_MODE.CONNECT_BY_WPS_MODE));

        }

    }

}
