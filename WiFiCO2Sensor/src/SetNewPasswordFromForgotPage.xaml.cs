/*
 * Xamarin.Forms page whose constructor only builds its XAML-declared layout.
 */
using Xamarin.Forms;

namespace WiFiCO2Sensor
{
    public partial class SetNewPasswordFromForgotPage : ContentPage
    {
        public SetNewPasswordFromForgotPage()
        {
            InitializeComponent();
        }
    }
}
