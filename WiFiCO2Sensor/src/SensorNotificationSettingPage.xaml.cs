/*
 * Shows the current sensor's notification settings as three list rows (temperature, CO2, and push
 * to this device) and saves any change back to that sensor. The rows are built from
 * UserDataModel's CurrentSensor and kept in notificationMenuItems, which every handler reads and
 * edits. The device row's switch decides whether the temperature and CO2 entries are editable,
 * through ChangeEntryEnabled. On Done, the rows are turned into a patch request and compared with
 * CurrentSensor. If anything changed and the user confirms, the patch is sent on a background
 * task, and the page closes on the main thread once that work returns.
 */
using System;
using System.Collections.Generic;
using static WiFiCO2Sensor.DataClass;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;
using WiFiCO2Sensor.Resources;
using ZXing.Mobile;

namespace WiFiCO2Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorNotificationSettingPage : ContentPage
    {
        /// <summary>
        /// Holds the rows in a fixed order (temperature, CO2, device). Code below reaches the
        /// device row by index 2, so that order must be kept.
        /// </summary>
        List<MenuItems> notificationMenuItems = new List<MenuItems>();
        public SensorNotificationSettingPage(SensorSettings tempSensorSettings)
        {
            InitializeComponent();

            var currentSensor = UserDataModel.GetInstance().CurrentSensor;

            string endPointApp = Uty.LoadParam("SNS_ENDPOINT_ARN");
            // The device row starts switched on only when the endpoint stored on this device
            // equals the one saved on the sensor, meaning this device is the sensor's push target.
            bool enableNotification = (Uty.LoadParam("SNS_ENDPOINT_ARN")).Equals(currentSensor.snsEndpointArn);
            // With nothing stored locally, the switch is forced off. Otherwise, an empty stored
            // value and an empty sensor value would compare equal ("" equals "") and show it as
            // on.
            if (endPointApp == "")
            {
                enableNotification = false;
            }
            // MaxLength caps this row's entry at 2 characters, while the CO2 row allows 4.
            notificationMenuItems.Add(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_NOTIFY_TEMPERATURE,
                SwitchName = SENSOR_MENU_INDEX.MENU_NOTIFY_TEMPERATURE.ToString(),
                AreaTitleVisible = false,
                CellTitle = AppResources.STR_TEMP,
                NotificationValue = currentSensor.notify_temp,
                DurationValue = currentSensor.notify_temp_time,
                AreaTitle = "",
                NotifyConditionDescription = AppResources.STR_TEMP_OVER,
                NotifyDurationDescription = AppResources.STR_NOTIFICATION_TIME,
                EnableNotification = currentSensor.notify_temp_on,
                EntryVisibleSetting = true,
                EntryEnableSetting = true,
                MaxLength = 2
            });
            notificationMenuItems.Add(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_NOTIFY_CO2,
                SwitchName = SENSOR_MENU_INDEX.MENU_NOTIFY_CO2.ToString(),
                AreaTitleVisible = false,
                NotificationValue = currentSensor.notify_co2,
                DurationValue = currentSensor.notify_co2_time,
                AreaTitle = "",
                CellTitle = AppResources.STR_CO2,
                NotifyConditionDescription = AppResources.STR_CO2_OVER,
                NotifyDurationDescription = AppResources.STR_NOTIFICATION_TIME,
                EnableNotification = currentSensor.notify_co2_on,
                EntryVisibleSetting = true,
                EntryEnableSetting = true,
                MaxLength = 4
            });
            // The device row has no numeric entries (EntryVisibleSetting is false), so its values
            // are 0. Its toggle command re-runs the enable logic through OnSwitchToggled(object).
            notificationMenuItems.Add(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_NOTIFY_THIS_DEVICE,
                SwitchName = SENSOR_MENU_INDEX.MENU_NOTIFY_THIS_DEVICE.ToString(),
                AreaTitleVisible = false,
                NotificationValue = 0,
                DurationValue = 0,
                AreaTitle = "",
                CellTitle = AppResources.STR_NOTIFY_THIS_CELL,
                NotifyConditionDescription = AppResources.STR_NOTIFY_NOTE,
                NotifyDurationDescription = "",
                EnableNotification = enableNotification,
                EntryVisibleSetting = false,
                EntryEnableSetting = true,
                ToggleIsOwnedCommand = new Command(OnSwitchToggled)
            });
            // Applies the initial switch state so the temperature and CO2 entries start disabled
            // when this device is not the push target.
            ChangeEntryEnabled(enableNotification);

            notificationList.ItemsSource = notificationMenuItems;
            notificationList.ItemSelected += OnItemSelected;
        }


        /// <summary>
        /// Finds the device row with IndexOf, using a probe item that carries only the device Key.
        /// It then applies that row's current switch state to the other rows' entries.
        /// </summary>
        private void OnSwitchToggled(object obj)
        {
            var pushNotificationRequestItem = new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_NOTIFY_THIS_DEVICE };
            var idx = notificationMenuItems.IndexOf(pushNotificationRequestItem);
            bool notificationEnabled = notificationMenuItems[idx].EnableNotification;
            ChangeEntryEnabled(notificationEnabled);
        }

        /// <summary>
        /// Tapping the device row flips its switch and updates the entries. Tapping the temperature
        /// or CO2 row does nothing.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Clearing SelectedItem at the end raises ItemSelected again with a null item, and
            // this guard ends that second call.
            if (args.SelectedItem == null)
                return;

            MenuItems item = args.SelectedItem as MenuItems;
            switch (item.Key)
            {
                case SENSOR_MENU_INDEX.MENU_NOTIFY_THIS_DEVICE:
                    item.EnableNotification = !item.EnableNotification;
                    ChangeEntryEnabled(item.EnableNotification);
                    break;
                case SENSOR_MENU_INDEX.MENU_NOTIFY_TEMPERATURE:
                    break;
                case SENSOR_MENU_INDEX.MENU_NOTIFY_CO2:
                    break;
            }
            ((ListView)sender).SelectedItem = null;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Handler for a switch's Toggled event. It passes the switch's new value straight to
        /// ChangeEntryEnabled.
        /// </summary>
        void OnSwitchToggled(object sender, ToggledEventArgs e)
        {
            ChangeEntryEnabled(e.Value);
        }

        /// <summary>
        /// Sets EntryEnableSetting on every row except the device row, so the device switch itself
        /// is never locked by this call.
        /// </summary>
        void ChangeEntryEnabled(bool isEnabled)
        {
            notificationMenuItems.ForEach(item =>  {
                if (item.Key != SENSOR_MENU_INDEX.MENU_NOTIFY_THIS_DEVICE)
                {
                    item.EntryEnableSetting = isEnabled;
                }
            });
        }

        /// <summary>
        /// Every path closes the modal page. When nothing changed, or the user answers No, nothing
        /// is sent.
        /// </summary>
        async void OnDoneClicked(object sender, EventArgs e)
        {
            var newSettings = GetNewNotificationSettings();
            if (CompareNotificationSettings(newSettings))
            {
                //更新前処理
                if (await DisplayAlert(AppResources.STR_NOTIFICATION_SETTINGS, AppResources.STR_SAVE_NOTIFICATION_SETTING, AppResources.STR_YES, AppResources.STR_NO))
                {
                    //処理中クルクル表示
                    isBusyIndicator.IsVisible = true;
                    //入力項目をdisableにして編集できなくする。
                    ChangeEntryEnabled(false);
                    // Index 2 is the device row, which ChangeEntryEnabled skips, so it is locked
                    // here separately while the save runs.
                    notificationMenuItems[2].EntryEnableSetting = false;

                    // The update runs on a pool thread so the busy indicator can show. UI changes
                    // and navigation are marshalled back through BeginInvokeOnMainThread.
                    System.Threading.Tasks.Task t = new System.Threading.Tasks.Task(() =>
                    {
                        UpdateSensorNotificationSettings(newSettings);
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            //入力項目をenableに編集できるようにする
                            isBusyIndicator.IsVisible = false;
                            ChangeEntryEnabled(true);
                            notificationMenuItems[2].EntryEnableSetting = true;
                            Navigation.PopModalAsync();
                        });
                    });
                    t.Start();
                }
                else
                {
                    Navigation.PopModalAsync();
                }
            }
            else
            {
                Navigation.PopModalAsync();
            }

        }

        /// <summary>
        /// Returns true when any of the seven notification fields differ from CurrentSensor. The
        /// name, id, state, times and interval are copied from CurrentSensor in
        /// GetNewNotificationSettings, so they never trigger a patch.
        /// </summary>
        bool CompareNotificationSettings(PatchSensorSettingsRequest newSettings)
        {
            bool isNeededPatch = false;
            var currentSensor = UserDataModel.GetInstance().CurrentSensor;
            if (  (newSettings.notify_temp != currentSensor.notify_temp)
              || (newSettings.notify_temp_on != currentSensor.notify_temp_on)
              || (newSettings.notify_temp_time != currentSensor.notify_temp_time)
              || (newSettings.notify_co2 != currentSensor.notify_co2)
              || (newSettings.notify_co2_on != currentSensor.notify_co2_on)
              || (newSettings.notify_co2_time != currentSensor.notify_co2_time)
              || (newSettings.snsEndpointArn != currentSensor.snsEndpointArn))
            {
                isNeededPatch = true;
            }
            return isNeededPatch;
        }

        /// <summary>
        /// Builds a full patch request. The fields not shown on this page are copied from
        /// CurrentSensor, and the temperature, CO2 and endpoint fields are taken from the rows.
        /// </summary>
        PatchSensorSettingsRequest GetNewNotificationSettings()
        {
            var currentSensor = UserDataModel.GetInstance().CurrentSensor;
            var newSettings = new PatchSensorSettingsRequest();
            //非表示データ
            newSettings.name = currentSensor.name;  //センサー名
            newSettings.sensorId = currentSensor.sensorId;
            newSettings.state = currentSensor.state;
            newSettings.times = currentSensor.times;
            newSettings.interval = currentSensor.interval;

            foreach (var item in notificationMenuItems)
            {
                switch (item.Key)
                {
                    case SENSOR_MENU_INDEX.MENU_NOTIFY_TEMPERATURE:
                        newSettings.notify_temp_time = item.DurationValue;
                        newSettings.notify_temp = item.NotificationValue;
                        newSettings.notify_temp_on = item.EnableNotification;
                        break;
                    case SENSOR_MENU_INDEX.MENU_NOTIFY_CO2:
                        newSettings.notify_co2_time = item.DurationValue;
                        newSettings.notify_co2 = item.NotificationValue;
                        newSettings.notify_co2_on = item.EnableNotification;
                        break;
                    // If the switch is on, the sensor's endpoint becomes this device's. If it is
                    // off and the sensor currently targets this device, the endpoint is cleared.
                    // If it is off and the sensor targets some other endpoint, that endpoint is
                    // kept unchanged.
                    case SENSOR_MENU_INDEX.MENU_NOTIFY_THIS_DEVICE:
                        if (item.EnableNotification)
                        {
                            newSettings.snsEndpointArn = Uty.LoadParam("SNS_ENDPOINT_ARN");
                        }
                        else
                        {
                            if ((Uty.LoadParam("SNS_ENDPOINT_ARN")).Equals(currentSensor.snsEndpointArn))
                            {
                                newSettings.snsEndpointArn = "";
                            }
                            else
                            {
                                newSettings.snsEndpointArn = currentSensor.snsEndpointArn;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            return newSettings;
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Sends the patch for the sensor's id, then calls GetSensors on the shared model. This
        /// runs off the main thread, inside the task started in OnDoneClicked.
        /// </summary>
        private void UpdateSensorNotificationSettings(PatchSensorSettingsRequest newSettings)
        {
            AWSHelper.API.PatchSensorSettings(newSettings.sensorId, newSettings);
            UserDataModel.GetInstance().GetSensors();
        }

        private void enableNotificationItems(bool enable)
        {
        }
    }
}
