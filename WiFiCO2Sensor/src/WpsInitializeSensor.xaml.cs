/*
 * Pairs a sensor, identified by MAC address, with the app. The constructor fetches a certificate
 * response and starts an async flow. That flow confirms the device over WPS, passes it the MAC,
 * the found IP address and the certificate response, posts its sensor settings to the backend, and
 * then polls until a firmware version can be read. Any failing step stops the activity indicator,
 * shows an alert and returns to the main page. On success it refreshes the sensor list, selects
 * the new sensor and reloads the flyout page before the main page is set.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.SimpleNotificationService;
using Amazon.SimpleNotificationService.Model;

namespace WiFiCO2Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WpsInitializeSensor : ContentPage
    {
        private string macAddress;
        /// <summary>
        /// Fetched once in the constructor and shared by every step: registration takes
        /// certificateId and sensorId from it, and the version polling and current-sensor selection
        /// take sensorId from it.
        /// </summary>
        DataClass.GetCertResponse certResponse;

        public WpsInitializeSensor(string _macaddress)
        {
            InitializeComponent();
            macAddress = _macaddress;

            // Must run before initSensor, which reads this response for every step; the call is
            // not awaited, so the constructor returns while pairing continues.
            certResponse = AWSHelper.API.GetCert(macAddress);
            // ペアリングフロー開始
            initSensor(macAddress, certResponse);
        }

        protected override bool OnBackButtonPressed()
        {
            // モーダルを閉じる
            Navigation.PopModalAsync();
            // Returning true stops the default back handling; the pop is not awaited, and the
            // pairing flow is not cancelled by it.
            return true;
        }

        /// <summary>
        /// WPSで除菌脱臭機を起動し、IPアドレスが見つかったら、
        /// WFEVS.InitializeAirmil2wSensor関数へMACアドレスとIPアドレスを渡す
        /// </summary>
        private async void initSensor(string macAddress, DataClass.GetCertResponse certResponse)
        {
            message.Text = WiFiCO2Sensor.Resources.AppResources.STR_WPS_SEARCH_SENSOR;
            WFEVS wfevs = new WFEVS();

            startIndicator();

            // 除菌脱臭機の起動確認
            if (await wfevs.ConfirmConnection(macAddress) == false)
            {
                // 起動できなかった時、エラーページ表示
                stopIndicator();
                await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.ERROR_STRING,
                    WiFiCO2Sensor.Resources.AppResources.STR_WPS_ERROR, WiFiCO2Sensor.Resources.AppResources.STR_OK);
                // 初期画面に移行する
                (Application.Current as App).SetMainPage();
                return;
            }

            // 除菌脱臭機からIPアドレスを受信
            message.Text = WiFiCO2Sensor.Resources.AppResources.STR_WPS_TRANPORT_SENSOR;
            // A false result ends the flow with the reset-and-retry alert before any settings are
            // registered.
            if (!await WFEVS.InitializeAirmil2wSensor(macAddress, wfevs.foundSensorIpAddress, certResponse))
            {   // 除菌脱臭機からIPアドレスの受信に失敗した場合はエラーページ遷移
                stopIndicator();
                await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_ERR,
                    WiFiCO2Sensor.Resources.AppResources.STR_ERR_CONNECTION_RETRY_AFTER_RESET, WiFiCO2Sensor.Resources.AppResources.STR_OK);
                // 初期画面に移行する
                (Application.Current as App).SetMainPage();
                return;
            }

            //sensor update
            message.Text = WiFiCO2Sensor.Resources.AppResources.STR_WPS_INITIALIZE_SENSOR;
            // registerSensor returns false both when the API reports failure and when any
            // exception is thrown while building or sending the request.
            if (registerSensor(macAddress, certResponse))
            {
                string sensorVersion = "";
                int iLoop = 0;
                // Waits before each check, so the first version read happens after 7 seconds; with
                // 10 attempts, the device gets about 70 seconds before the flow gives up.
                do
                {
                    await Task.Delay(7000); /* 処理向こう側待ち（ちゃんとでーたがななめにはいる状態をまってるかんじ*/
                    sensorVersion = GetSensorVersion(certResponse); /* センサデバイス側の版番号取れる状態待ち*/
                    iLoop++;
                    // GetSensorVersion yields an empty string on a null response or an exception,
                    // so only a non-empty version counts as ready.
                    if (sensorVersion != null && sensorVersion.Length != 0)
                    {
                        break;
                    }
                } while (iLoop < 10);
                

                // Reached with an empty value when all 10 attempts passed without a version.
                if (string.IsNullOrEmpty(sensorVersion))
                {
                    stopIndicator();
                    await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_ERR,
                    WiFiCO2Sensor.Resources.AppResources.STR_ERR_CONNECTION_RETRY_AFTER_RESET, WiFiCO2Sensor.Resources.AppResources.STR_OK);
                    // 初期画面に移行する
                    (Application.Current as App).SetMainPage();
                    return;
                }

                UserDataModel.GetInstance().GetSensors();
                // Set after GetSensors is called, so the new sensor id is selected once the list
                // has been requested.
                UserDataModel.GetInstance().CurrentSensorId = certResponse.sensorId;
                stopIndicator();

                await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_SENSOR_CONNECTION_COMPLETE_TITLE,
                    WiFiCO2Sensor.Resources.AppResources.STR_SENSOR_MOVE_TO_TOP, WiFiCO2Sensor.Resources.AppResources.STR_OK);

                (Application.Current as App).ReloadFlyoutPage();

                // SetMainPage is posted to the main thread and runs after ReloadFlyoutPage.
                Device.BeginInvokeOnMainThread(() =>
                {
                    (Application.Current as App).SetMainPage();
                });
            }
            else
            {   // MACアドレスの転送に失敗した場合はエラーページ遷移
                stopIndicator();
                await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_ERR,
                    WiFiCO2Sensor.Resources.AppResources.STR_ERR_CONNECTION_RETRY_AFTER_RESET, WiFiCO2Sensor.Resources.AppResources.STR_OK);
                // 初期画面に移行する
                (Application.Current as App).SetMainPage();
                return;
            }
        }

        private void startIndicator()
        {
            Indicator.IsRunning = true;
        }
        private void stopIndicator()
        {
            Indicator.IsRunning = false;
        }

        private bool registerSensor(string macaddress, DataClass.GetCertResponse certResponse)
        {
            bool result = false;
            try
            {
                // The name uses the last six MAC characters: "AABBCCDDEEFF" gives STR_SENSOR +
                // "(DDEEFF)". A MAC shorter than six characters makes Substring throw, which is
                // caught, so the method returns false.
                var req = new DataClass.PostSensorSettingsRequest
                {
                    certificateId = certResponse.certificateId,
                    mac = macaddress,
                    state = 1,
                    interval = 1,
                    times = 5,
                    name = WiFiCO2Sensor.Resources.AppResources.STR_SENSOR + "(" + macaddress.Substring(macaddress.Length - 6) + ")",
                    sensorId = certResponse.sensorId,
                    snsEndpointArn = Uty.LoadParam("SNS_ENDPOINT_ARN"),  //  push通知のendpointARN
                };

                if (AWSHelper.API.PostSensorSettings(req).IsSuccess)
                {
                    result = true;
                }
            }
            catch(Exception e)
            {
            }

            return result;
        }

        /// <summary>
        /// センサデバイスの版番号を取得します
        /// </summary>
        /// <param name="certResponse">証明書</param>
        /// <returns>センサデバイスの版番号</returns>
        private string GetSensorVersion(DataClass.GetCertResponse certResponse)
        {
            // Starts as an empty string, so every early exit and every caught exception reports
            // "not ready" to the polling loop rather than null.
            string version = "";

            if (certResponse == null)
            {
                return version;
            }

            try
            {
                // センサデバイスの版番号を取得
                version = AWSHelper.API.GetFwVersion(certResponse.sensorId).version;
            }
            catch (Exception e)
            {
            }

            return version;
        }
    }
}
