// Stand-in for Syncfusion's chart behaviours (Syncfusion.SfChart.XForms: ChartBehavior, ChartTooltipBehavior,
// ChartZoomPanBehavior): they keep their settings and the chart they were added to; a pan gesture (Scroll, then
// TouchUp) calls the OnScroll and OnTouchUp overrides. Nothing draws, so there is no view to pan.
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartBehavior : BindableObject
    {
        public SfChart Chart { get; internal set; }
    }

    public class ChartTooltipBehavior : ChartBehavior
    {
        public Color BorderColor { get; set; }

        public Color BackgroundColor { get; set; }

        public double BorderWidth { get; set; }
    }

    public enum ZoomMode
    {
        X,
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public bool EnableDoubleTap { get; set; } = true;

        public bool EnableSelectionZooming { get; set; } = true;

        public double MaximumZoomLevel { get; set; }

        public ZoomMode ZoomMode { get; set; }

        public void Scroll(float pointX, float pointY, float distanceX, float distanceY)
        {
            OnScroll(pointX, pointY, distanceX, distanceY);
        }

        public void TouchUp(float pointX, float pointY)
        {
            OnTouchUp(pointX, pointY);
        }

        protected virtual void OnScroll(float pointX, float pointY, float distanceX, float distanceY)
        {
        }

        protected virtual void OnTouchUp(float pointX, float pointY)
        {
        }
    }
}
