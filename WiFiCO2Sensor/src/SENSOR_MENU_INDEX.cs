  /*
   * Indexes three sensor menu entries, numbered from the explicit zero.
   */
  namespace WiFiCO2Sensor
{
    public enum SENSOR_MENU_INDEX
    {
        MENU_NOTIFY_TEMPERATURE = 0,
        /// <summary>
        /// Implicitly 1, so the last entry is 2.
        /// </summary>
        MENU_NOTIFY_CO2,
        MENU_NOTIFY_THIS_DEVICE
    }
}
