/*
 * Holds app constants; the sensor's default SSID reuses WFEVS.SSID_PREFIX.
 */
namespace WiFiCO2Sensor
{
    public static class Const
    {
        /// <summary>
        /// センサーが最初に持つアクセスポイント名
        /// </summary>
        public const string CO2_AP_SSID_DEFAULT = WFEVS.SSID_PREFIX;
    }
}
