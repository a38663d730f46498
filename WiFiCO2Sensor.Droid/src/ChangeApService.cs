/*
 * Connects the phone to a Wi-Fi access point given by SSID and passphrase, binds the whole process
 * to that network so traffic goes through it, and later undoes the binding. ChangeWifiRouterAsync
 * picks one of two paths by API level: below 29 it adds or enables a WifiConfiguration and watches
 * the default network; from 29 on it issues a NetworkRequest with a WifiNetworkSpecifier. Each
 * call stores a new AppNetworkCallback in the callback field. The system writes the outcome into
 * that callback's cType, and the async method polls cType once a second. removeNetworkInfo, and
 * DisconnectNetwork on API 29+, unregister that stored callback, so they rely on
 * ChangeWifiRouterAsync having run first.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Runtime;
using Android.Net;
using Android.Net.Wifi;
using Android.Content;
using Android.OS;
using Xamarin.Essentials;
using WiFiCO2Sensor;
using WiFiCO2Sensor.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(ChangeApService))]
namespace WiFiCO2Sensor.Droid
{
    /// <summary>
    /// Wi-FiのSSIDを切り替えるサービス
    /// </summary>
    public class ChangeApService : IChangeApService
    {
        /// <summary>
        /// Number of one-second polls on the below-29 path: 60 × 1000 ms gives the target network
        /// about one minute to become the default before the method returns false.
        /// </summary>
        private const int MAX_CONNECTION_WAIT_COUNT = 60;

        /// <summary>
        /// The system calls OnAvailable or OnUnavailable on this object, and the polling loops in
        /// ChangeWifiRouterAsync read the cType those methods write.
        /// </summary>
        private class AppNetworkCallback : ConnectivityManager.NetworkCallback
        {
            /// <summary>
            /// Holds the outcome seen by the polling loops; it keeps its initial value until
            /// OnAvailable or OnUnavailable writes it.
            /// </summary>
            public CONNECTION_TYPE cType;
            /// <summary>
            /// RequestNetworkで要求したネットワークのコールバックか。要求して得たネットワークは指定したSSIDのもの
            /// </summary>
            public bool requested;

            public override void OnAvailable(Network network)
            {
                base.OnAvailable(network);
                ConnectivityManager manager = Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService) as ConnectivityManager;

                //接続したネットワークがWi-FiルーターかWi-Fiセンサーか
                var wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                // A requested network, or a network whose SSID contains the sensor prefix, gets the
                // process bound to it, whatever SSID Android 10+ reports for it. Any other network
                // clears the binding and leaves cType unchanged.
                if (requested || wifiManager.ConnectionInfo.SSID.Contains("WFCO2_"))
                {
                    //通信はWi-Fiセンサー経由で行う
                    manager.BindProcessToNetwork(network);
                    // Only this branch reports success, so on the default-callback path a network
                    // without the prefix leaves the loop waiting.
                    cType = CONNECTION_TYPE.CONNECTION_SUCCESS;
                }
                else
                {
                    // Clears the binding when another network becomes available, so the process
                    // stops routing through the earlier network; cType keeps any success already
                    // recorded.
                    manager.BindProcessToNetwork(null);
                }
                return;
            }

            public override void OnUnavailable()
            {
                base.OnUnavailable();

                // This is the failure the API 29+ loop breaks on, after which the method returns
                // false.
                cType = CONNECTION_TYPE.CONNECTION_FAILUER;
                return;
            }

            /// <summary>
            /// These three overrides only forward to the base, so a weakening or lost network
            /// changes neither cType nor the process binding.
            /// </summary>
            public override void OnCapabilitiesChanged(Network network, NetworkCapabilities networkCapabilities)
            {
                base.OnCapabilitiesChanged(network, networkCapabilities);
            }

            public override void OnLosing(Network network, int maxMsToLive)
            {
                base.OnLosing(network, maxMsToLive);
            }

            public override void OnLost(Network network)
            {
                base.OnLost(network);
            }
        }

        AppNetworkCallback callback;
        int neworkId;

        /// <summary>
        /// Wi-FiのSSIDを切り替える
        /// </summary>
        /// <param name="ssidName">切り替えるSSID</param>
        /// <param name="pass">切り替えるSSIDのパスフレーズ</param>
        /// <returns>true:切り替え成功 / false:切り替え失敗</returns>
        [Obsolete]
        public async Task<bool> ChangeWifiRouterAsync(string ssidName, string pass)
        {
            bool bRet = false;

            ConnectivityManager manager = Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService) as ConnectivityManager;
            if ((int)Build.VERSION.SdkInt < 29) //Android ver10以下
            {
                // ConnectivityManager#requestNetworkせずに、WiFiネットワークを指定して
                // Android端末のソケットを作成すると、セルラー網経由で通信してしまうため
                // ここで予めConnectivityManagerに登録しておく
                callback = new AppNetworkCallback();
                // Registered as the default-network callback with requested left false, so
                // OnAvailable reports success only once the new default network's SSID contains
                // the sensor prefix.
                manager.RegisterDefaultNetworkCallback(callback);
                var wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);

                WifiConfiguration wc = new WifiConfiguration();
                // An SSID abc becomes "abc" with the quotes included; the search of saved entries
                // below compares in this same quoted form.
                wc.Ssid = "\"" + ssidName + "\""; // \"で囲まないと16進数とみなされるとのこと
                // A null or empty passphrase configures an open network with no key management;
                // otherwise WPA-PSK is used with the quoted passphrase.
                if (string.IsNullOrEmpty(pass))
                {
                    wc.AllowedKeyManagement.Set((int)KeyManagementType.None); // WPA or WPA2 -> Nonw    WEP
                }
                else
                {
                    // パスフレーズも\"で囲む
                    wc.PreSharedKey = "\"" + pass + "\"";
                    wc.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
                }
                wc.AllowedProtocols.Set((int)ProtocolType.Rsn); // WPA2  RSN Robust Security Network
                wc.AllowedAuthAlgorithms.Clear();
                wc.AllowedPairwiseCiphers.Set((int)PairwiseCipherType.Ccmp); // CCMP AES Counter Cipher Mode
                wc.AllowedGroupCiphers.Set((int)GroupCipherType.Ccmp);  // WPA    WEP40 WEP104  RSN -> TKIP CCMP
                wc.AllowedGroupCiphers.Set((int)GroupCipherType.Tkip); // Android 6.xの場合はこちらの方が良いかも
                // AddNetwork returns -1 when the configuration cannot be added. Then the saved
                // entry with this SSID is enabled instead.
                var ret = wifiManager.AddNetwork(wc);
                if (ret != -1)
                {
                    // The new id is kept in neworkId, and passing true to EnableNetwork asks the
                    // system to connect to that entry.
                    neworkId = ret;
                    wifiManager.EnableNetwork(ret, true);
                }
                else // 既に登録済み
                {
                    // Every saved entry whose quoted SSID matches is enabled; if none matches,
                    // nothing is enabled and the wait below can run out its 60 polls.
                    foreach (WifiConfiguration c in wifiManager.ConfiguredNetworks)
                    {
                        if (c.Ssid == wc.Ssid) // 設定済みネットワーク(リスト)から、指定されたSSIDを探す
                        {
                            wifiManager.EnableNetwork(c.NetworkId, true);
                        }
                    }
                }

                // Stops at the first poll that sees success or failure; if neither arrives within
                // MAX_CONNECTION_WAIT_COUNT polls, bRet stays false.
                for (int iloop = 0; iloop < MAX_CONNECTION_WAIT_COUNT; iloop++)
                {
                    await Task.Delay(1000);
                    if (callback.cType == CONNECTION_TYPE.CONNECTION_SUCCESS)
                    {
                        bRet = true;
                        break;
                    }
                    else if (callback.cType == CONNECTION_TYPE.CONNECTION_FAILUER)
                    {
                        bRet = false;
                        break;
                    }
                }
                return bRet;
            }
            else
            {
                // Android 10【Wi-Fiセンサーの場合】
                var specifier = new WifiNetworkSpecifier.Builder()
                    .SetSsid(ssidName)
                    .SetWpa2Passphrase(pass) // androidQオブジェクト生成時の指定になっている
                    .Build();

                // Removing the Internet capability lets an access point without internet access
                // satisfy the request, and the specifier limits the match to the given SSID and
                // passphrase.
                var request = new NetworkRequest.Builder()
                                               .AddTransportType(TransportType.Wifi)   //これ大事
                                               .RemoveCapability(NetCapability.Internet)  //Internet接続性の検証をしない。
                                               .AddCapability(NetCapability.NotRestricted)
                                               .AddCapability(NetCapability.Trusted)
                                               .SetNetworkSpecifier(specifier)   //これ大事
                                               .Build();
                // Setting requested to true makes OnAvailable bind to whatever network this
                // request yields, skipping the SSID prefix check.
                callback = new AppNetworkCallback { requested = true };
                manager.RequestNetwork(request, callback);

                // This loop has no poll count: it repeats while cType is CONNECTION_NONE, returns
                // true once success is recorded, and returns false after OnUnavailable.
                do
                {
                    await Task.Delay(1000);
                    if (callback.cType == CONNECTION_TYPE.CONNECTION_SUCCESS)
                        bRet = true;
                    else if (callback.cType == CONNECTION_TYPE.CONNECTION_FAILUER)
                        break;
                } while (callback.cType == CONNECTION_TYPE.CONNECTION_NONE);

                return bRet;
            }
        }

        /// <summary>
        /// 現在のWi-FiのSSIDを取得する
        /// </summary>
        /// <returns>Wi-FiのSSID</returns>
        public string GetSSID()
        {
            WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
            // Returns the SSID in the form WifiManager reports it, the same value OnAvailable
            // checks for the sensor prefix.
            return wifiManager.ConnectionInfo.SSID;
        }

        /// <summary>
        /// ネットワーク情報をリセットする
        /// </summary>
        /// <param name="macAddress">切断するWi-Fiセンサーのmac address</param>
        public void removeNetworkInfo(string macAddress)
        {
            ConnectivityManager manager = Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService) as ConnectivityManager;
            // Clears the process binding, then unregisters the callback stored by the last
            // ChangeWifiRouterAsync call, which ends its default-network registration or its
            // network request.
            manager.BindProcessToNetwork(null);
            manager.UnregisterNetworkCallback(callback);
        }
        /// <summary>
        /// Clears only the binding; the callback stays registered, so a later OnAvailable can bind
        /// the process again.
        /// </summary>
        public void unbindNetwork()
        {
            ConnectivityManager manager = Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService) as ConnectivityManager;
            manager.BindProcessToNetwork(null);
        }

        [Obsolete]
        public bool DisconnectNetwork()
        {
            // Below API 29 this returns the result of WifiManager.Disconnect and leaves the
            // callback registered; from 29 on it unbinds, unregisters the callback as
            // removeNetworkInfo does, and always returns true.
            if ((int)Build.VERSION.SdkInt < 29) //Android ver10以下
            {
                var wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                return wifiManager.Disconnect();
            }
            else
            {
                ConnectivityManager manager = Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService) as ConnectivityManager;
                manager.BindProcessToNetwork(null);
                manager.UnregisterNetworkCallback(callback);
                return true;
            }
        }
    }
}
