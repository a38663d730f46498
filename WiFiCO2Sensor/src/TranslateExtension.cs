/*
 * Looks up a resource string by key so that XAML and code can show localized text.
 */
using System;
using WiFiCO2Sensor.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WiFiCO2Sensor
{
    /// <summary>
    /// XAMLの {local:Translate KEY} / {local:Translate Text=KEY} で、キーの文字列を現在のカルチャで返す
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Unknown keys return null, and a null Culture means the current UI culture is used.
            return AppResources.ResourceManager.GetString(Text, AppResources.Culture);
        }
    }
}
