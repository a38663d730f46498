/*
 * Extension methods that let any Page check for Wi-Fi and open the sensor-search, add-sensor or
 * QR-code page modally.
 */
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WiFiCO2Sensor
{
    /// <summary>
    /// TopPageとWifiConnectionが使うWi-Fiの確認と画面遷移
    /// </summary>
    public static class PageExtensions
    {
        public static bool IsWifiConnected(this Page page)
        {
            // True whenever a Wi-Fi profile is active, even if it gives no internet access.
            return Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi);
        }

        // ネットワーク上のセンサーを探す
        public static void ShowMultipleConnectedSensorPage(this Page page)
        {
            // The push is not awaited, so these methods return before the modal page appears.
            page.Navigation.PushModalAsync(new SearchingForSensorPage());
        }

        // 接続済みのセンサーがないので、センサーを追加する
        public static void ShowNoConnectedSensorPage(this Page page)
        {
            page.Navigation.PushModalAsync(new AddSensorPage());
        }

        // センサーのアクセスポイントから接続する
        public static void ShowTapConnectedSensorPage(this Page page)
        {
            page.Navigation.PushModalAsync(new QrCodePage(WFEVS.CONNECTION_MODE.CONNECT_BY_AP_MODE));
        }
    }
}
