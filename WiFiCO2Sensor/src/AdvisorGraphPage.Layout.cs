/*
 * Builds the advisor page in code: a room photo under an overlay, four risk-zone labels in the
 * corners, temperature and humidity tiles along the top, and a temperature-humidity chart. The two
 * chart series and the legend get their data only through bindings, so the chart stays empty until
 * a binding context is set. The value labels start as "- ℃" and "- %" and are kept as fields so
 * they can be updated later.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfChart.XForms;

namespace WiFiCO2Sensor
{
    public partial class AdvisorGraphPage : ContentPage
    {
        private Label PageTitle;
        private Label Label_RHEUMATISM;
        private Label Label_RESPIRATORY;
        private Label Label_HEAT_STROKE;
        private Label Label_DEHYDRATION;
        /// <summary>
        /// The winter and summer comfortable labels sit at 35% and 45% of the width, and both start
        /// hidden.
        /// </summary>
        private Label ConfotableZoneWinter;
        private Label ConfotableZoneSummer;
        private Label LabelTemp;
        private Label LabelTempValue;
        private Label LabelHumid;
        private Label LabelHumidValue;
        private SfChart graph;
        /// <summary>
        /// Also the source of the legend, so the legend lists only the current reading and not the
        /// green comfortable-zone curve.
        /// </summary>
        private LineSeries CurrentPoint;

        /// <summary>
        /// Layout is built in code; the chart series bind to ConfortableZoneData and
        /// CurrentTempHumidData, so the binding context must expose both with Temp and Humid
        /// properties.
        /// </summary>
        public AdvisorGraphPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every position is a fraction of the parent. The tiles fill the top 15% in two halves,
        /// the overlay runs from 15% to 92% of the height, and the chart runs from 20% down to the
        /// bottom. The X axis spans 15–35 ℃ in steps of 2, and the Y axis spans 0–100% in steps of
        /// 20.
        /// </summary>
        private void InitializeComponent()
        {
            PageTitle = new Label
            {
                Margin = new Thickness(0),
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = Translate("STR_ADVISER"),
                TextColor = Color.White
            };
            NavigationPage.SetTitleView(this, PageTitle);

            var layout = new RelativeLayout();

            var background = new Image
            {
                Aspect = Aspect.AspectFill,
                Source = "living.jpg"
            };
            layout.Children.Add(background,
                null,
                null,
                Constraint.RelativeToParent(parent => parent.Width * 1),
                Constraint.RelativeToParent(parent => parent.Height * 1));

            var overlay = new Image
            {
                Aspect = Aspect.Fill,
                Source = "img_background_overlay.png"
            };
            layout.Children.Add(overlay,
                null,
                Constraint.RelativeToParent(parent => parent.Height * 0.15),
                Constraint.RelativeToParent(parent => parent.Width * 1),
                Constraint.RelativeToParent(parent => parent.Height * 0.77));

            Label_RHEUMATISM = CreateZoneLabel("STR_RHEUMATISM");
            layout.Children.Add(Label_RHEUMATISM,
                Constraint.RelativeToParent(parent => parent.Width * 0.15),
                Constraint.RelativeToParent(parent => parent.Height * 0.3));

            Label_RESPIRATORY = CreateZoneLabel("STR_RESPIRATORY");
            layout.Children.Add(Label_RESPIRATORY,
                Constraint.RelativeToParent(parent => parent.Width * 0.15),
                Constraint.RelativeToParent(parent => parent.Height * 0.8));

            Label_HEAT_STROKE = CreateZoneLabel("STR_HEAT_STROKE");
            layout.Children.Add(Label_HEAT_STROKE,
                Constraint.RelativeToParent(parent => parent.Width * 0.72),
                Constraint.RelativeToParent(parent => parent.Height * 0.3));

            Label_DEHYDRATION = CreateZoneLabel("STR_DEHYDRATION");
            layout.Children.Add(Label_DEHYDRATION,
                Constraint.RelativeToParent(parent => parent.Width * 0.72),
                Constraint.RelativeToParent(parent => parent.Height * 0.8));

            ConfotableZoneWinter = CreateZoneLabel("STR_COMFORTABLE");
            ConfotableZoneWinter.IsVisible = false;
            layout.Children.Add(ConfotableZoneWinter,
                Constraint.RelativeToParent(parent => parent.Width * 0.35),
                Constraint.RelativeToParent(parent => parent.Height * 0.55));

            ConfotableZoneSummer = CreateZoneLabel("STR_COMFORTABLE");
            ConfotableZoneSummer.IsVisible = false;
            layout.Children.Add(ConfotableZoneSummer,
                Constraint.RelativeToParent(parent => parent.Width * 0.45),
                Constraint.RelativeToParent(parent => parent.Height * 0.55));

            LabelTemp = new Label { Text = Translate("STR_TEMP") };
            LabelTemp.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            LabelTempValue = CreateValueLabel("- ℃");
            var temperatureFrame = CreateValueFrame("temp_light.png", "temp_dark.png", LabelTemp, LabelTempValue);
            layout.Children.Add(temperatureFrame,
                null,
                null,
                Constraint.RelativeToParent(parent => parent.Width * 0.5),
                Constraint.RelativeToParent(parent => parent.Height * 0.15));

            LabelHumid = new Label { Text = Translate("STR_HUMID") };
            LabelHumid.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            LabelHumidValue = CreateValueLabel("- %");
            var humidityFrame = CreateValueFrame("humid_light.png", "humid_dark.png", LabelHumid, LabelHumidValue);
            layout.Children.Add(humidityFrame,
                Constraint.RelativeToParent(parent => parent.Width * 0.5),
                null,
                Constraint.RelativeToParent(parent => parent.Width * 0.5),
                Constraint.RelativeToParent(parent => parent.Height * 0.15));

            graph = new SfChart { BackgroundColor = Color.Transparent };
            graph.PrimaryAxis = new NumericalAxis
            {
                Interval = 2,
                Maximum = 35,
                Minimum = 15,
                LabelStyle = new ChartAxisLabelStyle { FontAttributes = FontAttributes.Bold }
            };
            graph.SecondaryAxis = new NumericalAxis
            {
                Interval = 20,
                Maximum = 100,
                Minimum = 0,
                LabelStyle = new ChartAxisLabelStyle { FontAttributes = FontAttributes.Bold }
            };

            var comfortableZone = new LineSeries
            {
                ListenPropertyChange = true,
                XBindingPath = "Temp",
                YBindingPath = "Humid",
                Color = Color.Green
            };
            comfortableZone.SetBinding(ChartSeries.ItemsSourceProperty, "ConfortableZoneData");
            graph.Series.Add(comfortableZone);

            CurrentPoint = new LineSeries
            {
                ListenPropertyChange = true,
                XBindingPath = "Temp",
                YBindingPath = "Humid",
                Color = Color.Red,
                DataMarker = new ChartDataMarker
                {
                    MarkerColor = Color.Red,
                    MarkerHeight = 20,
                    MarkerType = DataMarkerType.Ellipse,
                    MarkerWidth = 20,
                    ShowLabel = false,
                    ShowMarker = true
                }
            };
            CurrentPoint.SetBinding(ChartSeries.ItemsSourceProperty, "CurrentTempHumidData");
            graph.Series.Add(CurrentPoint);

            var legend = new ChartLegend
            {
                DockPosition = LegendPlacement.Right,
                OffsetX = 20
            };
            legend.SetBinding(ChartLegend.SeriesProperty, new Binding(".", source: CurrentPoint));
            legend.ItemTemplate = CreateCurrentPointMarkerTemplate();
            graph.Legend = legend;

            layout.Children.Add(graph,
                null,
                Constraint.RelativeToParent(parent => parent.Height * 0.2),
                null,
                Constraint.RelativeToParent(parent => parent.Height * 0.8));

            var root = new StackLayout();
            root.Children.Add(layout);
            Content = root;
        }

        /// <summary>
        /// An unknown key gives null from ResourceManager, so the label shows no text.
        /// </summary>
        private static string Translate(string key)
        {
            IMarkupExtension extension = new TranslateExtension { Text = key };
            // ProvideValue is given no service provider, so this only works while the translate
            // extension ignores its argument.
            return (string)extension.ProvideValue(null);
        }

        private static Label CreateZoneLabel(string key)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = Translate(key)
            };
            // Zone labels stay black in both themes because they sit on the light overlay over the
            // room photo, not on the themed page background.
            label.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.Black);
            return label;
        }

        private static Label CreateValueLabel(string text)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                Text = text
            };
            label.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            return label;
        }

        private static Frame CreateValueFrame(string lightIcon, string darkIcon, Label caption, Label value)
        {
            // Half scale keeps the icon from crowding the caption and value inside a tile that is
            // half the page wide.
            var icon = new Image { Scale = 0.5 };
            icon.SetOnAppTheme<ImageSource>(Image.SourceProperty, lightIcon, darkIcon);

            var texts = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center
            };
            texts.Children.Add(caption);
            texts.Children.Add(value);

            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            row.Children.Add(icon);
            row.Children.Add(texts);

            var frame = new Frame
            {
                Margin = new Thickness(0),
                CornerRadius = 10,
                HasShadow = false,
                Content = row
            };
            frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);
            // Background and border colours swap between the light and dark themes, so the border
            // always contrasts with the background.
            frame.SetAppThemeColor(Frame.BorderColorProperty, Color.Black, Color.White);
            return frame;
        }
    }
}
