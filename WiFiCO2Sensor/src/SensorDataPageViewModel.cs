/*
 * Backs a sensor detail page by exposing the current sensor's name, latest reading, day history
 * and a comfort verdict. All of these are read on demand from the UserDataModel singleton rather
 * than stored here. GetSensorDataNow refreshes that singleton on a task, and AllReload then raises
 * PropertyChanged for the reading-dependent properties so bindings re-read them. Missing data
 * becomes zeros, empty collections or placeholder text. EnvAdvisorStr classifies the
 * temperature/humidity pair against seasonal comfort corners and fixed risk thresholds.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;

namespace WiFiCO2Sensor
{
    public class SensorDataPageViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private string _sensorId;
        /// <summary>
        /// The id is stored locally, but the setter announces "SensorName". The displayed name
        /// comes from UserDataModel.CurrentSensor, not from this id.
        /// </summary>
        public string SensorId 
        { 
            get { return _sensorId; }
            set 
            { 
                _sensorId = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SensorName"));
            }
        }
        public string SensorName
        {
            get { return UserDataModel.GetInstance().CurrentSensor?.name ?? ""; }
            // Writes through to the shared CurrentSensor object, so the rename is visible wherever
            // that object is used. With no current sensor the value is silently dropped and no
            // event is raised.
            set
            {
                var sensor = UserDataModel.GetInstance().CurrentSensor;
                if (sensor != null)
                {
                    sensor.name = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SensorName"));
                }
            }
        }

        public string DatetimeStr 
        {
            get
            {
                var sensorData = UserDataModel.GetInstance().CurrentSensorDataNow;

                // "G" gives the culture's general short-date/long-time form. When no reading
                // exists, the dashed placeholder keeps the label length steady.
                return $"{Resources.AppResources.STR_UPDATE_TIME} : {sensorData?.Time.ToString("G") ?? "----/--/-- --:--:--"}";
            } 
        }
        public int Co2 { get { return UserDataModel.GetInstance().CurrentSensorDataNow?.CO2 ?? 0; } }
        public double Temperature { get { return UserDataModel.GetInstance().CurrentSensorDataNow?.Temperature ?? 0; } }
        public double Humidity { get { return UserDataModel.GetInstance().CurrentSensorDataNow?.Humidity ?? 0; } }
        /// <summary>
        /// Always returns exactly one element, so a bound chart has a point to draw even before any
        /// reading arrives. The fallback is a fresh all-zero reading whose datetime is never set,
        /// which leaves its Time at DateTime.MinValue.
        /// </summary>
        public List<DataClass.SensorData> DataN 
        { 
            get 
            {
                var sensordata = UserDataModel.GetInstance().CurrentSensorDataNow;
                if (sensordata != null)
                {
                    return new List<DataClass.SensorData> { sensordata };
                }
                else
                {
                    return new List<DataClass.SensorData> { 
                        new DataClass.SensorData { 
                            Temperature = 0,
                            Humidity = 0,
                            CO2 = 0,
                        } 
                    };
                }
            } 
        }
        /// <summary>
        /// When the day history is null, every get returns a new empty collection. Items added to
        /// that collection are not kept.
        /// </summary>
        public ObservableCollection<DataClass.SensorData> DataD { get { return UserDataModel.GetInstance().CurrentSensorDataDay ?? new ObservableCollection<DataClass.SensorData>(); } }
        private bool _isBusy;
        public bool IsBusy 
        {
            get { return _isBusy; }
            set 
            { 
                _isBusy = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }
        public SensorDataPageViewModel()
        {
            this.SensorId = UserDataModel.GetInstance().CurrentSensorId;
        }
        /// <summary>
        /// The task runs the fetch and then AllReload, and Wait makes this method return only after
        /// both finish. PropertyChanged is therefore raised on the task's thread, not the caller's.
        /// </summary>
        public void GetSensorDataNow()
        {
            var doGet = new Task(() =>
            {
                UserDataModel.GetInstance().GetSensorDataNow();
                AllReload();
            });

            doGet.Start();
            doGet.Wait();
        }

        /// <summary>
        /// Also raises the computed properties EnvAdvisorStr and CurrentTempHumidData, because they
        /// have no setters to announce their own changes. DataD and ConfortableZoneData are not
        /// raised here.
        /// </summary>
        private void AllReload()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DatetimeStr"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DataN"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Co2"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Temperature"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Humidity"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EnvAdvisorStr"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SensorName"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentTempHumidData"));
        }

        /// <summary>
        /// Rebuilt on every get from Uty's points, mapping X to Temp and Y to Humid, so each read
        /// returns a new collection instance.
        /// </summary>
        public ObservableCollection<ConfortablePoint> ConfortableZoneData
        {
            get
            {
                var coll = new ObservableCollection<ConfortablePoint>();

                foreach (var pt in Uty.GetConfortbleZonePoints())
                {
                    coll.Add(new ConfortablePoint { Temp = pt.X, Humid = pt.Y });
                }

                return coll;
            }
        }

        /// <summary>
        /// Always holds one point; with no reading it is (0, 0).
        /// </summary>
        public ObservableCollection<ConfortablePoint> CurrentTempHumidData
        {
            get
            {
                var sensordata = UserDataModel.GetInstance().CurrentSensorDataNow;
                return new ObservableCollection<ConfortablePoint>
                {
                    new ConfortablePoint { Temp = sensordata?.Temperature ?? 0, Humid = sensordata?.Humidity ?? 0 }
                };
            }
        }

        public string EnvAdvisorStr
        {
            get
            {
                return UpdateAdvisor();
            }
        }


        /// <summary>
        /// Corners of the winter comfort zone, with X as temperature and Y as humidity to match the
        /// point built in UpdateAdvisor. The summer set below shifts each corner warmer, e.g. the
        /// first corner moves from 19.5 to 22.5.
        /// </summary>
        private PointF POINT1w = new PointF(19.5f, 86.5f);
        private PointF POINT2w = new PointF(23.5f, 58.3f);
        private PointF POINT3w = new PointF(20.5f, 29.3f);
        private PointF POINT4w = new PointF(24.5f, 23.0f);

        private PointF POINT1s = new PointF(22.5f, 79.5f);
        private PointF POINT2s = new PointF(26.0f, 57.3f);
        private PointF POINT3s = new PointF(23.5f, 24.4f);
        private PointF POINT4s = new PointF(27.0f, 19.8f);

        /// <summary>
        /// Fixed thresholds that apply in both seasons. Each one marks the corner of an open
        /// quadrant tested with strict comparisons in UpdateAdvisor.
        /// </summary>
        private PointF POINT_HEATSTROKE    = new PointF(30.0f, 60.0f);
        private PointF POINT_DEHYDRATION   = new PointF(28.0f, 40.0f);
        private PointF POINT_RHEUMATICPAINS= new PointF(20.0f, 60.0f);
        private PointF POINT_RESPIRATORY   = new PointF(20.0f, 40.0f);

        public class ConfortablePoint
        {
            public double Temp { get; set; }
            public double Humid { get; set; }
        }

        /// <summary>
        /// Checks run in order, and the first match wins. With readings of 31 and 35, for example,
        /// the heatstroke check fails (35 is not above 60) and the dehydration check succeeds (31
        /// &gt; 28, 35 &lt; 40). Values exactly on a threshold fail the strict tests, so 30 and 60
        /// falls through to the later checks. If no quadrant matches, the result is the
        /// uncomfortable zone text.
        /// </summary>
        private string UpdateAdvisor()
        {
            PointF POINT1; 
            PointF POINT2; 
            PointF POINT3; 
            PointF POINT4; 

            // Uty.IsSummer picks which corner set is passed to the comfort test; the risk
            // thresholds do not change with the season.
            if (Uty.IsSummer())
            {
                POINT1 = POINT1s;
                POINT2 = POINT2s;
                POINT3 = POINT3s;
                POINT4 = POINT4s;
            }
            else
            {
                POINT1 = POINT1w;
                POINT2 = POINT2w;
                POINT3 = POINT3w;
                POINT4 = POINT4w;
            }

            // Temperature and Humidity each re-read the singleton, so the zero check and this
            // point use values read at slightly different moments.
            var pt = new PointF((float)Temperature, (float)Humidity);
            
            // センサーからのデータがないときはリターン
            if(Temperature == 0 && Humidity == 0)
            {
                return " - ";
            }
            // 快適レンジにいるとき
            if (Uty.IsConfortable(POINT1, POINT2, POINT3, POINT4, pt))
            {
                return Resources.AppResources.STR_COMFORTABLE_ZONE;
            }
            else if(pt.X > POINT_HEATSTROKE.X && pt.Y > POINT_HEATSTROKE.Y)
            {
                return Resources.AppResources.STR_HEAT_STROKE_ZONE;
            }
            else if (pt.X > POINT_DEHYDRATION.X && pt.Y < POINT_DEHYDRATION.Y)
            {
                return Resources.AppResources.STR_DEHYDRATION_ZONE;
            }
            else if (pt.X < POINT_RHEUMATICPAINS.X && pt.Y > POINT_RHEUMATICPAINS.Y)
            {
                return Resources.AppResources.STR_RHEUMATISM_ZONE;
            }
            else if (pt.X < POINT_RESPIRATORY.X && pt.Y < POINT_RESPIRATORY.Y)
            {
                return Resources.AppResources.STR_RESPIRATORY_ZONE;
            }
            else
            {
                return Resources.AppResources.STR_UNCOMFORTABLE_ZONE;
            }
        }
    }
}
