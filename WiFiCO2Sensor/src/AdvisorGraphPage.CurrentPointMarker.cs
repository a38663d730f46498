/*
 * Builds the chart marker for the current data point, a filled red circle with a translated
 * caption beneath it, as a data template that the chart can create copies of.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

using Syncfusion.SfChart.XForms;

namespace WiFiCO2Sensor
{
    public partial class AdvisorGraphPage : ContentPage
    {
        private DataTemplate CreateCurrentPointMarkerTemplate()
        {
            // The factory runs each time the template is instantiated, so every marker gets its
            // own ellipse and label instead of sharing one visual.
            return new DataTemplate(() => {
                Ellipse marker = new Ellipse()
                {
                    Fill = new BrushTypeConverter().ConvertFromInvariantString("Red") as Brush,
                    HeightRequest = 20,

                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 20,
                    StrokeThickness = 0
                };

                // A vertical stack puts the 20x20 circle on top, centred horizontally, and the
                // caption below it.
                return new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children = {
                        marker,
                        new Label {
                            FontSize = (double) new FontSizeConverter().ConvertFromInvariantString("13"),
                            Text = (string) new TranslateExtension {
                                // The caption is looked up by this key when each marker is built,
                                // not bound to the point's value.
                                Text = "STR_CURRENT_VALUE",
                            }.ProvideValue(null),
                            TextColor = Color.Black,
                            VerticalTextAlignment = (TextAlignment) new TextAlignmentConverter().ConvertFromInvariantString("Start"),
                        },
                    },
                };
            });
        }
    }
}
