/*
 * Declares a contract to read the current culture and apply another one.
 */
using System.Globalization;
using System.Resources;

namespace WiFiCO2Sensor
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo cl);
    }
}
