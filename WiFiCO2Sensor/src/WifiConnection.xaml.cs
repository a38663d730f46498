/*
 * Sends the user on by Wi-Fi state. On appearing and on each connectivity change, a connected
 * phone goes to the multiple-connected-sensor page and an unconnected one to the
 * no-connected-sensor page.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WiFiCO2Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WifiConnection
    {
        /// <summary>
        /// Setting this to false stops both the appearance check and the connectivity-change
        /// handler from navigating anywhere.
        /// </summary>
        public bool CheckWiFi = true;
        public WifiConnection()
        {
            InitializeComponent();
            Connectivity.ConnectivityChanged += this.Connectivity_ConnectivityChanged;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.ConnectWiFi();

        }
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            this.ConnectWiFi();
        }
        private void ConnectWiFi()
        {
            if (CheckWiFi)
            {

                if (this.IsWifiConnected())
                {

                    this.ShowMultipleConnectedSensorPage();

                }
                else
                {

                    this.ShowNoConnectedSensorPage();
                }
            }
        }


        /// <summary>
        /// Only an exact, case-sensitive match with the sensor's default access-point SSID leads to
        /// the tap-connected page. Any other SSID leads to the multiple-connected-sensor page.
        /// </summary>
        private void OnReceiveSSID(object sender, string ssid)
        {
            if (ssid == Const.CO2_AP_SSID_DEFAULT)
            {

                this.ShowTapConnectedSensorPage();
            }
            else
            {

                this.ShowMultipleConnectedSensorPage();
            }
        }
    }
}
