/*
 * Plain data shapes named as requests and responses, all nested inside DataClass. Every response
 * type carries errorCode and message and derives IsSuccess from errorCode alone. SensorData is the
 * only shape with behavior: setting its datetime string also parses it into Time, and each setter
 * raises PropertyChanged so bound views can refresh. PatchSensorSettingsRequest.Parse turns a
 * SensorSettings read back from a response into a patch body by copying its fields one by one.
 */
using System;
using System.Collections.Generic;

namespace WiFiCO2Sensor
{
    public class DataClass
    {
        /// <summary>
        /// Minimal response shape: the status fields plus the sensor id the result refers to.
        /// </summary>
        public class CommonResponse
        {
            /// <summary>
            /// Computed on each read rather than stored, so it tracks errorCode. Only 20000 counts
            /// as success; an errorCode left at its default of 0 yields false.
            /// </summary>
            public bool IsSuccess { get { return errorCode == 20000; } }
            public int errorCode { get; set; }
            public string message { get; set; }
            public string sensorId { get; set; }
        }

        /// <summary>
        /// A single reading. It is used both on its own (GetSensorDataNowResponse.sensor) and as
        /// list elements (GetSensorDataDayResponse.data), and the view model binds to these
        /// properties directly.
        /// </summary>
        public class SensorData : System.ComponentModel.INotifyPropertyChanged
        {
            private string _datetime;
            private double _temperature;
            private double _humidity;
            private int _co2;

            public string datetime
            {
                get { return _datetime; }
                // Time is assigned before the notification is raised, so a handler reacting to
                // "datetime" already sees the parsed value.
                set 
                { 
                    _datetime = value;
                    // DateTime.Parse uses the current culture and throws on null or unparseable
                    // text, so assigning a bad string fails here and leaves _datetime changed but
                    // Time unchanged. For example, "2020-01-02 03:04:05" sets Time to 2 January at
                    // 03:04:05.
                    Time = DateTime.Parse(value);
                    NotifyPropertyChanged("datetime"); 
                }
            }
            /// <summary>
            /// Only the datetime setter writes this, and no separate PropertyChanged event is
            /// raised for "Time". Listeners must watch "datetime" to learn that Time moved.
            /// </summary>
            public DateTime Time { get; private set; }
            public double Temperature
            {
                get { return _temperature; }
                set 
                {
                    _temperature = value;
                    NotifyPropertyChanged("Temperature"); 
                }
            }
            public double Humidity
            {
                get { return _humidity; }
                set 
                { 
                    _humidity = value;
                    NotifyPropertyChanged("Humidity"); 
                }
            }
            public int CO2
            {
                get { return _co2; }
                set 
                {
                    _co2 = value;
                    NotifyPropertyChanged("CO2"); 
                }
            }
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// The null-conditional Invoke makes raising a no-op while nothing is subscribed, for
            /// example during object-initializer assignments before any binding exists.
            /// </summary>
            private void NotifyPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public class GetSensorDataDayResponse
        {
            public bool IsSuccess { get { return errorCode == 20000; } }
            public int errorCode { get; set; }
            public string message { get; set; }
            public string sensorId { get; set; }
            public string datetime { get; set; }
            /// <summary>
            /// Each element parses its own datetime into Time as it is populated, so one malformed
            /// entry throws during that assignment.
            /// </summary>
            public List<SensorData> data { get; set; }
        }
        public class CsvData
        {
            public string CsvDay { get; set; }
            public string datetime { get; set; }
        }
        public class GetCsvDataDayResponse
        {
            public bool IsSuccess { get { return errorCode == 20000; } }
            public int errorCode { get; set; }
            public string message { get; set; }
            public string sensorId { get; set; }            
            public string bucket { get; set; }
            /// <summary>
            /// Each entry pairs a CsvDay string with a datetime string; bucket sits once at the
            /// response level rather than per entry.
            /// </summary>
            public List<CsvData> urlList { get; set; }
        }
        /// <summary>
        /// Carries a time string of its own next to sensor.datetime; the two values are not linked
        /// or compared by this code.
        /// </summary>
        public class GetSensorDataNowResponse
        {
            public bool IsSuccess { get { return errorCode == 20000; } }
            public int errorCode { get; set; }
            public string message { get; set; }
            public int finishCode { get; set; }
            public string time { get; set; }
            public SensorData sensor { get; set; }
        }

        /// <summary>
        /// Settings as read back from a response. registered is a long while the other numeric
        /// fields are int, and the temperature and CO2 notification settings each form a
        /// threshold/time/on-flag triple.
        /// </summary>
        public class SensorSettings
        {
            public string name { get; set; }
            public string sensorId { get; set; }
            public string snsEndpointArn { get; set; }
            public int interval { get; set; }
            public int times { get; set; }
            public int state { get; set; }
            public long registered { get; set; }
            public int notify_temp { get; set; }
            public int notify_temp_time { get; set; }
            public bool notify_temp_on { get; set; }
            public int notify_co2 { get; set; }
            public int notify_co2_time { get; set; }
            public bool notify_co2_on { get; set; }
        }

        public class GetSensorsResponse
        {
            public bool IsSuccess { get { return errorCode == 20000; } }
            public int errorCode { get; set; }
            public string message { get; set; }
            /// <summary>
            /// Settings are keyed by string. A duplicate key cannot exist in the dictionary, and
            /// the key is not checked against each entry's sensorId.
            /// </summary>
            public Dictionary<string, SensorSettings> sensors { get; set; }
        }
        /// <summary>
        /// Unlike the patch request, this carries mac and certificateId but no notification fields.
        /// </summary>
        public class PostSensorSettingsRequest
        {
            public string name { get; set; }
            public string sensorId { get; set; }
            public string mac { get; set; }
            public string snsEndpointArn { get; set; }
            public string certificateId { get; set; }
            public int interval { get; set; }
            public int times { get; set; }
            public int state { get; set; }
        }
        public class GetCertResponse
        {
            public bool IsSuccess { get { return errorCode == 20000; } }
            public int errorCode { get; set; }
            public string message { get; set; }
            public string sensorId { get; set; }
            public string certificateId { get; set; }
            public string certificatePem { get; set; }
            public string privateKey { get; set; }
        }

        /// <summary>
        /// Field set mirrors SensorSettings minus registered, so a settings object can round-trip
        /// through Parse without losing any editable value.
        /// </summary>
        public class PatchSensorSettingsRequest
        {
            public string name { get; set; }
            public string sensorId { get; set; }
            public string snsEndpointArn { get; set; }
            public int interval { get; set; }
            public int times { get; set; }
            public int state { get; set; }
            public int notify_temp { get; set; }
            public int notify_temp_time { get; set; }
            public bool notify_temp_on { get; set; }
            public int notify_co2 { get; set; }
            public int notify_co2_time { get; set; }
            public bool notify_co2_on { get; set; }

            /// <summary>
            /// Copies every SensorSettings field except registered. Strings are shared by
            /// reference, which is harmless because strings are immutable. A null argument throws
            /// NullReferenceException at the first member access.
            /// </summary>
            public static PatchSensorSettingsRequest Parse(SensorSettings sensorSettings)
            {
                return new PatchSensorSettingsRequest()
                {
                    name = sensorSettings.name,
                    sensorId = sensorSettings.sensorId,
                    snsEndpointArn = sensorSettings.snsEndpointArn,
                    interval = sensorSettings.interval,
                    times = sensorSettings.times,
                    state = sensorSettings.state,
                    notify_temp = sensorSettings.notify_temp,
                    notify_temp_time = sensorSettings.notify_temp_time,
                    notify_temp_on = sensorSettings.notify_temp_on,
                    notify_co2 = sensorSettings.notify_co2,
                    notify_co2_time = sensorSettings.notify_co2_time,
                    notify_co2_on = sensorSettings.notify_co2_on,
                };
            }
        }


        public class PostUpdateSensorRequest
        {
            public string mode { get; set; }
            public string fwName { get; set; }
        }

        public class GetFwUpdateTextResponse
        {
            public bool IsSuccess { get { return errorCode == 20000; } }
            public int errorCode { get; set; }
            public string message { get; set; }
            public string updateText { get; set; }
        }

        public class GetLatestFwVersionRequest
        {
            public string model { get; set; }
        }
        public class GetLatestAppVersionResponse
        {
            public bool IsSuccess { get { return errorCode == 20000; } }
            public int errorCode { get; set; }
            public string message { get; set; }
            public string os { get; set; }
            public string version { get; set; }
            /// <summary>
            /// required is a string here but an int in GetLatestFwVersionResponse, so the two must
            /// not be compared or handled as the same type.
            /// </summary>
            public string required { get; set; }
        }
        public class GetLatestFwVersionResponse
        {
            public bool IsSuccess { get { return errorCode == 20000; } }
            public int errorCode { get; set; }
            public string message { get; set; }
            public string version { get; set; }
            /// <summary>
            /// versionTime is an int here and in GetFwVersionResponse, so any value beyond
            /// Int32.MaxValue will not fit.
            /// </summary>
            public int versionTime { get; set; }
            public int required { get; set; }
        }
        public class GetFwVersionResponse
        {
            public bool IsSuccess { get { return errorCode == 20000; } }
            public string version { get; set; }
            public int errorCode { get; set; }
            public string message { get; set; }
            public int versionTime { get; set; }
        }
        /// <summary>
        /// Copy and move requests share the same oldUser/newUser shape but are separate types, so
        /// callers choose the operation through the type they send.
        /// </summary>
        public class PostCopyUserRequest
        {
            public string oldUser { get; set; }
            public string newUser { get; set; }
        }
        public class PostMoveUserRequest
        {
            public string oldUser { get; set; }
            public string newUser { get; set; }
        }
    }
}
