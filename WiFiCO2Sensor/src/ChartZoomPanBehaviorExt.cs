/*
 * Limits chart zooming to the X axis with a maximum zoom level of 16 and no double-tap or
 * selection zoom, and raises OnScrollEnd when a touch that scrolled is lifted.
 */
using System;

namespace WiFiCO2Sensor
{
    class ChartZoomPanBehaviorExt : Syncfusion.SfChart.XForms.ChartZoomPanBehavior
    {
        private bool isScroll;
        public ChartZoomPanBehaviorExt()
        {
            this.EnableDoubleTap = false;
            this.EnableSelectionZooming = false;
            this.MaximumZoomLevel = 16;
            this.ZoomMode = Syncfusion.SfChart.XForms.ZoomMode.X;
        }
        public event EventHandler OnScrollEnd;
        protected override void OnScroll(float pointX, float pointY, float distanceX, float distanceY)
        {
            base.OnScroll(pointX, pointY, distanceX, distanceY);
            // Marks that the current touch moved, so the next touch-up reports a scroll end.
            this.isScroll = true;
        }
        protected override void OnTouchUp(float pointX, float pointY)
        {
            base.OnTouchUp(pointX, pointY);
            if (this.isScroll)
            {
                this.OnScrollEnd.Invoke(this.Chart, null);
                // Reset so a later tap without scrolling raises no event.
                this.isScroll = false;
            }
        }
    }
}
