/*
 * Writes info-level messages to the console with an "[I]" prefix.
 */
using System;

namespace WiFiCO2Sensor
{
    public static class LogUtils
    {
        /// <summary>
        /// 情報ログをコンソールに出す
        /// </summary>
        public static void I(string message)
        {
            Console.WriteLine("[I] " + message);
        }
    }
}
