// Stand-in for Syncfusion's SfChart (Syncfusion.SfChart.XForms): a view that keeps its axes, series, behaviours and
// legend; its series, axes and behaviours inherit its BindingContext so their bindings resolve. Nothing draws.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    [ContentProperty(nameof(Series))]
    public class SfChart : View
    {
        ChartAxis primaryAxis, secondaryAxis;
        ChartLegend legend;

        public SfChart()
        {
            Series.CollectionChanged += OnChildrenChanged;
            ChartBehaviors.CollectionChanged += OnChildrenChanged;
        }

        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();

        public ObservableCollection<ChartBehavior> ChartBehaviors { get; } = new ObservableCollection<ChartBehavior>();

        public ChartAxis PrimaryAxis
        {
            get => primaryAxis;
            set => primaryAxis = Adopt(value);
        }

        public ChartAxis SecondaryAxis
        {
            get => secondaryAxis;
            set => secondaryAxis = Adopt(value);
        }

        public ChartLegend Legend
        {
            get => legend;
            set => legend = Adopt(value);
        }

        T Adopt<T>(T child) where T : BindableObject
        {
            if (child is Element element)
            {
                element.Parent = this;
            }
            else if (child != null)
            {
                SetInheritedBindingContext(child, BindingContext);
            }
            if (child is ChartBehavior behavior)
            {
                behavior.Chart = this;
            }
            return child;
        }

        void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (BindableObject child in e.NewItems ?? (IList)new object[0])
            {
                Adopt(child);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var children = new ArrayList(Series) { primaryAxis, secondaryAxis, legend };
            children.AddRange(ChartBehaviors);
            foreach (BindableObject child in children)
            {
                if (child != null)
                {
                    SetInheritedBindingContext(child, BindingContext);
                }
            }
        }
    }

    public abstract class ChartSeries : Element
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(ChartSeries), null);
        public static readonly BindableProperty XBindingPathProperty =
            BindableProperty.Create(nameof(XBindingPath), typeof(string), typeof(ChartSeries), null);
        public static readonly BindableProperty YBindingPathProperty =
            BindableProperty.Create(nameof(YBindingPath), typeof(string), typeof(ChartSeries), null);
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(ChartSeries), Color.Default);
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(ChartSeries), null);

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string XBindingPath
        {
            get => (string)GetValue(XBindingPathProperty);
            set => SetValue(XBindingPathProperty, value);
        }

        public string YBindingPath
        {
            get => (string)GetValue(YBindingPathProperty);
            set => SetValue(YBindingPathProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// EnableTooltip, TooltipTemplate and DataMarker are only stored here, so no tooltip or
        /// marker ever appears, while Syncfusion's series use them to show tooltips on tap and draw
        /// markers and labels at the points.
        /// </summary>
        public bool EnableTooltip { get; set; }

        public bool ListenPropertyChange { get; set; }

        public DataTemplate TooltipTemplate { get; set; }

        public ChartDataMarker DataMarker { get; set; }
    }

    public class LineSeries : ChartSeries
    {
    }

    public class FastLineSeries : ChartSeries
    {
    }

    public class DoughnutSeries : ChartSeries
    {
    }

    public enum DataMarkerType
    {
        Ellipse,
    }

    public class ChartDataMarker
    {
        public Color MarkerColor { get; set; }
        public double MarkerHeight { get; set; }
        public double MarkerWidth { get; set; }
        public DataMarkerType MarkerType { get; set; }
        public bool ShowLabel { get; set; }
        public bool ShowMarker { get; set; }
    }

    public enum LegendPlacement
    {
        Right,
    }

    public class ChartLegend : BindableObject
    {
        public static readonly BindableProperty SeriesProperty =
            BindableProperty.Create(nameof(Series), typeof(ChartSeries), typeof(ChartLegend), null);

        public ChartSeries Series
        {
            get => (ChartSeries)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        /// <summary>
        /// ItemTemplate, DockPosition and OffsetX are only stored here; Syncfusion's legend uses
        /// them to draw its items and place itself beside the chart.
        /// </summary>
        public DataTemplate ItemTemplate { get; set; }

        public LegendPlacement DockPosition { get; set; }

        public double OffsetX { get; set; }
    }
}
