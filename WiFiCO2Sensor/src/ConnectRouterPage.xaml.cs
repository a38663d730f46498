/*
 * Walks a CO2 sensor from its setup access point onto a Wi-Fi router chosen by the user, then
 * confirms through the cloud API that the sensor came online. The constructor needs a certificate
 * and the sensor's IP address; with both, it asks the sensor over TCP for the SSIDs it can see and
 * fills the combo box. The connect handler first initializes the sensor with the certificate. It
 * then sends the SSID and password, drops the phone's saved sensor network, polls for internet
 * access and polls the firmware version API until the sensor answers. Last, it posts the sensor's
 * settings and returns to the main page. StartIndicator and StopIndicator bracket each long step
 * by showing the overlay and locking the buttons.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using Xamarin.Forms;
using static WiFiCO2Sensor.DataClass;
using Syncfusion.XForms.ComboBox;
using System.Net.NetworkInformation;
using Xamarin.Essentials;

namespace WiFiCO2Sensor
{
    public partial class ConnectRouterPage : ContentPage
    {
        /// <summary>
        /// Upper bound for both polling loops. The internet check waits 2 s after each miss, so
        /// about 20 s in all. The registration check waits 7 s before each try, so up to about 70
        /// s.
        /// </summary>
        private const int DETECT_SENSOR_RETRY_COUNT = 10;
        /// <summary>
        /// Holds the trimmed, non-empty SSIDs from the last scan, with originalSsid moved to the
        /// front. The same List object is cleared and refilled on each rescan.
        /// </summary>
        private List<string> ssidList = new List<string>();
        private string currentSsid = "";
        private bool bShowPassword = false;
        /// <summary>
        /// Target of every TCP command. It stays null if the constructor returned early.
        /// </summary>
        private IPAddress sensroIpAddress;
        private IChangeApService ctrlWifiConnection;
        private GetCertResponse certResponse;
        /// <summary>
        /// SSID passed in by the caller. When the scan contains it, GetSsidList puts it first, so
        /// selecting index 0 picks it.
        /// </summary>
        private String originalSsid;
        /// <summary>
        /// Its last six characters form the default sensor name in RegisteringSensor.
        /// </summary>
        private String macaddress;

        public ConnectRouterPage(String _macaddress, IPAddress _sensorIpaddress, GetCertResponse _certResponse, string _originalSsid)
        {
            InitializeComponent();
            ctrlWifiConnection = DependencyService.Get<IChangeApService>();
            certResponse = _certResponse;
            macaddress = _macaddress;
            originalSsid = _originalSsid;
            // These handlers are attached on every construction and again each time the page
            // appears, and detached when the page is left.
            Connectivity.ConnectivityChanged += OnNetworkConnectivityChanged;
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
            // A null certificate or IP address ends setup here. The alert is not awaited and
            // GetSsidListFromSensor never runs, so the combo box stays empty.
            if (certResponse == null)
            {
                ShowAlertMessage(WiFiCO2Sensor.Resources.AppResources.STR_ERR, WiFiCO2Sensor.Resources.AppResources.STR_ERR_GETTING_CERTIFICATE);

                return;
            }
            if (_sensorIpaddress == null)
            {
                ShowAlertMessage(WiFiCO2Sensor.Resources.AppResources.STR_ERR, WiFiCO2Sensor.Resources.AppResources.STR_ERR_GETTING_IPADDRESS);
                return;
            }
            sensroIpAddress = _sensorIpaddress;
            GetSsidListFromSensor();
        }

        /// <summary>
        /// Called without awaiting from the constructor and from the rescan button. On a failed
        /// scan it resets the sensor, drops the Wi-Fi link and leaves the page.
        /// </summary>
        private async void GetSsidListFromSensor()
        {
            IndicatorText.Text = WiFiCO2Sensor.Resources.AppResources.STR_INITIALIZING_SENSOR;
            StartIndicator();

            SsidComboBox.IsEnabled = false;
            ConnectButton.IsEnabled = false;
            BackButton.IsEnabled = false;
            // StartIndicator already disables Back and Connect. These lines also lock the combo
            // box and rescan button, so no second scan or connect can start during the request.
            reScanButton.IsEnabled = false;

            IndicatorText.Text = WiFiCO2Sensor.Resources.AppResources.STR_SENSOR_GETTING_SSID;
            // True only when the TCP exchange succeeded and the sensor returned a list.
            if (await GetSsidList())
            {
                if (ssidList != null)
                {
                    // ssidList is the same List instance on every scan, so the source is cleared
                    // before the list is assigned again.
                    SsidComboBox.ComboBoxSource = null;
                    SsidComboBox.ComboBoxSource = ssidList;
                    SsidComboBox.SelectedIndex = 0;
                    SsidComboBox.DropDownItemFontFamily = "Arial";
                    SsidComboBox.IsEnabled = true;
                    ConnectButton.IsEnabled = true;
                }
                StopIndicator();
            }
            else
            {
                // Sends the empty-SSID mode-2 command, the same one the connect path sends when no
                // internet is reached. The phone then leaves the sensor network before going back
                // to the main page.
                WFEVS comm = new WFEVS();
                Byte[] setSsidCmd = WFEVS.SetSsidCmd("", "", 2);
                await comm.CommTcp(sensroIpAddress, setSsidCmd);
                ctrlWifiConnection.DisconnectNetwork();
                await ShowAlertMessage(WiFiCO2Sensor.Resources.AppResources.ERROR_STRING, "エラーが発生しました。\n最初からやり直してください。");

                (Application.Current as App).BackMainPage();
            }

            // Runs after both branches. On failure the main page has already been requested.
            reScanButton.IsEnabled = true;
            BackButton.IsEnabled = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // 表示中だけネットワークの変化を受ける(二重に登録しないよう一度外す)
            Connectivity.ConnectivityChanged -= OnNetworkConnectivityChanged;
            NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
            Connectivity.ConnectivityChanged += OnNetworkConnectivityChanged;
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
        }

        protected override void OnDisappearing()
        {
            Connectivity.ConnectivityChanged -= OnNetworkConnectivityChanged;
            NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
            base.OnDisappearing();
        }

        private void OnNetworkConnectivityChanged(object sender, ConnectivityChangedEventArgs args)
        {
            // Read on every connectivity change. Once the SSID no longer contains "WFCO2_",
            // unbindNetwork is called on the platform service.
            currentSsid = ctrlWifiConnection.GetSSID();
            if (!currentSsid.Contains("WFCO2_"))
            {
                ctrlWifiConnection.unbindNetwork();
            }
        }

        void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            currentSsid = ctrlWifiConnection.GetSSID();
        }
        private async Task ShowAlertMessage(string title, string msg)
        {
            await DisplayAlert(title, msg, WiFiCO2Sensor.Resources.AppResources.STR_OK);
        }

        /// <summary>
        /// Builds a ReqSsidUpdate payload, sends it over TCP and copies comm.ssidList into
        /// ssidList. For example, a scan of ["Home ", " ", "Office"] with originalSsid "Office"
        /// gives ["Office", "Home"]. The method returns false when the exchange failed or the list
        /// is null. In both cases the previous ssidList is kept, because Clear runs only after a
        /// non-null list arrives.
        /// </summary>
        private async Task<bool> GetSsidList()
        {
            WFEVS comm = new WFEVS();
            Byte[] ssidUpdateCmd = WFEVS.GetSendDataFromPayload(comm.CreatePayload((int)WFEVS.Type.ReqSsidUpdate));
            var result = await comm.CommTcp(sensroIpAddress, ssidUpdateCmd);
            if (result == true)
            {
                if (comm.ssidList != null)
                {
                    ssidList.Clear();
                    for (var i = 0; i < comm.ssidList.Length; i++)
                    {
                        if (comm.ssidList[i].Trim().Length > 0)
                        {
                            // AP名が一致していたら先頭に持ってくる
                            if (originalSsid.Equals(comm.ssidList[i].Trim()))
                            {
                                // Every entry equal to originalSsid is inserted at index 0, so
                                // that entry ends up first.
                                ssidList.Insert(0, comm.ssidList[i].Trim());
                            }
                            else
                            {
                                ssidList.Add(comm.ssidList[i].Trim());
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            // Reaches here as false only when the TCP exchange itself failed.
            return result;

        }

        private void OnComboBoxSelectedSsidChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs eventArgs)
        {
            // A stored password for the newly selected SSID fills the field and turns the store
            // switch on. Otherwise the field is cleared, the hint is shown and the switch is
            // turned off.
            var savedPassword = Uty.LoadSsidPassword((string)SsidComboBox.SelectedItem);
            if (savedPassword.Length > 0)
            {
                InputPasswordText.Text = savedPassword;
                SwitchPasswordStore.IsChecked = true;
            }
            else
            {
                InputPasswordText.Text = "";
                PasswordLayout.Hint = WiFiCO2Sensor.Resources.AppResources.STR_INPUT_PASSWORD;
                SwitchPasswordStore.IsChecked = false;

            }
        }

        /// <summary>
        /// Runs the steps in a fixed order: initialize the sensor, send the SSID and password, drop
        /// the phone's saved sensor network, wait for internet, store the password, then confirm
        /// registration before navigating away.
        /// </summary>
        private async void OnStartConnectButtonClicked(object sender, EventArgs args)
        {
            var comm = new WFEVS();
            IndicatorText.Text = WiFiCO2Sensor.Resources.AppResources.STR_CONNECTING;
            StartIndicator();

            IndicatorText.Text = WiFiCO2Sensor.Resources.AppResources.STR_CONNECTING_NETWORK;
            // 接続先のSSID
            String ssidToConnect = SsidComboBox.SelectedValue?.ToString().Trim();
            // パスワード
            string passwordToConnect = InputPasswordText.Text;
            try
            {
                // Any exception from here to the end is shown in the indicator text, then the
                // indicator stops and an error is shown.
                await WFEVS.InitializeAirmil2wSensor(macaddress, sensroIpAddress, certResponse);

                // APへの接続要求
                IndicatorText.Text = WiFiCO2Sensor.Resources.AppResources.STR_CONNECTING_NETWORK + "/" + ssidToConnect;
                Byte[] connectSsidCmd = WFEVS.SetSsidCmd(ssidToConnect, passwordToConnect, 1);
                // A failed send is retried once. The flow goes on whatever the second result is,
                // and the internet check below decides the outcome.
                if (!await comm.CommTcpSetSsid(sensroIpAddress, connectSsidCmd))
                {
                    this.ssidText.Text = "retry CommTcp";
                    await comm.CommTcpSetSsid(sensroIpAddress, connectSsidCmd);
                }

                // 端末がWFCO2用アクセスポイントからのネットワークを削除
                IndicatorText.Text = WiFiCO2Sensor.Resources.AppResources.STR_CONNECTING_NETWORK + "(1/3)";
                ctrlWifiConnection.removeNetworkInfo(macaddress);

                // 外部ネットワークに接続できたかを確認する
                int iLoop = 0;
                bool isSuccess = false;

                // Tries up to DETECT_SENSOR_RETRY_COUNT times. Success is any call of
                // IsInternetAccess that returns without throwing; its return value is not used.
                do
                {
                    IndicatorText.Text = WiFiCO2Sensor.Resources.AppResources.STR_CONNECTING_NETWORK + "(2/3)";
                    try
                    {
                        AWSHelper.IsInternetAccess();
                        isSuccess = true;
                        break;
                    }
                    catch (Exception)
                    {

                    }

                    ++iLoop;
                    await Task.Delay(2000);
                } while (iLoop < DETECT_SENSOR_RETRY_COUNT);

                // 接続できなければ、元に戻す処理を走らせるために初期化Commを送る
                if (!isSuccess)
                {
                    Byte[] setSsidCmd = WFEVS.SetSsidCmd("", "", 2);
                    await comm.CommTcp(sensroIpAddress, setSsidCmd);
                    // On this path the password is not stored and registration is never checked.
                    ctrlWifiConnection.DisconnectNetwork();

                    StopIndicator();
                    await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_ERR, WiFiCO2Sensor.Resources.AppResources.STR_UNEXPECTED_ERROR, WiFiCO2Sensor.Resources.AppResources.STR_OK);
                    (Application.Current as App).BackMainPage();
                    return;
                }

                IndicatorText.Text = WiFiCO2Sensor.Resources.AppResources.STR_CONNECTING_NETWORK + "(3/3)";

                await Task.Delay(1000);

                // The password is saved only after the internet check has passed.
                if (SwitchPasswordStore.IsChecked)
                {
                    Uty.StoreSsidPassword(ssidToConnect, passwordToConnect);
                }

                // 登録確認
                if (string.IsNullOrEmpty(await RegisteringSensor(macaddress, certResponse)))
                {
                    // An empty result means the sensor never reported a version, or posting its
                    // settings failed.
                    StopIndicator();
                    await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_ERR, WiFiCO2Sensor.Resources.AppResources.STR_ERR_CONNECTION_RETRY_AFTER_RESET, WiFiCO2Sensor.Resources.AppResources.STR_OK);
                    (Application.Current as App).BackMainPage();
                    return;
                }
                // The sensor list is reloaded before CurrentSensorId points at the new sensor.
                UserDataModel.GetInstance().GetSensors();
                // 現在接続しているセンサーのID
                UserDataModel.GetInstance().CurrentSensorId = certResponse.sensorId;

                StopIndicator();
                await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_SENSOR_CONNECTION_COMPLETE_TITLE, WiFiCO2Sensor.Resources.AppResources.STR_SENSOR_MOVE_TO_TOP, WiFiCO2Sensor.Resources.AppResources.STR_OK);
                (Application.Current as App).ReloadFlyoutPage();
                // SetMainPage is queued to the UI thread after the flyout page has been reloaded.
                Device.BeginInvokeOnMainThread(() => { (Application.Current as App).SetMainPage(); });
            }
            catch (Exception e)
            {
                // StopIndicator re-enables Connect and the page stays open, so the user can try
                // again.
                IndicatorText.Text = e.Message;
                StopIndicator();
                await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_ERR, WiFiCO2Sensor.Resources.AppResources.STR_UNEXPECTED_ERROR, WiFiCO2Sensor.Resources.AppResources.STR_OK);
            }


        }

        private void BackButton_Clicked(object sender, EventArgs e)
        {
            // Does the same as the hardware back press below.
            ctrlWifiConnection.DisconnectNetwork();

            // 元のページに戻る(ページ自体が遷移してきたものでなく、form経由で来たところまで)
            (Application.Current as App).BackMainPage();
        }

        // バックボタンを制御してメイン画面へ戻す
        protected override bool OnBackButtonPressed()
        {
            ctrlWifiConnection.DisconnectNetwork();

            // 元のページに戻る(ページ自体が遷移してきたものでなく、form経由で来たところまで)
            (Application.Current as App).BackMainPage();
            // Returning true marks the back press as handled, so the default navigation does not
            // also run.
            return true;
        }

        // センサーのファームウェアバージョンを取得する
        private string GetSensorVersion()
        {
            // Any exception from GetFwVersion becomes "", which RegisteringSensor treats as the
            // sensor not being online yet.
            string ret = "";
            try
            {
                ret = AWSHelper.API.GetFwVersion(certResponse.sensorId).version;
            }
            catch (Exception)
            {

            }
            return ret;
        }

        /// <summary>
        /// ロード中インジケータ＋ロード中画面表示の開始
        /// </summary>
        private void StartIndicator()
        {
            // frLayer is the loading overlay. The password entry is hidden while work runs.
            frLayer.IsVisible = true;
            Indicator.IsRunning = true;
            BackButton.IsEnabled = false;
            ConnectButton.IsEnabled = false;
            PasswordLayout.IsVisible = false;
        }

        /// <summary>
        /// ロード中インジケータ＋ロード中画面表示の終了
        /// </summary>
        private void StopIndicator()
        {
            Indicator.IsRunning = false;
            frLayer.IsVisible = false;
            BackButton.IsEnabled = true;
            ConnectButton.IsEnabled = true;
            PasswordLayout.IsVisible = true;
        }

        /// <summary>
        /// センサーをAWSに登録する
        /// </summary>
        private async Task<string> RegisteringSensor(string macaddress, GetCertResponse certResponse)
        {
            // Waits 7 s before each try. If the version first appears on the third try, about 21 s
            // pass and the indicator has shown counts 1, 2 and 3.
            string sensorVersion = "";
            int iLoop = 0;

            // ロード中
            do
            {
                await Task.Delay(7000);
                sensorVersion = GetSensorVersion();
                ++iLoop;
                IndicatorText.Text = string.Format(WiFiCO2Sensor.Resources.AppResources.STR_CONNECTION_CONFIRMATION, iLoop);
                if (sensorVersion != null && sensorVersion.Length > 0)
                {
                    break;
                }
            } while (iLoop < DETECT_SENSOR_RETRY_COUNT); // 制限回数を超えたら終わる

            // After the loop, a non-empty version means the sensor answered, and only then are its
            // settings posted. A failure inside PostSensorSettings returns an empty version, so the
            // caller sees the registration fail.
            if (!string.IsNullOrEmpty(sensorVersion))
            {
                try
                {
                    // Any exception here clears the version, and that includes Substring throwing
                    // on a MAC shorter than six characters. For a MAC "AABBCCDDEEFF" the name is
                    // STR_SENSOR + "(DDEEFF)".
                    AWSHelper.API.PostSensorSettings(new PostSensorSettingsRequest
                    {
                        certificateId = certResponse.certificateId,
                        mac = macaddress,
                        state = 1,
                        interval = 1,
                        times = 5,
                        name = WiFiCO2Sensor.Resources.AppResources.STR_SENSOR + "(" + macaddress.Substring(macaddress.Length - 6) + ")",
                        sensorId = certResponse.sensorId,
                        snsEndpointArn = Uty.LoadParam("SNS_ENDPOINT_ARN"),
                    });
                }
                catch (Exception)
                {
                    sensorVersion = "";
                }
            }


            return sensorVersion;
        }

        /// <summary>
        /// Locks the same controls that GetSsidListFromSensor locks. The scan is not awaited, so
        /// this handler returns while the scan is still running.
        /// </summary>
        private void ReScanButton_Clicked(object sender, EventArgs e)
        {
            reScanButton.IsEnabled = false;
            SsidComboBox.IsEnabled = false;
            BackButton.IsEnabled = false;
            ConnectButton.IsEnabled = false;

            GetSsidListFromSensor();
        }
    }
}
