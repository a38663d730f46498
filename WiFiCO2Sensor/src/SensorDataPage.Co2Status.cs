/*
 * Colours the CO2 doughnut chart by the current reading, then ends the refresh spinner and busy
 * state. One path fetches fresh data first and posts the UI work to the main thread; the other
 * applies the same rules directly.
 */
using static WiFiCO2Sensor.DataClass;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WiFiCO2Sensor
{
    public partial class SensorDataPage : ContentPage
    {
        void RefreshSensorData()
        {
            vm.GetSensorDataNow();
            // Chart and refresh-control changes are posted to the main thread after the fetch call
            // returns.
            Device.BeginInvokeOnMainThread(() => {
                if (vm.Co2 < 700)
                {
                    co2Doughnut.Color = Color.Green;
                }
                else if (vm.Co2 < 1000)
                {
                    co2Doughnut.Color = Color.Orange;
                }
                else
                {
                    co2Doughnut.Color = Color.Red;
                }
                pullToRefresh.IsRefreshing = false;
                vm.IsBusy = false;
            });
        }

        void UpdateCo2Status()
        {
            // Same bands as RefreshSensorData, for example 699 is green, 700 orange and 1000 red.
            if (vm.Co2 < 700)
            {
                co2Doughnut.Color = Color.Green;
            }
            else if (vm.Co2 < 1_000)
            {
                co2Doughnut.Color = Color.Orange;
            }
            else 
            {
                co2Doughnut.Color = Color.Red;
            }
            pullToRefresh.IsRefreshing = false;
            vm.IsBusy = false;
        }
    }
}
