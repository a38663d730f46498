/*
 * Lets the user pick a sensor by scanning or typing its 12-character MAC address, then either
 * hands off to WPS setup or joins the sensor's own Wi-Fi access point. In AP mode, ConnectToSensor
 * fetches a certificate for the MAC, saves the current SSID and switches to the access point named
 * from the MAC. It then polls the SSID until the join shows, confirms the sensor and replaces the
 * main page with ConnectRouterPage. The connectivity event handler writes the network state that
 * this polling reads. Permission checks started by the constructor pop the page when location or
 * camera access is refused. Separate UDP methods broadcast on one port and, on a background
 * thread, collect sensor MAC and IP replies into two static arrays; UdpInit must run before the
 * send, start, stop and end methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using WiFiCO2Sensor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;


namespace WiFiCO2Sensor
{
    public partial class QrCodePage : ContentPage
    {
        /// <summary>
        /// Shared with the receive thread: UdpInit resets it to one empty-string slot, and
        /// UdpReceive fills or grows it with 12-character hex MAC addresses parsed from replies.
        /// </summary>
        public static string[] macAddressArray = new string[1];
        public static IPAddress[] sensorIpAddressArray = new IPAddress[1];
        static IPAddress foundSensorIpAddress;
        const int MAX_DETECT_SENSOR_RETRY_COUNT = 30;
        /// <summary>
        /// Upper bound on the one-second SSID polls in ConnectToSensor, so the wait for the join
        /// lasts about 50 seconds at most.
        /// </summary>
        const int MAX_GET_SSID_RETRY_COUNT = 50;
        private string macAddress = "";
        /// <summary>
        /// SSID in use before switching to the sensor, with quotes trimmed; it is passed to
        /// ConnectRouterPage.
        /// </summary>
        private string originalSsid = "";
        /// <summary>
        /// Set by the caller; after a scan it picks between the AP join in ConnectToSensor and the
        /// WPS page, and any other value does nothing once the scanner closes.
        /// </summary>
        private WFEVS.CONNECTION_MODE cMode = WFEVS.CONNECTION_MODE.CONNECT_BY_UNKNOWN;
        private IChangeApService ctrlWifiConnection;
        /// <summary>
        /// Written by the connectivity handler and read by the SSID poll in ConnectToSensor, which
        /// on platforms other than Android waits for Internet or Local here.
        /// </summary>
        private Xamarin.Essentials.NetworkAccess currentNetworkAccess;
        DataClass.GetCertResponse certResponse;

        /// <summary>
        /// Counts connectivity changes without Internet access; on iOS the first such change
        /// returns before the service lookup.
        /// </summary>
        int networkChangeCount;

        public QrCodePage(WFEVS.CONNECTION_MODE _cMode)
        {
            InitializeComponent();

            this.cMode = _cMode;

            InputMacAddress.Text = "";
            Xamarin.Essentials.Connectivity.ConnectivityChanged += OnNetworkConnectivityChanged;
            // CheckPermission is not awaited, so the page finishes building while the dialogs and
            // location check run; a refusal later pops the modal page.
            CheckPermission();
            resizeImage();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // 表示中だけネットワークの変化を受ける(二重に登録しないよう一度外す)
            Xamarin.Essentials.Connectivity.ConnectivityChanged -= OnNetworkConnectivityChanged;
            Xamarin.Essentials.Connectivity.ConnectivityChanged += OnNetworkConnectivityChanged;
        }

        protected override void OnDisappearing()
        {
            Xamarin.Essentials.Connectivity.ConnectivityChanged -= OnNetworkConnectivityChanged;
            base.OnDisappearing();
        }

        /// <summary>
        /// Registered in the constructor and again each time the page appears, and removed when
        /// the page is left.
        /// </summary>
        private void OnNetworkConnectivityChanged(Object sender, Xamarin.Essentials.ConnectivityChangedEventArgs args)
        {
            IEnumerable<Xamarin.Essentials.ConnectionProfile> profiles;
            // The access level is stored before any early return, so the SSID poll in
            // ConnectToSensor always sees the latest value.
            currentNetworkAccess = args.NetworkAccess;
            profiles = args.ConnectionProfiles;

            if(currentNetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
            {
                IndicatorText.Text = AppResources.STR_SENSOR_CONNECTION_ESTABLISHING;
                networkChangeCount++;
                // On iOS the first change without Internet returns before the service is fetched;
                // later ones, and any change with Internet, fall through.
                if(Xamarin.Forms.Device.RuntimePlatform == Device.iOS && networkChangeCount < 2)
                {
                    return;
                }
            }
            ctrlWifiConnection = DependencyService.Get<IChangeApService>();
        }

        void OnEntryTapped(Object s, EventArgs e)
        {
            ShiftPageUp();
        }

        void ShiftPageUp()
        {
            var property = TranslationYProperty;
        }

        /// <summary>
        /// Pushes a ZXing scanner inside a modal navigation page with a Cancel toolbar item; a
        /// valid scan fills the MAC entry, closes the scanner and continues according to cMode.
        /// </summary>
        private async void OnQrButtonClicked(object sender, EventArgs args)
        {
            var scanPage = new ZXingScannerPage()
            {
                Title = AppResources.STR_READ_QR_CODE_BUTTON,
            };
            scanPage.Opacity = 0;
            scanPage.BackgroundColor = Color.Black;
            scanPage.Opacity = 1;

            if(scanPage.IsScanning == false || scanPage.IsEnabled == false)
            {
                scanPage.IsEnabled = true;

                scanPage.IsScanning = true;

            }

            scanPage.OnScanResult += (result) =>
            {
                // Scanning pauses while the result is checked and resumes for any code whose text
                // is not exactly 12 characters, so a 17-character colon-separated address keeps
                // the scanner running.
                scanPage.IsScanning = false;
                //フォーマットのチェック
                if (result.Text.Length != 12)
                {
                    scanPage.IsScanning = true;
                    return;
                }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The "MAC: " prefix written here is stripped again by ConnectToSensor, which
                    // reads the MAC back from this entry.
                    InputMacAddress.Text = "MAC: " + result.Text;
                    await Navigation.PopModalAsync();

                    if (cMode == WFEVS.CONNECTION_MODE.CONNECT_BY_AP_MODE)
                    {
                        bool res = await DisplayAlert(AppResources.STR_CONNECT_TO_SENSOR, AppResources.STR_CONNECT_SENSOR_MACADDRESS1 + result.Text.ToLower() + AppResources.STR_CONNECT_SENSOR_MACADDRESS2, AppResources.STR_YES, AppResources.STR_NO);
                        if (res)
                        {
                            StartIndicator();
                            // Not awaited: ConnectToSensor returns at its first await and reports
                            // its own errors through dialogs.
                            ConnectToSensor();                          
                        }
                    }
                    else if (cMode == WFEVS.CONNECTION_MODE.CONNECT_BY_WPS_MODE)
                    {
                        // WPS mode replaces the whole main page with the WPS setup page and passes
                        // it the lowercased MAC.
                        Application.Current.MainPage = new WpsInitializeSensor(result.Text.ToLower());
                    }
                });
            };

            var cancelbtn = new Xamarin.Forms.ToolbarItem
            {
                Text = AppResources.STR_CANCEL,
            };
            cancelbtn.Clicked += (s, e) =>
            {
                      // Cancel stops scanning and then pops the modal scanner page from the main
                      // thread.
                      scanPage.IsScanning = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopModalAsync();
                });
            };

            var navpage = new NavigationPage(scanPage);
            navpage.ToolbarItems.Add(cancelbtn);
            navpage.BarBackgroundColor = Color.FromRgb(0, 154, 210);
            navpage.BarTextColor = Color.White;

            await Navigation.PushModalAsync(navpage);
        }


        async void ConnectToSensor()
        {
            // Accepts a scanned value carrying the "MAC: " prefix or typed text, lowercased; only
            // a 12-character result goes on, and anything else asks the user to enter the address.
            string macAddr = InputMacAddress.Text.Replace("MAC: ", "").ToLower();
            if (macAddr?.Length == 12)
            {
                // The certificate is fetched synchronously before any Wi-Fi change, so a failed
                // lookup leaves the phone on its current network.
                certResponse = AWSHelper.API.GetCert(macAddr);

                // A missing or empty certificateId goes to the error branch.
                if (!string.IsNullOrEmpty(certResponse.certificateId))
                {
                    macAddress = macAddr;

                    ctrlWifiConnection = DependencyService.Get<IChangeApService>();
                    char[] trimChar = { '"' };
                    // Double quotes are trimmed from both ends of the saved SSID before the phone
                    // is moved to the sensor.
                    originalSsid = ctrlWifiConnection.GetSSID();
                    originalSsid = originalSsid.Trim(trimChar);
                    int len = macAddress.Length;
                    // The access point name uses the last six characters of the MAC, e.g.
                    // a1b2c3d4e5f6 gives WFCO2_d4e5f6; it is joined below with an empty password.
                    var apName = "WFCO2_" + macAddress.Substring(len - 6);
                    try
                    {
                        // One retry is made; if both attempts report failure, the user sees an
                        // error and the modal page is popped without calling StopIndicator.
                        if (!(await ctrlWifiConnection.ChangeWifiRouterAsync(apName, "")))
                        {//リトライ
                            if (!(await ctrlWifiConnection.ChangeWifiRouterAsync(apName, "")))
                            {
                                await DispErrorGoTop();
                                return;
                            }
                        }

                        string ch_ssid = "";
                        int iloopCount = 0;
                        do
                        {
                            await Task.Delay(1000);
                            ch_ssid = ctrlWifiConnection.GetSSID();
                            iloopCount++;
                            // The poll ends early once an SSID is reported: on Android any
                            // non-empty SSID is enough, elsewhere the connectivity handler must
                            // also have recorded Internet or Local access; otherwise it stops
                            // after MAX_GET_SSID_RETRY_COUNT tries.
                            if ((ch_ssid.Length > 0 && Device.RuntimePlatform == Device.Android) || (ch_ssid.Length > 0 && (currentNetworkAccess == Xamarin.Essentials.NetworkAccess.Internet || currentNetworkAccess == Xamarin.Essentials.NetworkAccess.Local)))
                            {
                                break;
                            }
                        }
                        while (iloopCount < MAX_GET_SSID_RETRY_COUNT);

                        // An SSID that stayed empty through every poll is reported together with
                        // the location permission message.
                        if(ch_ssid == null || ch_ssid == "")
                        {
                            await DisplayAlert(AppResources.ERROR_STRING, AppResources.STR_ERR_GET_SSID + AppResources.STR_ERR_LOCATION_PERMISSION, AppResources.STR_OK);
                        }
                        else if (ch_ssid.Contains("WFCO2_"))
                        {
                            // Any SSID containing the WFCO2_ prefix counts as joined; the sensor
                            // is then confirmed over that link before moving on.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                IndicatorText.Text = AppResources.STR_GET_SENSOR_INFO;
                            });
                            var ctrlWfevs = new WFEVS();
                            await ctrlWfevs.ConfirmConnection(macAddress);


                            Device.BeginInvokeOnMainThread(() =>
                            {
                                StopIndicator();

                            });
                            IPAddress addr = IPAddress.Parse(Environment.GetEnvironmentVariable("SENSOR_AP_ADDRESS") ?? "192.168.10.1");
                            // ConnectRouterPage becomes the new main page and receives the MAC,
                            // sensor address, certificate response and the SSID to return to.
                            Application.Current.MainPage = new ConnectRouterPage(macAddress, addr, certResponse, originalSsid);
                        }
                        else
                        {
                            // センサーのアクセスポイント以外のネットワークにつながっている
                            await DisplayAlert(AppResources.STR_ERR, AppResources.STR_SENSOR_CONNECT_SENSOR_ERROR, AppResources.STR_OK);
                        }
                    }
                    catch (Exception ce)
                    {//通信エラー 
                        // Any exception from switching, polling, confirming or address parsing
                        // ends here, and the phone stays on whatever network it reached.
                        await DisplayAlert(AppResources.STR_ERR, AppResources.STR_UNEXPECTED_ERROR, AppResources.STR_OK);
                    }
                }
                else
                {
                    await DisplayAlert(AppResources.STR_ERR, AppResources.INVALID_NETWORK_RESTART, AppResources.STR_OK);

                }
            }
            else
            {
                await DisplayAlert(AppResources.STR_ERR, AppResources.STR_ENTER_MACADDRESS_ALPHABET, AppResources.STR_OK);
            }
            // This runs on every path but a failed join, which leaves the page, so the overlay is
            // hidden and the buttons are enabled again even after an error.
            StopIndicator();

        }

        void OnNextButtonClicked(object sender, EventArgs args)
        {
            // Unlike the scan path, this runs ConnectToSensor with no confirmation dialog and no
            // StartIndicator.
            ConnectToSensor();
        }

        void BackButton_Clicked(object sender, EventArgs e)
        {
            // The pop is not awaited, so the handler returns at once.
            Navigation.PopModalAsync();
        }
        protected override bool OnBackButtonPressed()
        {

            Navigation.PopModalAsync();
            // Returning true marks the back press as handled, so only the modal pop above takes
            // effect.
            return true;


        }



        //=======================================
        // 指定されたポートでUDP通信用のインスタンスを生成
        //=======================================

        public byte[] rcvMsg;
        static Thread rcvThread;

        /// <summary>
        /// Sensors are addressed by broadcast on this port, and their replies are read on
        /// PORT_UDP_RECEIVE.
        /// </summary>
        const int PORT_UDP_SEND = 50201;
        const int PORT_UDP_RECEIVE = 50202;
        static UdpClient udpForSend;
        static UdpClient udpForReceive;

        /// <summary>
        /// Creates the sockets and thread that UdpSend and the start, stop and end methods use; the
        /// thread is only created here and is started by UdpStart_receive.
        /// </summary>
        public bool UdpInit()
        {
            try
            {
                // The arrays are reset to one slot holding the "empty" sentinel, which UdpReceive
                // tests to tell the first reply from later ones.
                macAddressArray = new string[] { "" };
                sensorIpAddressArray = new IPAddress[] { IPAddress.Parse("0.0.0.0") };
                // The send socket binds to the same port it broadcasts to. Binding fails if the
                // port is already taken, and then the send socket is closed and false is returned.
                udpForSend = new UdpClient(PORT_UDP_SEND);
                udpForSend.EnableBroadcast = true;
                // If binding the receive port fails, the catch closes the send socket so a later
                // UdpInit can bind it again.
                udpForReceive = new UdpClient(PORT_UDP_RECEIVE);
                rcvThread = new Thread(new ThreadStart(UdpReceive));
                return true;
            }
            catch
            {
                udpForSend?.Close();
                return false;
            }
        }

        //=======================================
        // UDPブロードキャストでメッセージを送信
        //=======================================
        public void UdpSend(Byte[] sendBytes)
        {
            try
            {
                // 送信先の指定
                IPEndPoint ipEnd = new IPEndPoint(IPAddress.Broadcast, PORT_UDP_SEND);
                //メッセージの送信
                udpForSend.Send(sendBytes, sendBytes.Length, ipEnd);
            }
            catch (Exception e)
            {
                // Send errors are swallowed, including a call before UdpInit while udpForSend is
                // still null.
                string str = e.Message;

            }
        }

        //=======================================
        // UDPメッセージを受信するスレッドメソッド
        //=======================================
        public void UdpReceive()
        {
            // Receive fills this with the sender of each datagram, and its address is what gets
            // recorded for matching replies.
            IPEndPoint remoteEP = null;

            for (; ; )
            {
                try
                {
                    // Blocks until a datagram arrives; closing udpForReceive makes it throw, which
                    // ends the thread through the catch.
                    Byte[] rcvBytes = udpForReceive.Receive(ref remoteEP);

                    // Every datagram, matching or not, is published to rcvMsg by an atomic swap so
                    // other threads see a whole array.
                    Interlocked.Exchange(ref rcvMsg, rcvBytes);

                    if (rcvBytes != null)
                    {
                        // Byte 3 holds the command code, and only replies to the MAC and Wi-Fi
                        // information command are recorded; a datagram shorter than 4 bytes throws
                        // and ends the thread.
                        if (rcvBytes[3].Equals(WFEVS.CMD_GET_MAC_ADDRESS_WIFI_INFORMATION))
                        {
                            if (sensorIpAddressArray.Length == 1 && sensorIpAddressArray[0].Equals(IPAddress.Parse("0.0.0.0")))
                            {
                                Interlocked.Exchange(ref sensorIpAddressArray[0], remoteEP.Address);
                            }
                            else
                            {
                                Array.Resize(ref sensorIpAddressArray, sensorIpAddressArray.Length + 1);
                                Interlocked.Exchange(ref sensorIpAddressArray[sensorIpAddressArray.Length - 1], remoteEP.Address);
                            }

                            // With the arrays as UdpInit leaves them, the first matching reply
                            // fills the single MAC slot and ends the loop, so the thread records
                            // one sensor and exits; the growing branch runs only if the slot was
                            // already filled.
                            if (macAddressArray.Length == 1 && macAddressArray[0].Length == 0)
                            {
                                Interlocked.Exchange(ref macAddressArray[0], ConvertMacAddress(rcvBytes));
                                break;
                            }
                            else
                            {
                                Array.Resize(ref macAddressArray, macAddressArray.Length + 1);
                                Interlocked.Exchange(ref macAddressArray[macAddressArray.Length - 1], ConvertMacAddress(rcvBytes));
                            }
                        }

                    }

                }
                catch (Exception e)
                {
                    //本来ならSocketが閉じられた場合に通知を受ける必要があるが
                    string s = e.Message;
                    return;
                }
            }
        }


        /// <summary>
        /// Reads the six bytes at offsets 5 to 10 and writes each as two lowercase hex digits, so
        /// 0xA4 0x0B … gives a 12-character string starting a40b; a reply shorter than 11 bytes
        /// makes Array.Copy throw.
        /// </summary>
        private string ConvertMacAddress(Byte[] rcvBytes)
        {
            string strMacAddress = "";
            Byte[] destination = new Byte[6];

            Array.Copy(rcvBytes, 5, destination, 0, destination.Length);

            for (int i = 0; i < destination.Length; ++i)
            {
                Console.Write("{0}", destination[i].ToString("x2"));
                strMacAddress += destination[i].ToString("x2");
            }
            return strMacAddress;
        }



        //=======================================
        // UDP通信を受信スレッド開始
        //=======================================
        public void UdpStart_receive()
        {
            // Start throws if UdpInit has not run or the thread was already started, and the error
            // is ignored; a Thread cannot be restarted, so each new receive needs a fresh UdpInit.
            try
            {
                //受信スレッドの開始
                rcvThread.Start();
            }
            catch
            {
                return;
            }
        }

        //=======================================
        // UDP通信を受信スレッド停止
        //=======================================
        public void UdpStop_receive()
        {
            // Leaves udpForSend open; UdpEnd closes both sockets.
            try
            {
                //受信スレッドを終了
                // 受信待ちはInterruptでは戻らないので、ソケットを閉じて戻す
                udpForReceive.Close();
                rcvThread.Interrupt();
            }
            catch
            {
                return;
            }
        }

        //=======================================
        // UDP通信の終了処理
        //=======================================
        public void UdpEnd()
        {
            // Closes both sockets and then aborts the thread; if udpForReceive is null, the catch
            // returns before udpForSend is closed.
            try
            {
                udpForReceive.Close();
                udpForSend.Close();
                rcvThread.Abort();
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Shows the busy overlay and locks the back button, QR button and MAC entry; StopIndicator
        /// undoes each of these.
        /// </summary>
        private void StartIndicator()
        {
            frLayer.IsVisible = true;
            Indicator.IsRunning = true;
            BackButton.IsEnabled = false;
            QrReadButton.IsEnabled = false;
            InputMacAddress.IsEnabled = false;
        }
        private void StopIndicator()
        {
            Indicator.IsRunning = false;
            frLayer.IsVisible = false;
            BackButton.IsEnabled = true;
            QrReadButton.IsEnabled = true;
            InputMacAddress.IsEnabled = true;
        }

        /// <summary>
        /// Used when the Wi-Fi switch fails twice: it reports the error and leaves this modal page.
        /// </summary>
        private async Task DispErrorGoTop()
        {
            await DisplayAlert(AppResources.STR_ERR, AppResources.STR_UNEXPECTED_ERROR, AppResources.STR_OK);
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Checks location, then camera permission, then asks for one location fix. Only a Denied
        /// status triggers a request, and any refusal, disabled location service or error shows an
        /// alert, pops the page and returns false.
        /// </summary>
        async Task<bool> CheckPermission()
        {

            try
            {
                var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                if (status == Xamarin.Essentials.PermissionStatus.Denied)
                {

                    // On iOS a denied permission is not requested again; the user is told and the
                    // page closes.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await DisplayAlert(AppResources.ERROR_STRING, AppResources.STR_ERR_LOCATION_OFF, AppResources.STR_OK);
                        await Navigation.PopModalAsync();
                        return false;
                    }
                    status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();

                    if (status == Xamarin.Essentials.PermissionStatus.Denied)
                    {
                        await DisplayAlert(AppResources.ERROR_STRING, AppResources.STR_ERR_LOCATION_OFF, AppResources.STR_OK);
                        await Navigation.PopModalAsync();
                        return false;
                    }
                }

                status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
                if (status == Xamarin.Essentials.PermissionStatus.Denied)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await DisplayAlert(AppResources.ERROR_STRING, AppResources.STR_ERR_ACCESS_CAMERA, AppResources.STR_OK);
                        await Navigation.PopModalAsync();
                        return false;
                    }
                    status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
                    if (status == Xamarin.Essentials.PermissionStatus.Denied)
                    {
                        // This failure path sends its alert and pop to the main thread, unlike the
                        // location case above.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert(AppResources.ERROR_STRING, AppResources.STR_ERR_ACCESS_CAMERA, AppResources.STR_OK);
                            await Navigation.PopModalAsync();
                        });
                        return false;
                    }
                }

                try
                {
                    // The fix itself is discarded; the call only serves to hit
                    // FeatureNotEnabledException below when location services are off.
                    var currentLocation = await Xamarin.Essentials.Geolocation.GetLocationAsync(new Xamarin.Essentials.GeolocationRequest(Xamarin.Essentials.GeolocationAccuracy.Medium));

                }
                catch (Xamarin.Essentials.FeatureNotEnabledException fneEx)
                {
                    Device.BeginInvokeOnMainThread(async () => {
                        await DisplayAlert(AppResources.ERROR_STRING, AppResources.STR_ERR_LOCATION_OFF, AppResources.STR_OK);
                        await Navigation.PopModalAsync();
                    });
                    return false;
                }
                catch (Exception ex)
                {
                    Device.BeginInvokeOnMainThread(async () => {
                        await DisplayAlert(AppResources.ERROR_STRING, AppResources.STR_ERR_PERMISSION_OFF, AppResources.STR_OK);
                        await Navigation.PopModalAsync();
                    });
                    return false;
                }

            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert(AppResources.ERROR_STRING, AppResources.STR_ERR_PERMISSION_OFF, AppResources.STR_OK);
                    await Navigation.PopModalAsync();
                });
                return false;
            }
            return true;


        }

        void resizeImage()
        {
            var orient = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Orientation;
            // Tablets get a fixed QR image width of 256, and other idioms keep the width from
            // XAML.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                qrimage.WidthRequest = 256;
            }
        }
    }
}
