/*
 * Keeps one process-wide model of the signed-in user's sensors and readings. GetSensors refreshes
 * the map and the list together. The current sensor is the chosen id, or the first listed sensor
 * when none is chosen or the chosen one has disappeared. GetSensorDataNow and
 * GetSensorDataDayLatest fetch data for that sensor, so GetSensors should run first.
 * AllSensorsClear resets everything on sign-out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WiFiCO2Sensor
{
    /// <summary>
    /// サインイン中のユーザのセンサーと測定データ(アプリで一つ)
    /// </summary>
    public class UserDataModel
    {
        /// <summary>
        /// Created eagerly by the static initializer, and the private constructor keeps it the only
        /// instance.
        /// </summary>
        private static readonly UserDataModel instance = new UserDataModel();

        public static UserDataModel GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// センサーIDをキーにしたセンサー設定
        /// </summary>
        public Dictionary<string, DataClass.SensorSettings> Sensors { get; private set; } = new Dictionary<string, DataClass.SensorSettings>();

        /// <summary>
        /// クラウドが返した順のセンサー(メニューの行)
        /// </summary>
        public List<DataClass.SensorSettings> SensorList { get; private set; } = new List<DataClass.SensorSettings>();

        private string currentSensorId;

        /// <summary>
        /// 選ばれていないときはセンサー一覧の先頭
        /// </summary>
        public string CurrentSensorId
        {
            // The setter also accepts null, which restores the first-sensor fallback.
            get { return currentSensorId ?? SensorList.FirstOrDefault()?.sensorId; }
            set { currentSensorId = value; }
        }

        public DataClass.SensorSettings CurrentSensor
        {
            get
            {
                var id = CurrentSensorId;
                DataClass.SensorSettings sensor = null;
                if (id != null)
                {
                    // An id that is missing from Sensors leaves sensor null, so callers must
                    // handle null.
                    Sensors.TryGetValue(id, out sensor);
                }
                return sensor;
            }
        }

        /// <summary>
        /// 現在のセンサーの最新値。オフラインのときはnull
        /// </summary>
        public DataClass.SensorData CurrentSensorDataNow { get; private set; }

        /// <summary>
        /// グラフがこのインスタンスにバインドするため、作り直さずに中身だけ入れ替える
        /// </summary>
        public ObservableCollection<DataClass.SensorData> CurrentSensorDataDay { get; } = new ObservableCollection<DataClass.SensorData>();

        private UserDataModel()
        {
        }

        /// <summary>
        /// センサー一覧を取得する。取得できなかったときは今の一覧のまま
        /// </summary>
        public void GetSensors()
        {
            DataClass.GetSensorsResponse resp;
            try
            {
                resp = AWSHelper.API.GetSensors();
            }
            catch (Exception)
            {
                return;
            }
            if (resp == null || !resp.IsSuccess)
            {
                return;
            }

            // A successful reply that contains no sensors empties both collections.
            var sensors = resp.sensors ?? new Dictionary<string, DataClass.SensorSettings>();
            // Sensors and SensorList are replaced rather than changed in place, so anyone holding
            // the old references keeps stale data.
            Sensors = sensors;
            SensorList = sensors.Values.ToList();

            // 現在のセンサーが無くなっていれば選び直す(先頭のセンサーになる)
            if (currentSensorId != null && !sensors.ContainsKey(currentSensorId))
            {
                currentSensorId = null;
            }
        }

        public void GetSensorDataNow()
        {
            var id = CurrentSensorId;
            if (id == null)
            {
                CurrentSensorDataNow = null;
                return;
            }
            // Unlike GetSensors, this method lets exceptions from the call reach the caller, and a
            // null reply leaves CurrentSensorDataNow null.
            CurrentSensorDataNow = AWSHelper.API.GetSensorDataNow(id, "0")?.sensor;
        }

        /// <summary>
        /// 最新のデータがある日の測定値を取得する(開始・終了を指定しないとクラウドはその日を返す)
        /// </summary>
        public void GetSensorDataDayLatest()
        {
            var id = CurrentSensorId;
            List<DataClass.SensorData> data = null;
            if (id != null)
            {
                data = AWSHelper.API.GetSensorDataDay(id, null, null)?.data;
            }

            // Cleared even when the fetch fails, so the graph goes empty instead of showing
            // another sensor's day.
            CurrentSensorDataDay.Clear();
            if (data != null)
            {
                foreach (var d in data)
                {
                    CurrentSensorDataDay.Add(d);
                }
            }
        }

        /// <summary>
        /// 最初の測定値から最後の測定値までの時間。2件未満ならZero
        /// </summary>
        public TimeSpan CurrentSensorDataDaySpan()
        {
            var data = CurrentSensorDataDay.ToList();
            if (data.Count < 2)
            {
                return TimeSpan.Zero;
            }
            // Assumes the oldest reading comes first: readings at 00:10 and 23:50 give 23:40,
            // while reversed order gives a negative span.
            return data[data.Count - 1].Time - data[0].Time;
        }

        /// <summary>
        /// ログアウト時にセンサーと測定データを破棄する
        /// </summary>
        public void AllSensorsClear()
        {
            Sensors = new Dictionary<string, DataClass.SensorSettings>();
            SensorList = new List<DataClass.SensorSettings>();
            // Goes through the setter, so the getter falls back to the now-empty list and returns
            // null.
            CurrentSensorId = null;
            CurrentSensorDataNow = null;
            CurrentSensorDataDay.Clear();
        }
    }
}
