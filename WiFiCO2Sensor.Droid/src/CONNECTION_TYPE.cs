/*
 * Names the outcome of a Wi-Fi connection request, with none as the default value.
 */
namespace WiFiCO2Sensor.Droid
{
    /// <summary>
    /// Wi-Fi接続要求の結果
    /// </summary>
    public enum CONNECTION_TYPE
    {
        CONNECTION_NONE = 0,
        CONNECTION_SUCCESS,
        CONNECTION_FAILUER
    }
}
