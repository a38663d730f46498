/*
 * Defines popup event codes and formats them as four-digit strings.
 */
namespace WiFiCO2Sensor
{
    /// <summary>
    /// 警告ポップアップのイベントコード
    /// </summary>
    public enum EventCode
    {
        None = 0,
    }

    public static class EventCodeExtensions
    {
        /// <summary>
        /// ログに出すコード(例: None → "0000")
        /// </summary>
        public static string GetCodeString(this EventCode eventCode)
        {
            // D4 zero-pads the value, so 7 gives "0007", while values above 9999 print in full.
            return ((int)eventCode).ToString("D4");
        }
    }
}
