/*
 * Shows the settings menu for the current CO2 sensor and runs the action picked from it: renaming,
 * opening notification settings or CSV export, checking firmware, updating firmware or deleting
 * the sensor. The constructor fills an observable list of MenuItems that the ListView binds to,
 * and OnItemSelected dispatches on each row's Key. Calls through AWSHelper.API run on background
 * tasks, while every change to list rows or indicator controls is posted back with
 * Device.BeginInvokeOnMainThread. GetFwVersion stores the current and latest firmware versions in
 * fields that UpdateFirmware and confirmUpdate read later, and only GetFwVersion inserts the
 * update row, so an update is offered only after a version check.
 */
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using WiFiCO2Sensor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WiFiCO2Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorSettingPage : ContentPage
    {

        /// <summary>
        /// View model created by the constructor; it supplies the sensor name, id and Co2 reading,
        /// and its name is overwritten on rename.
        /// </summary>
        readonly SensorDataPageViewModel vm;
        /// <summary>
        /// Filled by GetFwVersion on its background task; the integer times, not the version
        /// strings, decide whether an update row is shown, and currentFirmwareVersion is the
        /// baseline confirmUpdate polls against.
        /// </summary>
        string currentFirmwareVersion;
        int currentFirmwareVersionTime;
        string latestFirmwareVersion;
        int latestFirmwareVersionTime;
        /// <summary>
        /// Release notes fetched only when the latest version is newer; UpdateFirmware appends them
        /// to its confirmation text, and they keep the value of an earlier check otherwise.
        /// </summary>
        string latestFirmwareUpdateText;
        /// <summary>
        /// The object UserDataModel returns as CurrentSensor; a rename sets its name before the
        /// patch request is built from it, and it is handed to the notification settings page.
        /// </summary>
        DataClass.SensorSettings tempSensorSettings;

        /// <summary>
        /// One row of the settings list. Equals and GetHashCode use only Key, so a throwaway
        /// instance with just Key set finds the real row through IndexOf or Remove, whatever its
        /// titles; two rows with the same Key could not be told apart.
        /// </summary>
        public class MenuItems : INotifyPropertyChanged
        {
            private string cellDescription;

            public SENSOR_MENU_INDEX Key { get; set; }
            public bool AreaTitleVisible { get; set; }
            public string AreaTitle { get; set; }
            public string CellTitle { get; set; }
            public string CellDescription
            {
                get
                {
                    return cellDescription;
                }
                set
                {
                    // Raising PropertyChanged lets a bound cell update its text in place; the
                    // other properties raise nothing, so they should be set before the item joins
                    // the list.
                    cellDescription = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CellDescription"));
                }
            }
            public bool HasNextView { get; set; }

            public event PropertyChangedEventHandler PropertyChanged;

            public override bool Equals(object obj)
            {
                // Any object that is not a MenuItems, null included, compares unequal.
                if (!(obj is MenuItems))
                {
                    return false;
                }
                MenuItems item = (MenuItems)obj;
                return this.Key == item.Key;
            }

            public override int GetHashCode()
            {
                // The enum's integer value, which matches Equals because equal keys give equal
                // hashes.
                return (int)this.Key;
            }
        }

        /// <summary>
        /// Values run from 0 in declaration order; the row order on screen comes from the Add and
        /// Insert calls, not from these numbers.
        /// </summary>
        public enum SENSOR_MENU_INDEX
        {
            MENU_SENSOR_NAME = 0,
            MENU_NOTIFICATION_SETTINGS,
            MENU_SAVE_CSV,
            MENU_FIRMWARE_VERSION,
            MENU_FIRMWARE_UPDATE,
            MENU_SENSOR_DELETE,
        }

        /// <summary>
        /// Built in the constructor with the name row first; ChangeDeviceName reads index 0
        /// directly as the current name.
        /// </summary>
        ObservableCollection<MenuItems> sensorMenuItems = new ObservableCollection<MenuItems>();

        public SensorSettingPage()
        {
            
            InitializeComponent();

            vm = new SensorDataPageViewModel();
            updatePageTitle(vm.SensorName);
            tempSensorSettings = UserDataModel.GetInstance().CurrentSensor;
            
            // リストに値を追加
            sensorMenuItems.Add(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_SENSOR_NAME, AreaTitleVisible = false,
                CellTitle = AppResources.STR_INPUT_SENSOR_NAME, CellDescription = vm.SensorName, HasNextView = true });
            sensorMenuItems.Add(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_NOTIFICATION_SETTINGS, AreaTitleVisible = false,
                CellTitle = AppResources.STR_NOTIFICATION_SETTINGS, CellDescription = AppResources.STR_DESCRIPTION_NOTIFICATION_SETTINGS, HasNextView = true });
            sensorMenuItems.Add(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_SAVE_CSV, AreaTitleVisible = false,
                CellTitle = AppResources.STR_SAVE_CSV, CellDescription = AppResources.STR_SAVE_CSV_DESCRIPTION, HasNextView = true });
            // The version row starts with a "getting version" text and no next view until
            // GetFwVersion replaces it; the update row is not added here.
            sensorMenuItems.Add(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_FIRMWARE_VERSION, AreaTitleVisible = false,
                CellTitle = AppResources.STR_FIRMWARE_VERSION, CellDescription = AppResources.STR_GETTING_FIRMWARE_VERSION, HasNextView = false });
            sensorMenuItems.Add(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_SENSOR_DELETE, AreaTitleVisible = false,
                CellTitle = AppResources.STR_INITIALIZE_SENSOR, CellDescription = AppResources.STR_INITIALIZE_SENSOR_DESCRIPTION, HasNextView = true });

            settingList.ItemsSource = sensorMenuItems;
            // Selection is handled in code rather than through bindings; see OnItemSelected.
            settingList.ItemSelected += OnItemSelected;

            // Not awaited, so construction finishes and the offline warning, if any, shows over
            // the page.
            CheckOnline();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // 最新ファームウェアのバージョン情報表示じゃない場合
            if (sensorMenuItems.IndexOf(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_FIRMWARE_UPDATE }) == -1)
            {
                // The check reruns whenever the page appears, for example on return from a
                // sub-page, unless an update row is already present; then it only reruns when the
                // version row is tapped.
                GetFwVersion();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false lets the platform's default back handling go ahead.
            return false;
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            // Pops this page off the navigation stack.
            Navigation.PopAsync();
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Clearing the selection at the end of this handler raises ItemSelected again with
            // null, and this return makes that second event do nothing.
            if (args.SelectedItem == null)
            {
                return;
            }
            var item = args.SelectedItem as MenuItems;
            // The async actions are started without await, so the switch ends and the selection is
            // cleared while their dialogs are still open.
            switch (item.Key)
            {
                case SENSOR_MENU_INDEX.MENU_SENSOR_NAME:
                    ChangeDeviceName();
                    break;
                case SENSOR_MENU_INDEX.MENU_NOTIFICATION_SETTINGS:
                    Navigation.PushModalAsync(new SensorNotificationSettingPage(tempSensorSettings));
                    break;
                case SENSOR_MENU_INDEX.MENU_SAVE_CSV:
                    Navigation.PushAsync(new SaveCsvPage());
                    break;
                case SENSOR_MENU_INDEX.MENU_FIRMWARE_VERSION:
                    // Tapping the version row resets its text, drops any update row (Remove simply
                    // returns false when none exists) and checks again, so GetFwVersion can
                    // re-insert the update row directly below.
                    var index = sensorMenuItems.IndexOf(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_FIRMWARE_VERSION });
                    sensorMenuItems[index].CellDescription = AppResources.STR_GETTING_FIRMWARE_VERSION;
                    sensorMenuItems.Remove(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_FIRMWARE_UPDATE });
                    GetFwVersion();
                    break;
                case SENSOR_MENU_INDEX.MENU_FIRMWARE_UPDATE:
                    UpdateFirmware();
                    break;
                case SENSOR_MENU_INDEX.MENU_SENSOR_DELETE:
                    DeleteSensor();
                    break;
            }
            // リストの選択を解除
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Prompts for a new name, rejects an empty entry, updates the row, view model, title and
        /// settings object at once, then sends the patch in the background.
        /// </summary>
        async Task ChangeDeviceName()
        {
            // The current name is both placeholder and initial text, and -1 leaves the length
            // unlimited.
            var result = await DisplayPromptAsync("",
                AppResources.STR_INPUT_SENSOR_NAME,
                AppResources.STR_OK,
                AppResources.STR_CANCEL,
                sensorMenuItems[0].CellDescription,
                -1,
                Keyboard.Default,
                sensorMenuItems[0].CellDescription);

            // キャンセルを押下 => null
            if (result == null)
            {
                return;
            }
            // 何も入力せずにOKを押下 => 長さ0の文字列
            if (result.Length == 0)
            {
                await DisplayAlert("", AppResources.STR_INPUT_CORRECT_SENSOR_NAME, AppResources.STR_OK);
                return;
            }

            // 入力が成功した場合はOnAppearingで反映されても意味ないので、要素のインデックスを参照して説明値を書き換え
            var index = sensorMenuItems.IndexOf(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_SENSOR_NAME });
            // The row, view model, title and settings object change before the server call, so the
            // screen shows the new name while the request is still running.
            sensorMenuItems[index].CellDescription = result;
            vm.SensorName = result;
            updatePageTitle(result);
            tempSensorSettings.name = result;

            // Built after name is set, so the request carries the new name.
            DataClass.PatchSensorSettingsRequest request = DataClass.PatchSensorSettingsRequest.Parse(tempSensorSettings);

            isBusyIndicator.IsVisible = true;
            // The sensor list refresh runs after the patch call returns; the indicator is hidden
            // on the main thread because the task runs elsewhere.
            new Task(() =>
            {
                AWSHelper.API.PatchSensorSettings(request.sensorId, request);
                UserDataModel.GetInstance().GetSensors();

                Device.BeginInvokeOnMainThread(() =>
                {
                    isBusyIndicator.IsVisible = false;
                });
            }).Start();
        }

        /// <summary>
        /// Asks the sensor for its version, then the latest published version, and only if that is
        /// newer the update text; a null version stops the chain before the latest-version query.
        /// </summary>
        void GetFwVersion()
        {
            
            new Task(() =>
            {
                DataClass.GetFwVersionResponse response = AWSHelper.API.GetFwVersion(vm.SensorId);

                // Offline
                if (response.version == null)
                {
                    // Like the other list changes, this row change goes through the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var index = sensorMenuItems.IndexOf(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_FIRMWARE_VERSION });
                        sensorMenuItems[index].CellDescription = AppResources.STR_SENSOR_OFFLINE;
                    });
                    return;
                }

                // Kept as the baseline both for the newer-than test and for confirmUpdate's
                // polling.
                currentFirmwareVersion = response.version;
                currentFirmwareVersionTime = response.versionTime;
                
                DataClass.GetLatestFwVersionRequest request = new DataClass.GetLatestFwVersionRequest() { model = "wfco2" };
                // The latest release is looked up by the model string in the request.
                DataClass.GetLatestFwVersionResponse latestFwResponse = AWSHelper.API.GetLatestFwVersion(request);
                latestFirmwareVersion = latestFwResponse.version;
                latestFirmwareVersionTime = latestFwResponse.versionTime;
                // The update text is fetched here on the background task, not in the main-thread
                // callback below.
                if (latestFirmwareVersionTime > currentFirmwareVersionTime)
                {
                    DataClass.GetFwUpdateTextResponse updateResponse = AWSHelper.API.GetFwUpdateText(latestFirmwareVersion);
                    latestFirmwareUpdateText = updateResponse.updateText;
                }

                // With current time 100 and latest 120, an update row showing the latest version
                // is inserted right after the version row; if a later check finds latest not
                // greater, an existing update row is removed. An update row already present is
                // left unchanged.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var currentFwIndex = sensorMenuItems.IndexOf(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_FIRMWARE_VERSION });
                    sensorMenuItems[currentFwIndex].CellDescription = response.version;
                    
                    var latestFwIndex = sensorMenuItems.IndexOf(new MenuItems() { Key = SENSOR_MENU_INDEX.MENU_FIRMWARE_UPDATE });
                    if (latestFirmwareVersionTime > currentFirmwareVersionTime)
                    {
                        if (latestFwIndex == -1)
                        {
                            sensorMenuItems.Insert(currentFwIndex + 1,
                                new MenuItems()
                                {
                                    Key = SENSOR_MENU_INDEX.MENU_FIRMWARE_UPDATE,
                                    AreaTitleVisible = false,
                                    CellTitle = AppResources.STR_FIRMWARE_UPDATE,
                                    CellDescription = latestFwResponse.version,
                                    HasNextView = true
                                });
                        }
                    }
                    else if (latestFwIndex != -1)
                    {
                        sensorMenuItems.RemoveAt(latestFwIndex);
                    }
                });
            }).Start();
        }

        /// <summary>
        /// Asks for confirmation with the release notes from the last check, then starts the update
        /// and the completion polling.
        /// </summary>
        async Task UpdateFirmware()
        {
            var result = await DisplayAlert(AppResources.STR_CONFRIRMATION,
                AppResources.STR_DO_YOU_UPDATE_FIRMWARE + "\n\n"+ AppResources.STR_UPDATE_INFO + "\n" + latestFirmwareUpdateText,
                AppResources.STR_YES, AppResources.STR_NO);

            if (result)
            {
                // The list is disabled so no other row can start an action, and the indicator text
                // switches to an updating message until confirmUpdate restores it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicatorText.Text = AppResources.STR_FIRMWARE_UPDATING;
                    isBusyIndicator.IsVisible = true;
                    settingList.IsEnabled = false;
                });
                // confirmUpdate is called from this task after the update request is posted, and
                // starts its own task, so this one ends right away.
                new Task(() =>
                {
                    DataClass.PostUpdateSensorRequest request = new DataClass.PostUpdateSensorRequest();
                    request.mode = "mcu";
                    request.fwName = "";
                    AWSHelper.API.PostUpdateSensor(vm.SensorId, request);
                    confirmUpdate();
                }).Start();
                
            }
        }

        /// <summary>
        /// Polls the sensor's version up to 30 times, 2000 ms apart, so about a minute plus call
        /// time, before reporting failure.
        /// </summary>
        void confirmUpdate()
        {
            new Task(async () =>
            {
                for (int counter = 0; counter < 30; counter++)
                {
                    DataClass.GetFwVersionResponse response = AWSHelper.API.GetFwVersion(vm.SensorId);

                    // A null version is read as the sensor still being offline or rebooting, and the
                    // version it ran before as the update not having started yet; the first other
                    // answer is taken as completion.
                    if (response.version != null && response.version != currentFirmwareVersion)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            isBusyIndicator.IsVisible = false;
                            indicatorText.Text = AppResources.STR_LOADING;
                            settingList.IsEnabled = true;
                            await DisplayAlert(AppResources.STR_COMPLETE, AppResources.STR_COMPLETE_UPDATE_FIRMWARE, AppResources.STR_YES);
                            // Re-reading the version replaces the stored baseline with the new
                            // firmware and removes the update row when the latest is no longer
                            // newer.
                            GetFwVersion();
                        });
                        // Leaves the loop; the failure block below still runs but finds the
                        // indicator already hidden.
                        break;
                    }
                    await Task.Delay(2000);
                }
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The success path posts to the UI thread before breaking, and this block is
                    // queued after it, so the success handler has already hidden the indicator and
                    // this failure alert is skipped; it only shows when no poll of the 30 returned a
                    // new version.
                    if (isBusyIndicator.IsVisible)
                    {
                        isBusyIndicator.IsVisible = false;
                        indicatorText.Text = AppResources.STR_LOADING;
                        settingList.IsEnabled = true;
                        await DisplayAlert(AppResources.STR_FAIL, AppResources.STR_FIRMWARE_UPDATE_FAIL, AppResources.STR_YES);
                    }
                });
            }).Start();
        }

        /// <summary>
        /// On confirmation, deletes the sensor, refreshes the sensor list and clears the current
        /// sensor id, then rebuilds the flyout and pops to the root, leaving this page.
        /// </summary>
        async Task DeleteSensor()
        {
            var result = await DisplayAlert(
                AppResources.STR_CONFRIRMATION,
                AppResources.STR_SENSOR_INITIALIZE_CONFIRMATION,
                AppResources.STR_YES, AppResources.STR_NO);

            if (result)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    isBusyIndicator.IsVisible = true;
                });
                new Task(() =>
                {
                    AWSHelper.API.DeleteSensor(vm.SensorId);
                    UserDataModel.GetInstance().GetSensors();
                    // Cleared on the background task before the UI reload is posted.
                    UserDataModel.GetInstance().CurrentSensorId = null;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        (App.Current as App).ReloadFlyoutPage();
                        (App.Current as App).PopRoot();
                    });
                }).Start();
            }
        }

        void updatePageTitle(string newSensorName)
        {
            // For a name "Office" the title is "Office", a space, then the localized setting
            // label.
            PageTitle.Text = newSensorName + " " + AppResources.STR_SENSOR_SETTING;
        }

        /// <summary>
        /// A Co2 reading of exactly 0 is taken as the sensor being offline; the warning does not
        /// block the page.
        /// </summary>
        async void CheckOnline()
        {
            if (vm.Co2 == 0)
            {
                await DisplayAlert(AppResources.STR_WARNING, AppResources.STR_OFFLINE_WARNING, AppResources.STR_OK);
            }
        }
    }
}
