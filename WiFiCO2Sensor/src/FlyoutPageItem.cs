using System;
using System.Net.Http.Headers;

namespace WiFiCO2Sensor
{
    /// <summary>
    /// Flyout component class
    /// </summary>
    public class FlyoutPageItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FlyoutPageItem()
        {

        }
        /// <summary>
        /// Title of the menu displayed
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Icon name to display
        /// </summary>
        public string IconSource { get; set; }
        /// <summary>
        /// Type of screen transition destination
        /// </summary>
        public Type TargetType { get; set; }
        /// <summary>
        /// Sensor id
        /// </summary>
        public string SensorId { get; set; }
    }
}
