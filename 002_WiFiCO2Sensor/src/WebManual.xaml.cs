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
      // Replaces the whole root page instead of popping, so this page and its stack are discarded.
      Xamarin.Forms.Application.Current.MainPage = new MainPage();

      // Returning true marks back as handled, so the platform never runs its default back action.
      return true;
    }
  }
}
