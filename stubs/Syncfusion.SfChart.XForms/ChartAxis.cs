// Stand-in for Syncfusion's chart axes (Syncfusion.SfChart.XForms: ChartAxis, NumericalAxis, DateTimeAxis): they
// keep their range, zoom and label style; GetLabel makes a label for a value and raises LabelCreated. Nothing draws.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartAxis : Element
    {
        public double ZoomFactor { get; set; } = 1;

        public ChartAxisLabelStyle LabelStyle { get; set; }

        public event EventHandler<ChartAxisLabelEventArgs> LabelCreated;

        public string GetLabel(object value)
        {
            var format = LabelStyle?.LabelFormat;
            var text = value is IFormattable f ? f.ToString(format, null) : value?.ToString();
            var args = new ChartAxisLabelEventArgs { LabelContent = text };
            LabelCreated?.Invoke(this, args);
            return args.LabelContent;
        }
    }

    public class NumericalAxis : ChartAxis
    {
        public double? Interval { get; set; }

        public double? Minimum { get; set; }

        public double? Maximum { get; set; }
    }

    public class DateTimeAxis : ChartAxis
    {
    }

    public class ChartAxisLabelStyle
    {
        public FontAttributes FontAttributes { get; set; }

        public string LabelFormat { get; set; }
    }

    public class ChartAxisLabelEventArgs : EventArgs
    {
        public string LabelContent { get; set; }
    }
}
