/*
 * Lets the user choose a date range, fetches the sensor's per-day CSV files from an S3 bucket and
 * shares them as one joined file. The constructor sets up the view model, the S3 client and the
 * date pickers. The button handler locks the UI through startIndicator and starts a background
 * task. That task asks the API for the range's file entries, downloads each one through
 * ReadS3BucketAsync, joins them and writes the result to local app storage. It then hands the file
 * to the platform share sheet on the main thread, and stopIndicator unlocks the UI on every path
 * that ends the work.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Amazon;
using Amazon.S3;
using Amazon.S3.Util;
using ZXing.Net.Mobile.Forms;
using WiFiCO2Sensor.Resources;

using Rectangle = System.Drawing.Rectangle;

namespace WiFiCO2Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaveCsvPage : ContentPage
    {
        private const string BUCKET_NAME = "wfco2logs-csv";
        private SensorDataPageViewModel vm;
        /// <summary>
        /// Static, so each new page replaces the client that every instance uses; ReadS3BucketAsync
        /// reads it for both the bucket check and the download.
        /// </summary>
        private static IAmazonS3 m_client;

        public SaveCsvPage()
        {
            InitializeComponent();
            vm = new SensorDataPageViewModel();
            // The client is pinned to the Tokyo region endpoint, so the bucket lookups and
            // downloads go there.
            AmazonS3Config config = new AmazonS3Config();
            config.RegionEndpoint = RegionEndpoint.APNortheast1;
            m_client = AWSHelper.GetS3Client(config);

            DateTime todayDate = DateTime.Today;

            // Defaults to a four-day window ending yesterday: if today is day D, the start is D-4
            // and the end is D-1.
            DateTime startDate = todayDate.AddDays(-4);
            DateTime endDate = todayDate.AddDays(-1);
            this.startDatePicker.Date = startDate;
            this.startDatePicker.MinimumDate = new DateTime(2021, 02, 01);
            // Both pickers stop at yesterday, so today's data can't be asked for. The end picker
            // has no minimum, so an end before the start isn't blocked here.
            this.startDatePicker.MaximumDate = todayDate.AddDays(-1);
            this.endDatePicker.Date = endDate;
            this.endDatePicker.MaximumDate = todayDate.AddDays(-1);

            // 画面サイズが小さい場合、フォントを小さくする
            resizeFont();

        }

        void resizeFont()
        {
            double width = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Width;
            // The display width is in device pixels, not layout units, so the 640 threshold
            // depends on screen density.
            if(width <= 640)
            {
                this.SavePeriod.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

            }
        }


        /// <summary>
        /// The indicator is started first so the button and pickers are disabled before the
        /// background work begins, which blocks a second press.
        /// </summary>
        void OnSaveCsvDayDataButtonClicked(object sender, EventArgs args)
        {
            startIndicator();
            SaveCsvFile();
        }


        void SaveCsvFile()
        {
            // Only the picker's date part is used, so the time is always midnight, with a literal
            // Z appended to the string.
            string startDateString = this.startDatePicker.Date.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
            string endDateString = this.endDatePicker.Date.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");

            async Task AsyncCreateCsvFile()
            {
                DataClass.GetCsvDataDayResponse resp = AWSHelper.API.GetCsvDataDay(vm.SensorId, startDateString, endDateString);
                // With no entries, the UI is unlocked and a no-data alert is shown, and no file is
                // written.
                if (resp.urlList.Count == 0)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        this.stopIndicator();
                        await DisplayAlert(AppResources.STR_ERR, AppResources.STR_CSV_NODATA, AppResources.STR_OK);
                    });
                    return;
                }

                // The joined file's name takes its dates from the first and last entries' datetime
                // values, so the list is assumed to be in date order.
                DateTime startTime = DateTime.Parse(resp.urlList[0].datetime);
                string startdate = startTime.ToString("yyyy-MM-dd");
                DateTime endTime = DateTime.Parse(resp.urlList[resp.urlList.Count - 1].datetime);
                string enddate = endTime.ToString("yyyy-MM-dd");
                string csvFileNameToSend = "airmil2w_" + vm.SensorName + "_" + startdate + "_" + enddate + "_day.csv";

                string csvFileNameToSendFullPath = Path.Combine(System.Environment.GetFolderPath(
                                    System.Environment.SpecialFolder.LocalApplicationData),
                                    csvFileNameToSend);
                string[] filedatalines = new string[0];
                string[] filedatalinesWork = new string[0];

                // Each download comes back as all of its lines. For example, three files of 10
                // lines each (header plus 9 rows) give 10 + 9 + 9 = 28 lines.
                for (int i = 0; i < resp.urlList.Count; i++)
                {
                    filedatalines = await ReadS3BucketAsync(BUCKET_NAME, resp.urlList[i]);
                    // Only the first file keeps its first line, on the assumption that each file
                    // starts with the same header row.
                    if (i != 0)
                    {
                        filedatalines = filedatalines.Skip(1).ToArray();
                    }

                    filedatalinesWork = filedatalinesWork.Concat(filedatalines).ToArray();

                }
                // The file is overwritten if it exists, so running the same range again replaces
                // the earlier export.
                File.WriteAllLines(csvFileNameToSendFullPath, filedatalinesWork);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    this.stopIndicator();
                    try
                    {
                        Rectangle source = Rectangle.Empty;
                        // On an iPad the share sheet is shown as a popover and needs an anchor, so
                        // a small rectangle near the top is supplied; elsewhere it stays empty.
                        if (IsIpad)
                        {
                            source = new Rectangle(0, 20, 0, 0);
                        }

                        // Android sharing goes through a platform service got from
                        // DependencyService, while other platforms use Xamarin.Essentials Share
                        // directly.
                        if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
                        {
                            Xamarin.Essentials.ShareFileRequest req = new Xamarin.Essentials.ShareFileRequest
                            {
                                Title = csvFileNameToSend,
                                File = new Xamarin.Essentials.ShareFile(csvFileNameToSendFullPath),
                                PresentationSourceBounds = source
                            };
                            await DependencyService.Get<IShareFile>().RequestAsyncDroid(req);
                        }
                        else
                        {
                            Xamarin.Essentials.ShareFileRequest req = new Xamarin.Essentials.ShareFileRequest
                            {
                                Title = csvFileNameToSend,
                                File = new Xamarin.Essentials.ShareFile(csvFileNameToSendFullPath),
                                PresentationSourceBounds = source
                            };
                            await Xamarin.Essentials.Share.RequestAsync(req);
                        }

                    }
                    catch (Exception ex)
                    {
                        // Only share failures land here; errors while fetching or writing are
                        // caught by the outer task's handler instead.
                        await DisplayAlert(AppResources.STR_ERR, AppResources.STR_UNEXPECTED_ERROR, AppResources.STR_OK);
                    }
                });

                return;
            };
            // The work runs on a thread-pool task rather than the UI thread; all UI updates inside
            // it are routed back through Device.BeginInvokeOnMainThread. A failure stops the
            // indicator and is shown as an error.
            Task update = new Task(async () =>
            {
                try
                {
                    await AsyncCreateCsvFile();
                }
                catch (Exception)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        this.stopIndicator();
                        await DisplayAlert(AppResources.STR_ERR, AppResources.STR_UNEXPECTED_ERROR, AppResources.STR_OK);
                    });
                }
            });
            update.Start();
        }

        private bool IsIpad
        {
            get => Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS && Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Tablet;
        }

        /// <summary>
        /// Returns the lines of one day's CSV, named by csvData.CsvDay, by downloading it into a
        /// temp file and reading that file back.
        /// </summary>
        private async Task<string[]> ReadS3BucketAsync(string bucketName, DataClass.CsvData csvData)
        {
            string[] filedatalines = new string[0];
            // The same temp file name is used for every call, so the downloads are run one after
            // another and each one overwrites the last.
            string tempfileName = "tempFile.csv";
            string tempFileFullPath = Path.Combine(System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.LocalApplicationData),
                tempfileName);

            try
            {
                if (await AmazonS3Util.DoesS3BucketExistV2Async(m_client, bucketName))
                {
                    await m_client.DownloadToFilePathAsync(bucketName, csvData.CsvDay, tempFileFullPath, null, default(System.Threading.CancellationToken));
                    // If the bucket check is false, an empty array is returned and that day adds no
                    // lines to the joined file. A failed download is passed on to the caller.
                    filedatalines = File.ReadAllLines(tempFileFullPath);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

            return filedatalines;
        }

        /// <summary>
        /// Shows the overlay and spinner and disables every input until stopIndicator reverses each
        /// step.
        /// </summary>
        void startIndicator()
        {
            this.frLayer.IsVisible = true;
            this.Indicator.IsRunning = true;
            this.CsvDaybutton.IsEnabled = false;
            this.startDatePicker.IsEnabled = false;
            this.endDatePicker.IsEnabled = false;
        }

        void stopIndicator()
        {
            this.Indicator.IsRunning = false;
            this.frLayer.IsVisible = false;
            this.CsvDaybutton.IsEnabled = true;
            this.startDatePicker.IsEnabled = true;
            this.endDatePicker.IsEnabled = true;
        }
    }
}
