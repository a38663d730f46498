/*
 * Builds the flyout menu from the shared UserDataModel singleton: the constructor has the model
 * load its sensors, then ReloadFlyoutPage lists one entry per sensor followed by three fixed
 * entries for adding a sensor, app settings and the web manual. ReloadFlyoutPage can be called
 * again to rebuild the list.
 */
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WiFiCO2Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyoutMenuPage : ContentPage, System.ComponentModel.INotifyPropertyChanged
    {
        public System.Collections.Generic.Dictionary<string, DataClass.SensorSettings> Sensors
        {
            // Reads the singleton on every get, so it always reflects the model's current
            // dictionary.
            get { return UserDataModel.GetInstance().Sensors; }
        }

        private List<FlyoutPageItem> _flyoutPageItems = new List<FlyoutPageItem>();
        public List<FlyoutPageItem> FlyoutPageItems
        {
            get
            {
                return _flyoutPageItems;
            }
            set
            {
                _flyoutPageItems = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(FlyoutPageItems)));
            }
        }
        public new event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public FlyoutMenuPage()
        {
            InitializeComponent();

            // Must run before ReloadFlyoutPage so that SensorList is populated.
            UserDataModel.GetInstance().GetSensors();
            ReloadFlyoutPage();
        }

        public void ReloadFlyoutPage()
        {
            // The same list is cleared and refilled, so repeated reloads do not duplicate entries,
            // but no PropertyChanged is raised.
            FlyoutPageItems.Clear();
            foreach (var s in UserDataModel.GetInstance().SensorList)
            {
                // Each sensor opens SensorDataPage and carries its sensorId so the page knows
                // which sensor to show.
                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = s.name,
                    IconSource = "icon_mono.png",
                    TargetType = typeof(SensorDataPage),
                    SensorId = s.sensorId
                });
            }
            // The fixed entries always follow the sensors; with two sensors the menu has five
            // items. Their SensorId holds a resource key, not a sensor id.
            FlyoutPageItems.Add(new FlyoutPageItem
            {
                Title = WiFiCO2Sensor.Resources.AppResources.STR_ADD_SENSOR,
                IconSource = "addsensor.png",
                TargetType = typeof(AddSensorPage),
                SensorId = "STR_ADD_SENSOR"
            });
            FlyoutPageItems.Add(new FlyoutPageItem
            {
                Title = WiFiCO2Sensor.Resources.AppResources.STR_APP_SETTING,
                IconSource = "settingsgear.png",
                TargetType = typeof(AppSettingPage),
                SensorId = "STR_APP_SETTING"
            });
            FlyoutPageItems.Add(new FlyoutPageItem
            {
                Title = WiFiCO2Sensor.Resources.AppResources.STR_WEB_MANUAL,
                IconSource = "help.png",
                TargetType = typeof(WebManualPage),
                SensorId = "STR_WEB_MANUAL"
            });

            // Clearing ItemsSource first makes the ListView rebind to the same, refilled list
            // instance.
            listView.ItemsSource = null;
            listView.ItemsSource = FlyoutPageItems;
        }
    }
}
