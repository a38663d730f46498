using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WiFiCO2Sensor
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class WebManualPage : ContentPage
  {
    public WebManualPage()
    {
      InitializeComponent();

    }
    protected override bool OnBackButtonPressed()
    {
      // Returns the app's one main page to its root, so later reloads still reach the page shown.
      (Xamarin.Forms.Application.Current as App).PopRoot();

      // Returning true marks back as handled, so the platform never runs its default back action.
      return true;
    }
  }
}
