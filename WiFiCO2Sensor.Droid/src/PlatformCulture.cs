/*
 * Keeps only the language part of a platform culture name.
 */
namespace WiFiCO2Sensor.Droid
{
    /// <summary>
    /// "言語-地域"形式のカルチャ名を言語と地域に分ける
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            // Both "ja_JP" and "ja-JP" give "ja".
            LanguageCode = platformCultureString.Replace("_", "-").Split('-')[0];
        }

        public string LanguageCode { get; private set; }
    }
}
