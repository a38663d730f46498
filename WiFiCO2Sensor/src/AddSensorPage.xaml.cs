using System;
using System.Resources;
using System.Text.Json;
using WiFiCO2Sensor.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WiFiCO2Sensor
{
    /// <summary>
    /// Add Sensor Page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddSensorPage : ContentPage
    {


        /// <summary>
        /// Constructor
        /// </summary>
        public AddSensorPage()
        {
            // Must come first: the handlers named in the XAML (Clicked="OnWpsButtonClicked" and
            // the others) are only wired to this page once InitializeComponent has loaded it.
            InitializeComponent();
            // The returned task is not awaited, so the constructor returns at once and the warning
            // is shown as the page appears.
            DisplayAlert(
                AppResources.STR_WARNING_SENSOR_SETTING_TITLE,
                AppResources.STR_WARNING_SENSOR_SETTING,
                AppResources.STR_OK
            );
        }
        
        
        /// <summary>
        /// Event handler for when the WPS button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnWpsButtonClicked(object sender, EventArgs args)
        {
            // Shown modally, so the description page covers this page until it is dismissed.
            Navigation.PushModalAsync(new WpsDescriptionPage());
        }
        
        /// <summary>
        /// Event handler for when the AP button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnAddSensorButtonClicked(object sender, EventArgs args)
        {
            // The QR code page is told to add the sensor in AP mode, although the button reads
            // "add new sensor".
            Navigation.PushModalAsync(new QrCodePage(WFEVS.CONNECTION_MODE.CONNECT_BY_AP_MODE));
        }
        
        /// <summary>
        /// Handles the hardware back button
        /// </summary>
        /// <returns>true if handled here, false for the default behaviour</returns>
        protected override bool OnBackButtonPressed()
        {
            // If there are no sensors added, the hardware back button keeps its default behaviour
            if (UserDataModel.GetInstance().Sensors.Count == 0)
            {
                return false;
            }
            else
            {
                // Otherwise, restore state to RootPage
                (Application.Current as App).PopRoot();
                // Returning true consumes the back press, so the default pop does not also run
                // after PopRoot.
                return true;
            }
        }
    }
}
