/*
 * Stores app settings in Application.Current.Properties; SetValue never calls SavePropertiesAsync,
 * so values stay in memory until they are saved.
 */
using Xamarin.Forms;

namespace WiFiCO2Sensor
{
    /// <summary>
    /// アプリ設定(Application.Current.Properties)への保存
    /// </summary>
    public static class ConfigManager
    {
        public const string EventCode = "EventCode";

        public static void SetValue(string key, object value)
        {
            Application.Current.Properties[key] = value;
        }
    }
}
