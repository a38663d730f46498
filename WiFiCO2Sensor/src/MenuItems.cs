/*
 * Holds one row of a sensor notification settings menu: its key, titles, threshold and duration
 * values, descriptions and visibility flags. Only EntryEnableSetting and EnableNotification raise
 * PropertyChanged when set, so changes to any other property after binding are not announced to
 * listeners. Equality is decided by Key alone.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace WiFiCO2Sensor
{
    public class MenuItems : INotifyPropertyChanged
    {
        public SENSOR_MENU_INDEX Key { get; set; }
        public bool AreaTitleVisible { get; set; }
        public string AreaTitle { get; set; }
        public string CellTitle { get; set; }
        public int NotificationValue { get; set; }
        public int DurationValue { get; set; }
        public string NotifyConditionDescription { get; set; }
        public string NotifyDurationDescription { get; set; }
        public bool EntryVisibleSetting { get; set; }
        private bool _entryEnableSetting;
        public bool EntryEnableSetting
        {
            get { return _entryEnableSetting; }
            set
            {
                _entryEnableSetting = value;
                // Raised on every assignment, even when the new value equals the old one.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EntryEnableSetting"));
            }
        }
        private bool _enableNotification;
        public bool EnableNotification
        {
            get { return _enableNotification; }
            set
            {
                _enableNotification = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EnableNotification"));
            }
        }
        public string SwitchName { get; set; }
        public int MaxLength { get; set; }

        public ICommand ToggleIsOwnedCommand { get; set; }

        // INotifyPropertyChanged インターフェスの実装
        public event PropertyChangedEventHandler PropertyChanged;

        public override bool Equals(object obj)
        {
            // A null argument or any object that is not a MenuItems makes the comparison false.
            if (!(obj is MenuItems))
            {
                return false;
            }

            // Titles and values are ignored, so two items with the same Key but different
            // CellTitle compare equal.
            return this.Key == (obj as MenuItems).Key;
        }
    }
}
