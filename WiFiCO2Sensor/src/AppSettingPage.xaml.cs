/*
 * Builds a settings menu from MenuItems rows and, when a row is tapped, acts on its position in
 * the list: log out, open the sensor move/copy page, scan a QR code to receive sensors, or show
 * licenses. The order of rows added in the constructor must match APP_MENU_INDEX, because a tap is
 * matched by index. Receiving sensors pushes a ZXingScannerPage. Its result handler decrypts and
 * parses the code, compares the encoded user with the signed-in user's Sub, and then posts a copy
 * or move request. scanIsCompleteFlag and scanPage are shared by the menu handler, the scan
 * handler and OnDisappearing.
 */
using System;
using System.Collections.Generic;
using WiFiCO2Sensor.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using Newtonsoft.Json;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace WiFiCO2Sensor
{
    /// <summary>
    /// アプリ設定画面
    /// </summary>
    public partial class AppSettingPage : ContentPage
    {
        /// <summary>
        /// One row of the settings list; the IsVisible flags let the row layout hide an empty
        /// section header or description.
        /// </summary>
        public class MenuItems
        {
            /// <summary>
            /// 分類
            /// </summary>
            public String AreaTitle { get; set; }
            /// <summary>
            /// メニュー
            /// </summary>
            public String CellTitle { get; set; }
            /// <summary>
            /// 説明
            /// </summary>
            public String CellDescription { get; set; }
            /// <summary>
            /// 画面遷移のありなし
            /// </summary>
            public bool HasNextView { get; set; }
            /// <summary>
            /// 分類行の表示
            /// </summary>
            public bool AreaTitleIsVisible { get; set; }
            /// <summary>
            /// 説明行の表示
            /// </summary>
            public bool CellDescriptionIsVisible { get; set; }

            /// <summary>
            /// Visibility is derived only from comparing with "": an empty area title marks a row
            /// that continues the previous section, while a null string still counts as visible.
            /// </summary>
            public MenuItems(String _areaTitle,
                          String _cellTitle,
                          String _cellDescription,
                          bool HasNext)
            {
                if (_areaTitle == "")
                {
                    AreaTitleIsVisible = false;
                }
                else
                {
                    AreaTitleIsVisible = true;
                }
                AreaTitle = _areaTitle;
                CellTitle = _cellTitle;
                if (_cellDescription == "")
                {
                    CellDescriptionIsVisible = false;
                }
                else
                {
                    CellDescriptionIsVisible = true;
                }
                CellDescription = _cellDescription;
                HasNextView = HasNext;
            }
        }
        /// <summary>
        /// Values 0 to 4 match the order of the Add calls in the constructor. APP_MENU_APPVERSION
        /// has no case, so tapping the version row only clears the selection.
        /// </summary>
        enum APP_MENU_INDEX
        {
            APP_MENU_LOGOUT,
            APP_MENU_USER_EXPORT,
            APP_MENU_USER_IMPORT,
            APP_MENU_APPVERSION,
            APP_MENU_LICENSE,
        }

        /// <summary>
        /// Assigned as ItemsSource once; a plain List raises no change notifications, so later
        /// edits would not refresh the list view.
        /// </summary>
        private List<MenuItems> appSettingListData = new List<MenuItems>();

        /// <summary>
        /// Set true once a scan result has been acted on, so frames the scanner delivers afterwards
        /// are ignored; it is reset before each new scan and after a failed decode.
        /// </summary>
        private bool scanIsCompleteFlag = false;

        /// <summary>
        /// Held in a field so OnDisappearing can stop the camera; a new page replaces it on every
        /// import request.
        /// </summary>
        private ZXingScannerPage scanPage;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AppSettingPage()
        {
            InitializeComponent();

            // Rows 0 and 3 carry section titles and open the account and other sections.
            appSettingListData.Add(new MenuItems(AppResources.STR_ACCOUNT_SETTINGS, AppResources.STR_LOGOUT, "", true));
            appSettingListData.Add(new MenuItems("", AppResources.STR_SENSOR_MOVE_COPY, AppResources.STR_SENSOR_MOVE_COPY_DESCRIPTION, true));
            appSettingListData.Add(new MenuItems("", AppResources.STR_SENSOR_RECEIVE, AppResources.STR_SENSOR_RECEIVE_DESCRIPTION, true));

            // The version row shows AppInfo.VersionString as its description and has no next-view
            // arrow.
            appSettingListData.Add(new MenuItems(AppResources.STR_OTHER, AppResources.STR_APP_VERSION, AppInfo.VersionString, false));
            appSettingListData.Add(new MenuItems("",AppResources.STR_APP_LICENSES, "", true));

            appSettingList.ItemsSource = appSettingListData;

            appSettingList.ItemSelected += async (sender, args) =>
            {
                // Setting SelectedItem to null at the end of this handler raises ItemSelected
                // again; this return ends that second call.
                if (args.SelectedItem == null)
                {
                    return;
                }

                switch (args.SelectedItemIndex)
                {
                    case (int)APP_MENU_INDEX.APP_MENU_LOGOUT:

                        if (await DisplayAlert(AppResources.STR_LOGOUT, AppResources.STR_ASK_LOGOUT, AppResources.STR_YES, AppResources.STR_NO))
                        {
                            // Persisted properties and cached sensors are cleared before MainPage
                            // is replaced with the sign-in page, so the next user starts empty.
                            Xamarin.Forms.Application.Current.Properties.Clear();
                            UserDataModel.GetInstance().AllSensorsClear();
                            (Xamarin.Forms.Application.Current as App).ReloadFlyoutPage();
                            Xamarin.Forms.Application.Current.MainPage = new SignInPage();
                        }
                        break;
                    case (int)APP_MENU_INDEX.APP_MENU_USER_EXPORT:
                        // With zero sensors there is nothing to move or copy, so an error is shown
                        // instead of navigating.
                        if (UserDataModel.GetInstance().Sensors.Count == 0)
                        {
                            await DisplayAlert(AppResources.ERROR_STRING, AppResources.STR_NO_SENSOR, AppResources.STR_OK);
                        }
                        else
                        {
                            await Navigation.PushAsync(new MoveCopySensorPage());
                        }
                        break;
                    case (int)APP_MENU_INDEX.APP_MENU_USER_IMPORT:
                        await DisplayAlert(AppResources.STR_READ_QR_CODE_BUTTON, AppResources.STR_READ_QR_SENSOR_TRANSFER, AppResources.STR_OK);

                        // The scan starts only after the explanation alert is dismissed; clearing
                        // the flag lets the new scan's first result through.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            scanIsCompleteFlag = false;
                            ScanQrCode();
                        });

                        break;
                    case (int)APP_MENU_INDEX.APP_MENU_LICENSE:
                        await Navigation.PushAsync(new OpenSourceLicense());
                        break;
                }
                (sender as ListView).SelectedItem = null;


            };
        }

        /// <summary>
        /// Returning true consumes the hardware back press, and App.PopRoot handles navigation
        /// instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            (Xamarin.Forms.Application.Current as App).PopRoot();
            return true;
        }

        /// <summary>
        /// QRコードスキャン
        /// </summary>
        private void ScanQrCode()
        {

            // Waits 10 ms between analyzed frames and between continuous scans.
            var scanOption = new MobileBarcodeScanningOptions
            {
                DelayBetweenAnalyzingFrames = 10,
                DelayBetweenContinuousScans = 10,
            };

            scanPage = new ZXingScannerPage(scanOption)
            {
                Title = AppResources.STR_READ_QR_CODE_BUTTON,
            };

            scanPage.BackgroundColor = Xamarin.Forms.Color.Black;
            scanPage.Opacity = 1;

            // A newly built page is forced into an enabled, scanning state if either flag is off.
            if (!scanPage.IsScanning || !scanPage.IsEnabled)
            {
                scanPage.IsEnabled = true;
                scanPage.IsScanning = true;
            }

            scanPage.OnScanResult += (result) =>
            {
                // Scanning is paused before the result is handled so further frames stop arriving;
                // each path that rejects the code sets IsScanning back to true.
                scanPage.IsScanning = false;

                if (scanIsCompleteFlag == true)
                {
                    return;
                }

                try
                {
                    // The decrypted text must be a JSON object of string pairs holding "mode" and
                    // "user" keys. A decrypt or parse failure throws and is caught below.
                    var message = Uty.Decrypt(result.Text);

                    Dictionary<string, string> personData = JsonConvert.DeserializeObject<Dictionary<string, string>>(message);

                    if (personData.TryGetValue("mode", out string export_type) == true
                    && personData.TryGetValue("user", out string old_user) == true)
                    {
                        // The current ID token's Sub identifies the signed-in user. A code created
                        // by the same account shows an error and resumes scanning; the flag is
                        // held true while the alert is open.
                        string new_user = AWSHelper.Tokens.IdToken.Payload.Sub;
                        if( new_user == old_user)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                scanIsCompleteFlag = true;
                                await DisplayAlert(AppResources.ERROR_STRING, AppResources.STR_ERROR_SENSOR_TRANSFER_SAME_USER, AppResources.STR_OK);
                                scanPage.IsScanning = true;
                                scanIsCompleteFlag = false;

                            });
                            return;
                        }

                        // Only "copy" and "move" lead to a request; any other mode resumes
                        // scanning and shows no message.
                        switch (export_type)
                        {
                            case "copy":
                                AWSHelper.API.PostCopyUser(new DataClass.PostCopyUserRequest
                                {
                                    oldUser = old_user,
                                    newUser = new_user,
                                });

                                break;
                            case "move":
                                AWSHelper.API.PostMoveUser(new DataClass.PostMoveUserRequest
                                {
                                    oldUser = old_user,
                                    newUser = new_user,
                                });
                                break;
                            default:
                                scanPage.IsScanning = true;
                                return;
                        }

                        // On the main thread this marks the scan as done, pops the scanner page,
                        // reloads sensors and the flyout menu, and then reports completion.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            scanIsCompleteFlag = true;
                            Navigation.PopAsync();

                            UserDataModel.GetInstance().GetSensors();
                            (Xamarin.Forms.Application.Current as App).ReloadFlyoutPage();

                            await DisplayAlert(AppResources.STR_READ_QR_CODE_BUTTON, AppResources.STR_SENSOR_TRANSFER_COMPLETE, AppResources.STR_OK);
                        });
                    }
                    else
                    {
                        // The "mode" or "user" key is missing, so the code is ignored and scanning
                        // continues.
                        scanPage.IsScanning = true;
                    }

                }
                catch (Exception)
                {
                    // Any exception resumes scanning and clears the flag, so the next frame is
                    // processed.
                    scanPage.IsScanning = true;

                    scanIsCompleteFlag = false;
                }
            };

            // The scanner page is pushed on the main thread after its handler is attached, so no
            // result can arrive before the handler exists.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PushAsync(scanPage);
            });

        }

        /// <summary>
        /// Pauses the scanner stored in scanPage whenever this page disappears; scanPage is null
        /// until the first import request.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (scanPage != null)
            {
                scanPage.IsScanning = false;
            }
            base.OnDisappearing();
        }
    }
}
