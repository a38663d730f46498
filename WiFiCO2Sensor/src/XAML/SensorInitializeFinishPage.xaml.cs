/*
 * A Xamarin.Forms page whose content comes entirely from its XAML markup, which is compiled ahead
 * of time; the code here only loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WiFiCO2Sensor.XAML
{
    /// <summary>
    /// センサの初期化完了画面
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorInitializeFinishPage : ContentPage
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SensorInitializeFinishPage()
        {
            // Loads the XAML markup into this page, so any named elements are only usable after
            // this call.
            InitializeComponent();
        }
    }
}
