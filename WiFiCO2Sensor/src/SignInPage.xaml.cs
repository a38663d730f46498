/*
 * Sign-in page that checks for internet access each time it appears, first through the platform's
 * connectivity status and then through AWSHelper.IsInternetAccess. If either check fails, it shows
 * a warning and asks the process to close its main window. The social login button opens the URI
 * from AWSHelper.GetCognitoSnsUri in the system browser, and any launch failure is shown as a
 * generic error alert.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;
using System.Security.Principal;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;

namespace WiFiCO2Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignInPage : ContentPage
    {
        bool bShowPassword = false;

        public SignInPage()
        {
            InitializeComponent();
        }

        /// <summary>	
        /// OnAppearing	
        /// </summary>	
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Any access level other than full internet, such as local-only or constrained, counts
            // as no network.
            if(Connectivity.NetworkAccess != NetworkAccess.Internet) {
                await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_WARNING, WiFiCO2Sensor.Resources.AppResources.STR_INVALID_NETWORK, WiFiCO2Sensor.Resources.AppResources.STR_OK);
                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                // Returning here keeps the second check from running after the close request.
                return;
            }

            try {
                // The return value is ignored; only a thrown exception counts as failure and leads
                // to the same warning-and-close path as above.
                AWSHelper.IsInternetAccess();
            } catch(Exception e) {
                await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_WARNING, WiFiCO2Sensor.Resources.AppResources.STR_INVALID_NETWORK, WiFiCO2Sensor.Resources.AppResources.STR_OK);
                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
            }
        }

        /// <summary>	
        /// OnSocalLoginButtonClicked	
        /// </summary>	
        private void OnSocalLoginButtonClicked(object sender, EventArgs args)
        {
            OpenBrowser(AWSHelper.GetCognitoSnsUri());
        }

        /// <summary>	
        /// OpenBrowser	
        /// </summary>	
        private async Task OpenBrowser(Uri uri)
        {
            try
            {
                // SystemPreferred lets the platform pick its preferred browser where it can; the
                // colours only tint that browser's toolbar and controls.
                BrowserLaunchOptions options = new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                    PreferredToolbarColor = Color.AliceBlue,
                    PreferredControlColor = Color.Violet
                };
                await Browser.OpenAsync(uri, options);
            } catch(Exception e) {
                // Any exception from the browser launch ends here, leaving the user on this page.
                await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_ERR, WiFiCO2Sensor.Resources.AppResources.STR_UNEXPECTED_ERROR, WiFiCO2Sensor.Resources.AppResources.STR_OK);
            }
        }
    }
}
