// Stand-in for Syncfusion's SfBarcode (Syncfusion.SfBarcode.XForms): a view keeping the text it encodes, its
// symbology and settings. Nothing draws.
using Xamarin.Forms;

namespace Syncfusion.SfBarcode.XForms
{
    public enum BarcodeSymbolType
    {
        QRBarcode,
    }

    public class QRBarcodeSettings
    {
    }

    public class SfBarcode : View
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfBarcode), null);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public BarcodeSymbolType Symbology { get; set; }

        public bool ShowText { get; set; } = true;

        public QRBarcodeSettings SymbologySettings { get; set; }
    }
}
