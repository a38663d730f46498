/*
 * Swaps the detail pane of a flyout shell for a new navigation page. At startup and in PopRoot, it
 * shows the sensor data page when any sensors exist and the add-sensor page otherwise. Picking a
 * flyout list item builds a page of that item's target type. For a sensor item, the item's id is
 * first stored in the shared user data model.
 */
using System;
using Xamarin.Forms;
using Syncfusion.SfChart.XForms;

namespace WiFiCO2Sensor
{
    public partial class MainPage : FlyoutPage
    {

        private int previousIndex;

        public MainPage()
        {
            InitializeComponent();
            flyoutPage.listView.ItemSelected += OnItemSelected;

            if (flyoutPage.Sensors.Count != 0)
            {
                Detail = new NavigationPage(new SensorDataPage());
                (Detail as NavigationPage).BarBackgroundColor = Color.FromRgb(0, 154, 210);
            }

            else 
            {
                Detail = new NavigationPage(new AddSensorPage());
                (Detail as NavigationPage).BarBackgroundColor = Color.FromRgb(0, 154, 210);
            }

        }

        public void PopRoot()
        {
            // 選択を外し、同じ項目をもう一度選べるようにする
            flyoutPage.listView.SelectedItem = null;
            if (flyoutPage.Sensors.Count != 0)
            {
                Detail = new NavigationPage(new SensorDataPage());
                (Detail as NavigationPage).BarBackgroundColor = Color.FromRgb(0, 154, 210);
            }

            else
            {
                Detail = new NavigationPage(new AddSensorPage());
                (Detail as NavigationPage).BarBackgroundColor = Color.FromRgb(0, 154, 210);
            }
        }

        public void ReloadFlyoutPage()
        {
            flyoutPage.ReloadFlyoutPage();
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            previousIndex = e.SelectedItemIndex;
            FlyoutPageItem item = e.SelectedItem as FlyoutPageItem;
            if (item != null)
            {
                Page page;
                if(item.TargetType == typeof(SensorDataPage))
                {
                    // This must run before the page is created so the new page sees the chosen
                    // sensor.
                    UserDataModel.GetInstance().CurrentSensorId = item.SensorId;
                }

                // The target type needs a public parameterless constructor, or this call throws.
                page = (Page)Activator.CreateInstance(item.TargetType);
                Detail = new NavigationPage(page);
                (Detail as NavigationPage).BarBackgroundColor = Color.FromRgb(0, 154, 210); 
            }
            // This also runs when the selection is cleared to null, so the flyout still closes.
            IsPresented = false;
        }
    }
}
