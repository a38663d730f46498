/*
 * Shows a loading screen: each time the page appears, it sets the label from the localized
 * resource strings and starts the activity indicator spinning.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WiFiCO2Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchingForSensorPage
    {
        public SearchingForSensorPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.loadingLabel.Text = WiFiCO2Sensor.Resources.AppResources.STR_LOADING;

            this.indicator.IsRunning = true;
        }

        /// <summary>
        /// Private holder for four text fields of a station record: BSSID, IP address, MAC address
        /// and version.
        /// </summary>
        private class StaDataTemp
        {
            public string bssid { get; set; }
            public string ip { get; set; }

            public string mac { get; set; }

            public string version { get; set; }
        }

    }
}
