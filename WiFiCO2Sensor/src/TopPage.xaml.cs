/*
 * Watches network connectivity only while the page is visible, and moves to the
 * multiple-connected-sensor page when a change finds Wi-Fi connected. When the page goes away with
 * the warning-popup flag set, it saves the popup's event code to configuration, logs it and clears
 * the flag.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WiFiCO2Sensor
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopPage
    {
        private bool isWarningPopup;
        /// <summary>
        /// Kept as a raw int so it can go straight into configuration, and is turned into an
        /// EventCode only for the log line.
        /// </summary>
        private int popupEventCode;

        public TopPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribes on every appearance; OnDisappearing unsubscribes, so one handler is
            // attached while the page is shown.
            Connectivity.ConnectivityChanged += this.Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            this.ConnectWiFi();
        }

        private void ConnectWiFi()
        {
            if (this.IsWifiConnected())
            {
                this.ShowMultipleConnectedSensorPage();
            }
        }

        protected override void OnDisappearing()
        {
            if (this.isWarningPopup)
            {
                ConfigManager.SetValue(ConfigManager.EventCode, this.popupEventCode);
                // Enum.ToObject accepts any int, so a code with no named member still converts and
                // is logged as its number.
                EventCode eventCode = (EventCode)Enum.ToObject(typeof(EventCode), this.popupEventCode);
                LogUtils.I(eventCode + "(" + eventCode.GetCodeString() + ") occurred.");
                // Clearing the flag means a later disappearance does not store or log the same
                // event again.
                this.isWarningPopup = false;
            }
            Connectivity.ConnectivityChanged -= this.Connectivity_ConnectivityChanged;
            base.OnDisappearing();
        }
    }
}
