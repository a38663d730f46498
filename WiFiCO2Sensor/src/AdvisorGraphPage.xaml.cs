/*
 * Shows a temperature and humidity reading, passed to the constructor and formatted to one decimal
 * place, next to a comfort-zone label chosen by season. The constructor sets the binding context,
 * doubles label font sizes on desktop, and picks the winter or summer label from Uty.IsSummer.
 * resizeFont then sizes the two heading labels from orientation and screen size, and
 * OnSizeAllocated runs it again on each layout pass so that a rotation updates them.
 */
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace WiFiCO2Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvisorGraphPage : ContentPage
    {
        /// <summary>
        /// Created once per page and set as BindingContext; readonly so the binding target stays
        /// fixed.
        /// </summary>
        readonly SensorDataPageViewModel vm;

        public AdvisorGraphPage(double temp, double humid)
        {
            InitializeComponent();
            vm = new SensorDataPageViewModel();
            BindingContext = vm;

            // "F1" rounds to one decimal using the current culture's separator, e.g. 23.46 becomes
            // "23.5℃".
            LabelTempValue.Text = temp.ToString("F1") + "℃";
            LabelHumidValue.Text = humid.ToString("F1") + "%";

            if (Device.Idiom == TargetIdiom.Desktop)
            {
                // LabelTemp and LabelHumid are set again by resizeFont at the end of the
                // constructor, so only the other labels keep this doubled size.
                LabelTemp.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) * 2;
                LabelHumid.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) * 2;
                LabelTempValue.FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)) * 2;
                LabelHumidValue.FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)) * 2;
                ConfotableZoneWinter.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) * 2;
                ConfotableZoneSummer.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) * 2;
                Label_RHEUMATISM.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) * 2;
                Label_RESPIRATORY.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) * 2;
                Label_HEAT_STROKE.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) * 2;
                Label_DEHYDRATION.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) * 2;
            }

            // One comfort-zone label is shown and the other is hidden.
            if (Uty.IsSummer())
            {
                ConfotableZoneWinter.IsVisible = false;
                ConfotableZoneSummer.IsVisible = true;
            }
            else
            {
                ConfotableZoneWinter.IsVisible = true;
                ConfotableZoneSummer.IsVisible = false;
            }

            resizeFont();

        }

        private void resizeFont()
        {
            // Landscape uses Medium; portrait uses Large unless the screen is small.
            if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
            {
                LabelTemp.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                LabelHumid.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            }
            else
            {
                LabelTemp.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                LabelHumid.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                if (Device.RuntimePlatform == "iOS")
                {
                    // On iOS the raw width is compared, e.g. a width of 640 drops the labels to
                    // Small.
                    if (DeviceDisplay.MainDisplayInfo.Width <= 640)
                    {
                        LabelTemp.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                        LabelHumid.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    }
                }
                else if (DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density <= 730)
                {
                    // Elsewhere height is divided by density: 1920 / 3 = 640, at most 730, so
                    // Small; 2400 / 2.5 = 960 keeps Large.
                    LabelTemp.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    LabelHumid.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Fonts are recomputed before the base layout runs, so a rotation uses the new sizes.
            resizeFont();
            base.OnSizeAllocated(width, height);
        }

    }
}
