/*
 * Shows the latest sensor readings and three time charts (temperature, humidity, CO2) that all
 * plot the view model's DataD collection. The constructor sets up bindings, builds a tooltip, a
 * line series and a zoom/pan behavior for each chart using theme-based colors, starts a 300-second
 * refresh timer and subscribes to app resume and sleep messages. Each data fetch runs
 * vm.GetSensorDataNow on a background Task, then updates controls on the main thread and clears
 * both busy flags there. OnAppearing checks network access and refreshes tokens before its first
 * fetch. The tab view switches between the current readings at index 0 and the charts at indices 1
 * to 3.
 */
using System;
using System.Threading.Tasks;
using Syncfusion.SfChart.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WiFiCO2Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDataPage : ContentPage
    {
        /// <summary>
        /// Single view model shared by the page, the three value labels and all three chart series.
        /// </summary>
        readonly SensorDataPageViewModel vm;
        readonly ChartZoomPanBehaviorExt tempBehavior;
        readonly ChartZoomPanBehaviorExt humiBehavior;
        readonly ChartZoomPanBehaviorExt co2Behavior;
        /// <summary>
        /// Not readonly because the sleep handler stops and nulls it and the resume handler
        /// recreates it; null means no timer is running.
        /// </summary>
        RefreshTimer refreshTimer;

        public SensorDataPage()
        {
            InitializeComponent();

            vm = new SensorDataPageViewModel();
            this.BindingContext = vm;
            // Setting the context directly on these labels keeps them bound to vm, whatever
            // context they would otherwise inherit from their XAML parents.
            co2Label.BindingContext = vm;
            tempLabel.BindingContext = vm;
            humiLabel.BindingContext = vm;

            Color chartBackGroundColor = Color.White;
            Color chartBorderColor = Color.Maroon;

            // The theme is read once here, so a theme change after the page is built does not
            // recolor the tooltips.
            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                chartBackGroundColor = Color.Black;
                chartBorderColor = Color.LightGreen;
            }

            ChartTooltipBehavior tempTooltipBehavior = new ChartTooltipBehavior()
            {
                BorderColor = chartBorderColor,
                BackgroundColor = chartBackGroundColor,
                BorderWidth = 3
            };

            // This is the only series that sets ListenPropertyChange, so only it is set to react
            // to property changes on items already in DataD.
            var tempLineSeries = new FastLineSeries()
            {
                XBindingPath = "Time",
                YBindingPath = "Temperature",
                EnableTooltip = true,
                ListenPropertyChange = true,
                ItemsSource = vm.DataD,
                TooltipTemplate = CreateDataTemplate("Temperature", "℃")
            };

            tempBehavior = new ChartZoomPanBehaviorExt();
            // All three zoom/pan behaviors send their scroll-end events to the same handler,
            // Chart_OnScrollEnd.
            tempBehavior.OnScrollEnd += Chart_OnScrollEnd;

            temperatureChart.ChartBehaviors.Add(tempTooltipBehavior);
            temperatureChart.Series.Add(tempLineSeries);
            temperatureChart.ChartBehaviors.Add(tempBehavior);

            temperatureChart.PrimaryAxis.LabelCreated += (sender, e) =>
            {
                string str = e.LabelContent;
            };

            ChartTooltipBehavior humiTooltipBehavior = new ChartTooltipBehavior()
            {
                BorderColor = chartBorderColor,
                BackgroundColor = chartBackGroundColor,
                BorderWidth = 3
            };

            var humiLineSeries = new FastLineSeries()
            {
                XBindingPath = "Time",
                YBindingPath = "Humidity",
                EnableTooltip = true,
                ItemsSource = vm.DataD,
                TooltipTemplate = CreateDataTemplate("Humidity", "%")
            };

            humiBehavior = new ChartZoomPanBehaviorExt();
            humiBehavior.OnScrollEnd += Chart_OnScrollEnd;

            humidityChart.ChartBehaviors.Add(humiTooltipBehavior);
            humidityChart.Series.Add(humiLineSeries);
            humidityChart.ChartBehaviors.Add(humiBehavior);

            ChartTooltipBehavior co2TooltipBehavior = new ChartTooltipBehavior()
            {
                BorderColor = chartBorderColor,
                BackgroundColor = chartBackGroundColor,
                BorderWidth = 3
            };

            var co2LineSeries = new FastLineSeries()
            {
                XBindingPath = "Time",
                YBindingPath = "CO2",
                EnableTooltip = true,
                ItemsSource = vm.DataD,
                TooltipTemplate = CreateDataTemplate("CO2", "ppm")
            };

            co2LineSeries.ItemsSource = vm.DataD;
            co2LineSeries.TooltipTemplate = CreateDataTemplate("CO2", "ppm");

            co2Behavior = new ChartZoomPanBehaviorExt();
            co2Behavior.OnScrollEnd += Chart_OnScrollEnd;

            co2Chart.ChartBehaviors.Add(co2TooltipBehavior);
            co2Chart.Series.Add(co2LineSeries);
            co2Chart.ChartBehaviors.Add(co2Behavior);

            // 300 seconds is a five-minute interval with GetDataNow as the callback. The resume
            // handler creates a timer only when this field is null, so resuming without an earlier
            // sleep does not start a second timer.
            refreshTimer = new RefreshTimer(TimeSpan.FromSeconds(300), GetDataNow);
            refreshTimer.Start();

            receiveMessage();

            // Must run after InitializeComponent because it sets font sizes on controls declared
            // in XAML.
            resizeFont();
        }

        /// <summary>
        /// This is async void, so callers do not wait for it. The network alert and the token
        /// refresh both finish before the first fetch starts.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Without internet access the page warns the user, asks the main window to close and
            // goes no further. So does a failed token refresh.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_WARNING,
                     WiFiCO2Sensor.Resources.AppResources.STR_INVALID_NETWORK,
                     WiFiCO2Sensor.Resources.AppResources.STR_OK);

                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                return;
            }

            try
            {
                // Any exception from the token refresh gets the same invalid-network alert and
                // exit path as having no connection.
                AWSHelper.RefreshTokens();
            }
            catch (Exception)
            {
                await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_WARNING,
                    WiFiCO2Sensor.Resources.AppResources.STR_INVALID_NETWORK,
                    WiFiCO2Sensor.Resources.AppResources.STR_OK);

                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                return;
            }

            // GetDataNow's main-thread step clears this flag once the fetch returns.
            vm.IsBusy = true;
            GetDataNow();

            // The Task is started without being awaited, so OnAppearing returns while the flyout
            // reload still runs on a thread-pool thread.
            Task reloadTask = new Task(() =>
            {
                ((App)Application.Current).ReloadFlyoutPage();
            });
            reloadTask.Start();


        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void PressMeButton_Clicked(object sender, EventArgs e)
        {
            vm.IsBusy = true;
            GetDataNow();
        }

        /// <summary>
        /// Called when android backButton pressed
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            var tabview = this.FindByName<Syncfusion.XForms.TabView.SfTabView>("tabView");

            // When a chart tab is showing, the back button returns to the first tab and returning
            // true stops the page from being popped.
            if (tabview.SelectedIndex != 0)
            {
                tabview.SelectedIndex = 0;
                return true;
            }

            // The alert is asynchronous but this override must return at once. It returns true
            // now, and the exit confirmation runs later on the main thread. Only OK calls the base
            // handler and closes the main window.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_CONFRIRMATION,
                    WiFiCO2Sensor.Resources.AppResources.STR_CONFIRM_FINISH,
                    WiFiCO2Sensor.Resources.AppResources.STR_OK,
                    WiFiCO2Sensor.Resources.AppResources.STR_CANCEL) == true)
                {
                    base.OnBackButtonPressed();
                    System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                }
            });

            return true;
        }

        private void PullToRefresh_Refreshing(object sender, EventArgs e)
        {
            // The spinner set here is turned off by GetDataNow's main-thread step after the fetch.
            pullToRefresh.IsRefreshing = true;
            GetDataNow();
        }

        /// <summary>
        /// Runs the fetch on a background Task so the UI thread is not blocked. Control updates are
        /// posted back to the main thread, because controls must be changed there. The colour step
        /// runs only after GetSensorDataNow returns. It then resets both IsRefreshing and IsBusy,
        /// whichever caller set them.
        /// </summary>
        private void GetDataNow()
        {
            Task task = new Task(() =>
            {
                vm.GetSensorDataNow();
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The doughnut colour follows the CO2 level: below 700 is green, 700 to 999 is
                    // orange, 1000 or more is red. For example, a reading of 850 fails the first
                    // test and passes the second, giving orange.
                    if (vm.Co2 < 700)
                    {
                        co2Doughnut.Color = Color.Green;
                    }
                    else if (vm.Co2 < 1000)
                    {
                        co2Doughnut.Color = Color.Orange;
                    }
                    else
                    {
                        co2Doughnut.Color = Color.Red;
                    }
                    pullToRefresh.IsRefreshing = false;
                    vm.IsBusy = false;
                });
            });
            task.Start();
        }

        private void TabView_SelectionChanged(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            // Every chart tab (any index other than 0) reloads the latest daily data. Index 0
            // refreshes the current readings instead.
            if (e.Index != 0)
            {
                vm.IsBusy = true;
                Task task = new Task(() =>
                {
                    UserDataModel.GetInstance().GetSensorDataDayLatest();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var timeSpan = UserDataModel.GetInstance().CurrentSensorDataDaySpan();
                        // A zero span means there is no daily data, so all three charts are hidden
                        // and their no-data texts are shown together.
                        bool empty = timeSpan == TimeSpan.Zero;

                        temperatureChart.IsVisible = !empty;
                        tempTextNoData.IsVisible = empty;
                        humidityChart.IsVisible = !empty;
                        humiTextNoData.IsVisible = empty;
                        co2Chart.IsVisible = !empty;
                        co2TextNoData.IsVisible = empty;

                        // The zoom factor is one divided by the number of days, so the visible
                        // window covers about one day. For example, a 4-day span gives a zoom of
                        // 0.25. A span of one day or less leaves the zoom factors unchanged.
                        if (timeSpan.TotalDays > 1)
                        {
                            var zoom = 1d / timeSpan.TotalDays;
                            temperatureChart.PrimaryAxis.ZoomFactor = zoom;
                            humidityChart.PrimaryAxis.ZoomFactor = zoom;
                            co2Chart.PrimaryAxis.ZoomFactor = zoom;
                        }

                        vm.IsBusy = false;
                    });
                });
                task.Start();
            }
            else
            {
                vm.IsBusy = true;
                GetDataNow();
            }
        }

        private void Chart_OnScrollEnd(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Picks the theme colours once, when the template is created. The factory then builds a
        /// new tooltip view each time it is used: the date bound to Time on top, and below it a row
        /// with the value, bound to the property named in value, followed by the fixed unit text.
        /// </summary>
        DataTemplate CreateDataTemplate(string value, string unit)
        {
            Color tooltipBackGroundColor = Color.White;
            Color tooltipTextColor = Color.Black;

            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                tooltipBackGroundColor = Color.Black;
                tooltipTextColor = Color.White;
            }

            return new DataTemplate(() =>
            {
                var tootipStackV = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                };

                var tootipStackH = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = tooltipBackGroundColor
                };

                Label tooltipDateLabel = new Label()
                {
                    TextColor = tooltipTextColor
                };

                Label tooltipValueLabel = new Label()
                {
                    TextColor = tooltipTextColor
                };

                Label tooltipUnitLabel = new Label()
                {
                    Text = unit,
                    TextColor = tooltipTextColor
                };

                tooltipDateLabel.SetBinding(Label.TextProperty, "Time");
                tooltipValueLabel.SetBinding(Label.TextProperty, value);

                tootipStackH.Children.Add(tooltipValueLabel);
                tootipStackH.Children.Add(tooltipUnitLabel);

                tootipStackV.Children.Add(tooltipDateLabel);
                tootipStackV.Children.Add(tootipStackH);

                return tootipStackV;
            });
        }

        /// <summary>
        /// Converts seconds since the Unix epoch to the device's local time. For example, 0 gives
        /// the epoch in the local time zone. DateTimeOffset throws ArgumentOutOfRangeException for
        /// values outside its range.
        /// </summary>
        public static DateTime FromUnixTime(long unixTime)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
        }

        async void OnSensorMenuClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SensorSettingPage());
        }

        async void OnTappedAdvisorLabel(object sender, EventArgs args)
        {
            // A null reading is treated as the sensor being offline. The advisor page opens only
            // when a current temperature and humidity exist.
            var sensorData = UserDataModel.GetInstance().CurrentSensorDataNow;

            if (sensorData != null)
            {
                await Navigation.PushAsync(new AdvisorGraphPage(sensorData.Temperature, sensorData.Humidity));
            }
            else
            {
                await DisplayAlert(WiFiCO2Sensor.Resources.AppResources.STR_CONFRIRMATION,
                    WiFiCO2Sensor.Resources.AppResources.STR_SENSOR_OFFLINE,
                    WiFiCO2Sensor.Resources.AppResources.STR_OK);
            }
        }

        /// <summary>
        /// Both subscriptions use this page as the subscriber. Resume fetches at once and restarts
        /// the timer only if sleep had cleared it. Sleep stops the timer and nulls it so resume can
        /// detect that.
        /// </summary>
        void receiveMessage()
        {
            MessagingCenter.Subscribe<App>(this, "AppOnResume", (sender) =>
            {
                GetDataNow();
                if (refreshTimer == null)
                {
                    refreshTimer = new RefreshTimer(TimeSpan.FromSeconds(300), GetDataNow);
                    refreshTimer.Start();
                }
            });

            MessagingCenter.Subscribe<App>(this, "AppOnSleep", (sender) =>
            {
                if (refreshTimer != null)
                {
                    refreshTimer.Stop();
                    refreshTimer = null;
                }
            });
        }

        /// <summary>
        /// Tablets get Subtitle-sized headers. iOS uses fixed sizes when the display width is 640
        /// or less. Other platforms scale fonts to the display height in device-independent units.
        /// Displays above each limit keep their XAML sizes.
        /// </summary>
        void resizeFont()
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                PageTitle.FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label));

                TabViewAll.TitleFontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label));
                TabViewTemp.TitleFontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label));
                TabViewHumid.TitleFontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label));
                TabViewCO2.TitleFontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label));
            }
            else if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                double width;

                // MainDisplayInfo.Width is measured in pixels, so the 640 limit applies to raw
                // pixel width.
                width = DeviceDisplay.MainDisplayInfo.Width;

                if (width <= 640)
                {
                    co2TitleLabel.FontSize = 16d;
                    co2Label.FontSize = 48d;
                    tempTitleLabel.FontSize = 8d;
                    tempLabel.FontSize = 20d;
                    humiTitleLabel.FontSize = 8d;
                    humiLabel.FontSize = 20d;

                    AdvisorTitle.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    CurrentEnvironment.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

                }
            }
            else
            {
                double height;

                // Dividing by density converts pixels to device-independent units. For example,
                // 2160 pixels at density 3 gives 720, which is within 730, so co2Label gets 720/16
                // = 45, tempLabel gets 720/30 = 24 and tempTitleLabel gets 720/60 = 12.
                height = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;

                if (height <= 730)
                {
                    co2TitleLabel.FontSize = height / 35;
                    co2Label.FontSize = height / 16;
                    tempTitleLabel.FontSize = height / 60;
                    tempLabel.FontSize = height / 30;
                    humiTitleLabel.FontSize = height / 60;
                    humiLabel.FontSize = height / 30;

                    AdvisorTitle.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    CurrentEnvironment.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                }
            }
        }

        /// <summary>
        /// Tab indices map as 1 for temperature, 2 for humidity and 3 for CO2, matching the order
        /// that OnHumidClicked and OnCo2Clicked use.
        /// </summary>
        void OnTempClicked(object sender, EventArgs e)
        {
            tabView.SelectedIndex = 1;
        }

        void OnHumidClicked(object sender, EventArgs e)
        {
            tabView.SelectedIndex = 2;
        }

        void OnCo2Clicked(object sender, EventArgs e)
        {
            tabView.SelectedIndex = 3;
        }
    }
}
