// One test for each job a user does with the app, driven through the launcher's text screen, with assertions on the
// screen and on what the cloud stand-in holds afterwards.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace WiFiCO2Sensor.Tests
{
    /// <summary>
    /// Each test builds its own account from Cloud.NewAccount with a tag of its own. It adds
    /// sensors and readings through Cloud, then drives a Phone with text commands. Screen checks
    /// are string matches on the phone's text screen, and cloud checks read Cloud.Sensors() by
    /// sensor id.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Readings in most tests are placed at hours of this fixed day, and the asserted update
        /// stamps and chart points are derived from it. Changing the day changes those expected
        /// strings. The CSV test uses DateTime.Today instead, because its export range is picked
        /// relative to today.
        /// </summary>
        static readonly DateTime Day = new DateTime(2024, 5, 20);

        // Starts the phone for the cloud's account and signs in through the browser
        static Phone SignIn(Cloud cloud, string dataFolder = null, params string[] settings)
        {
            // Returns right after the tap, so callers must wait for the page they expect. Passing
            // the same dataFolder to a later Phone is how
            // Start_SignedInBeforeShowsMainPageWithSensorsMenu and
            // AppSettings_VersionLicenceLinksAndLogOut check what a restart keeps.
            var phone = new Phone(cloud.Account, dataFolder, settings);
            phone.Do("tap Sign in with Google or Apple ID");
            return phone;
        }

        // A sensor registered to the account, online, with one reading
        static string OnlineSensor(Cloud cloud, string name, double temperature = 23.4, double humidity = 45.1, int co2 = 850)
        {
            // The sensor is added with only a name. The Garage sensors in later tests pass null as
            // a second argument and get no reading.
            var id = cloud.AddSensor(name);
            // Cloud.Reading is static and takes only the sensor id, so the reading goes to that id
            // and not through the cloud instance. Each reading lands at hour 10 of Day, which is
            // the stamp LatestReading asserts.
            Cloud.Reading(id, Day.AddHours(10), temperature, humidity, co2);
            return id;
        }

        // The line of the chart series on screen, e.g. the CO2 doughnut's
        static string ChartLine(string screen, string chart) =>
            screen.Split('\n').FirstOrDefault(l => l.StartsWith("chart " + chart + ":")) ?? "";

        /// <summary>
        /// Starts without a data folder, so the phone opens signed out. The test checks that the
        /// sign-in tap prints a browser redirect to the app's scheme carrying a code, then expects
        /// the page of the account's only sensor.
        /// </summary>
        [Fact]
        public void SignIn_SignedOutStartShowsSignInAndBrowserRedirectOpensMainPage()
        {
            var cloud = new Cloud(Cloud.NewAccount("signin"));
            OnlineSensor(cloud, "Kitchen");
            using (var phone = new Phone(cloud.Account))
            {
                Assert.Contains("=== SCREEN SignInPage", phone.Screen);
                Assert.Contains("[Sign in with Google or Apple ID]", phone.Screen);
                var text = phone.Do("tap Sign in with Google or Apple ID");
                // The redirect is read from the tap's own output, not from the screen.
                Assert.Contains("[browser] -> sensorapp://redirect?code=", text);
                phone.Until("=== SCREEN SensorDataPage | Kitchen", 20);
            }
        }

        /// <summary>
        /// Two phones share one data folder. The first signs in and reaches Kitchen. The second
        /// starts on the same folder without any sign-in tap and must still reach the main page.
        /// </summary>
        [Fact]
        public void Start_SignedInBeforeShowsMainPageWithSensorsMenu()
        {
            var cloud = new Cloud(Cloud.NewAccount("restart"));
            OnlineSensor(cloud, "Kitchen");
            OnlineSensor(cloud, "Bedroom");
            var data = Phone.NewFolder();
            using (var phone = SignIn(cloud, data))
            {
                phone.Until("=== SCREEN SensorDataPage | Kitchen", 20);
            }
            // This phone is built directly, not through SignIn, so reaching SensorDataPage proves
            // the sign-in was kept in the data folder.
            using (var phone = new Phone(cloud.Account, data))
            {
                phone.Until("=== SCREEN SensorDataPage | Kitchen", 20);
                phone.Do("menu");
                Assert.Contains("=== SCREEN FlyoutMenuPage", phone.Screen);
                // Compares rows by position: Kitchen, added first, must come above Bedroom, and
                // both above Add sensor. The screen text is given as the failure message.
                Assert.True(phone.Row("Kitchen") < phone.Row("Bedroom") && phone.Row("Bedroom") < phone.Row("Add sensor"), phone.Screen);
            }
        }

        /// <summary>
        /// Opens every flyout entry in turn and ends back on Kitchen. Each sensor has its own CO2
        /// value (Bedroom 640, Kitchen 850), so waiting for that value shows the page holds the
        /// chosen sensor's reading and not the previous page's.
        /// </summary>
        [Fact]
        public void FlyoutMenu_EachEntryOpensItsPage()
        {
            var cloud = new Cloud(Cloud.NewAccount("flyout"));
            OnlineSensor(cloud, "Kitchen");
            OnlineSensor(cloud, "Bedroom", 20.5, 50.2, 640);
            using (var phone = SignIn(cloud))
            {
                phone.Until("=== SCREEN SensorDataPage | Kitchen", 20);
                phone.Do("menu");
                phone.Select("Bedroom");
                // 640 is Bedroom's CO2, set in the OnlineSensor call above; Kitchen's default is
                // 850.
                phone.Until("640", 20);
                Assert.Contains("=== SCREEN SensorDataPage | Bedroom", phone.Screen);
                phone.Do("menu");
                phone.Select("Add sensor");
                Assert.Contains("=== SCREEN AddSensorPage | Add sensor", phone.Screen);
                // The add page needs an answer OK before the menu is used again, as on the empty
                // account below.
                phone.Do("answer OK");
                phone.Do("menu");
                phone.Select("App settings");
                Assert.Contains("=== SCREEN AppSettingPage | App settings", phone.Screen);
                phone.Do("menu");
                phone.Select("Online manual");
                Assert.Contains("=== SCREEN WebManualPage | Online manual", phone.Screen);
                phone.Do("menu");
                phone.Select("Kitchen");
                phone.Until("850", 20);
                Assert.Contains("=== SCREEN SensorDataPage | Kitchen", phone.Screen);
            }

            // without sensors, Back from an entry returns to the add page, and the same entry opens again
            using (var phone = SignIn(new Cloud(Cloud.NewAccount("flyoutempty"))))
            {
                phone.Until("=== SCREEN AddSensorPage", 20);
                phone.Do("answer OK");
                phone.Do("menu");
                phone.Select("App settings");
                phone.Do("back");
                phone.Until("=== SCREEN AddSensorPage", 20);
                phone.Do("answer OK");
                phone.Do("menu");
                phone.Select("App settings");
                Assert.Contains("=== SCREEN AppSettingPage | App settings", phone.Screen);
            }
        }

        /// <summary>
        /// Checks the first reading (23.4, 45.1, 850 ppm), then adds a later reading and pulls to
        /// refresh. The values, the stamp, the advice and the CO2 gauge's colour must all change.
        /// </summary>
        [Fact]
        public void LatestReading_ShowsValuesColourBandAndAdviceAndRefreshes()
        {
            var cloud = new Cloud(Cloud.NewAccount("latest"));
            var id = OnlineSensor(cloud, "Kitchen", 23.4, 45.1, 850);
            using (var phone = SignIn(cloud))
            {
                phone.Until("850", 20);
                var first = phone.Screen;
                // Values are matched as whole lines between newlines, so 23.4 cannot be found
                // inside a longer number.
                Assert.Contains("\n23.4\n", first);
                Assert.Contains("\n45.1\n", first);
                // The stamp is formatted with the en-US "G" pattern, a short date and a 12-hour
                // time such as 10:00:00 AM for hour 10. This keeps the expected text independent
                // of the test machine's culture.
                Assert.Contains("[Updated : " + Day.AddHours(10).ToString("G", new CultureInfo("en-US")) + "]", first);
                Assert.Contains("Comfort advisor\nComfortable\n", first);

                // A reading one hour later with 31.2 degrees, 65.3 % and 1250 ppm. Waiting for
                // 1250 after the pull shows that the refresh fetched it.
                Cloud.Reading(id, Day.AddHours(11), 31.2, 65.3, 1250);
                phone.Do("pull");
                phone.Until("1250", 20);
                var second = phone.Screen;
                Assert.Contains("\n31.2\n", second);
                Assert.Contains("\n65.3\n", second);
                Assert.Contains("[Updated : " + Day.AddHours(11).ToString("G", new CultureInfo("en-US")) + "]", second);
                Assert.Contains("Watch out for heat stroke", second);

                // the gauge's colour band: 700-999 ppm orange, 1000 ppm and above red
                Assert.Matches("(?i)orange|#?(ff)?ffa500", ChartLine(first, "SfChart"));
                Assert.Matches("(?i)red|#?(ff)?ff0000", ChartLine(second, "SfChart"));
            }
        }

        /// <summary>
        /// Four readings at 9:00, 9:20, 9:40 and 10:00 hold temperature 22+i, humidity 40+i and CO2
        /// 600+10i. The last chart point is therefore i = 3: 25 degrees, 43 % and 630 ppm, each at
        /// 10:00:00, with n=4 points per chart.
        /// </summary>
        [Fact]
        public void History_TabsChartTheDaysReadingsOrShowNoData()
        {
            var cloud = new Cloud(Cloud.NewAccount("history"));
            var id = cloud.AddSensor("Kitchen");
            // Readings are 20 minutes apart, so all four fall on Day and are charted together.
            for (int i = 0; i < 4; i++)
            {
                Cloud.Reading(id, Day.AddHours(9).AddMinutes(20 * i), 22.0 + i, 40.0 + i, 600 + 10 * i);
            }
            // Garage gets no reading, so its history tab must say No data and draw no temperature
            // chart.
            cloud.AddSensor("Garage", null);
            using (var phone = SignIn(cloud))
            {
                // 630 is the newest CO2 value, so the first tab shows the latest reading before
                // the tabs are switched.
                phone.Until("630", 20);
                phone.Do("tab 2");
                phone.Until("n=4", 20);
                Assert.Contains("chart temperatureChart: Temperature n=4 last=(2024-05-20 10:00:00, 25)", phone.Screen);
                phone.Do("tab 3");
                phone.Until("chart humidityChart: Humidity n=4 last=(2024-05-20 10:00:00, 43)", 20);
                phone.Do("tab 4");
                phone.Until("chart co2Chart: CO2 n=4 last=(2024-05-20 10:00:00, 630)", 20);
                Assert.DoesNotContain("No data", phone.Screen);

                phone.Do("menu");
                phone.Select("Garage");
                phone.Do("tab 2");
                phone.Until("No data", 20);
                Assert.DoesNotContain("chart temperatureChart", phone.Screen);
            }
        }

        /// <summary>
        /// Tapping the current-environment area opens the advisor graph. The one reading is shown
        /// in degrees and percent, and it is plotted as a single (temperature, humidity) point,
        /// n=1.
        /// </summary>
        [Fact]
        public void Advisor_OpensForTheCurrentReading()
        {
            var cloud = new Cloud(Cloud.NewAccount("advisor"));
            OnlineSensor(cloud, "Kitchen", 23.4, 45.1, 850);
            using (var phone = SignIn(cloud))
            {
                // Waiting for Comfortable shows that the advice for 23.4 degrees and 45.1 % is on
                // screen before the tap.
                phone.Until("Comfortable", 20);
                phone.Do("tap CurrentEnvironment");
                Assert.Contains("=== SCREEN AdvisorGraphPage", phone.Screen);
                Assert.Contains("23.4℃", phone.Screen);
                Assert.Contains("45.1%", phone.Screen);
                Assert.Contains("n=1 last=(23.4, 45.1)", phone.Screen);
            }
        }

        /// <summary>
        /// An empty answer is refused with a message, and the cloud keeps Kitchen. A real name then
        /// appears in the page title and in the settings row, is saved to the cloud, and is listed
        /// in the menu.
        /// </summary>
        [Fact]
        public void Rename_SavesTheNewNameAndRefusesAnEmptyOne()
        {
            var cloud = new Cloud(Cloud.NewAccount("rename"));
            var id = OnlineSensor(cloud, "Kitchen");
            using (var phone = SignIn(cloud))
            {
                phone.Until("850", 20);
                phone.Do("tap Settings");
                phone.Select("Sensor name");
                Assert.Contains("PROMPT", phone.Screen);
                // An answer with nothing after it gives an empty name.
                phone.Do("answer");
                Assert.Contains("Enter a sensor name.", phone.Screen);
                phone.Do("answer OK");
                // The refused empty name must not have reached the cloud record.
                Assert.Equal("Kitchen", (string)cloud.Sensors()[id]["name"]);

                phone.Select("Sensor name");
                phone.Do("answer Living room");
                phone.Until("=== SCREEN SensorSettingPage | Living room Settings", 20);
                Assert.Contains("Sensor name | Living room", phone.Screen);
                // Polled rather than asserted at once, because the test does not expect the cloud
                // write to have finished when the page title changes.
                Cloud.Eventually(() => (string)cloud.Sensors()[id]["name"] == "Living room", 20, "the new name is not saved");
                phone.Do("back");
                phone.Do("menu");
                phone.Row("Living room");
            }
        }

        /// <summary>
        /// Turns on switches 3 and 2, sets row 2's CO2 limit to 1200 and its duration to 15, then
        /// confirms. The cloud must hold the new values and this phone's endpoint only after the
        /// yes.
        /// </summary>
        [Fact]
        public void NotificationSettings_SavedAfterConfirmationWithThisPhonesEndpoint()
        {
            var cloud = new Cloud(Cloud.NewAccount("notify"));
            var id = OnlineSensor(cloud, "Kitchen");
            using (var phone = SignIn(cloud))
            {
                phone.Until("850", 20);
                phone.Do("tap Settings");
                phone.Select("Alert settings");
                Assert.Contains("=== SCREEN SensorNotificationSettingPage", phone.Screen);
                phone.Do("check 3.Switch");
                phone.Do("check 2.Switch");
                phone.Do("type 2.notificationValue 1200");
                phone.Do("type 2.durationValue 15");
                phone.Do("tap Done");
                Assert.Contains("Save the alert settings?", phone.Screen);
                // Before the answer the cloud still has the CO2 limit 1000, so nothing may be
                // saved until the confirmation.
                Assert.Equal(1000, (int)cloud.Sensors()[id]["notify_co2"]);
                phone.Do("answer yes");
                phone.Until("=== SCREEN SensorSettingPage", 20);

                var saved = cloud.Sensors()[id];
                Assert.Equal(1200, (int)saved["notify_co2"]);
                Assert.Equal(15, (int)saved["notify_co2_time"]);
                Assert.True((bool)saved["notify_co2_on"]);
                Assert.False((bool)saved["notify_temp_on"]);
                // The endpoint saved with the settings must equal the SNS_ENDPOINT_ARN held in
                // this phone's properties.
                var arn = phone.Property("SNS_ENDPOINT_ARN");
                Assert.False(string.IsNullOrEmpty(arn));
                Assert.Equal(arn, (string)saved["snsEndpointArn"]);
            }
        }

        /// <summary>
        /// Readings fall 3 and 2 days before today, and the range asked for runs from 5 days back
        /// to yesterday. The file name must carry the first and last day that have data, not the
        /// chosen range. The file must hold one header and then all four rows in time order.
        /// Garage, with no data, must refuse, and a deleted sensor must give the error message.
        /// </summary>
        [Fact]
        public void SaveCsv_JoinsTheDaysWithOneHeaderAndSharesTheFile_RefusesWithoutData()
        {
            var cloud = new Cloud(Cloud.NewAccount("csv"));
            var id = cloud.AddSensor("Kitchen");
            var today = DateTime.Today;
            Cloud.Reading(id, today.AddDays(-3).AddHours(8), 21.5, 40.5, 500);
            Cloud.Reading(id, today.AddDays(-3).AddHours(9), 21.7, 41.0, 520);
            Cloud.Reading(id, today.AddDays(-2).AddHours(8), 22.5, 42.5, 700);
            Cloud.Reading(id, today.AddDays(-2).AddHours(9), 22.7, 43.0, 720);
            var garage = cloud.AddSensor("Garage", null);
            using (var phone = SignIn(cloud))
            {
                phone.Until("720", 20);
                phone.Do("tap Settings");
                phone.Select("Save CSV");
                // Dates are typed as yyyy-MM-dd, the same form the file name and the rows are
                // checked in.
                phone.Do("date startDatePicker " + today.AddDays(-5).ToString("yyyy-MM-dd"));
                phone.Do("date endDatePicker " + today.AddDays(-1).ToString("yyyy-MM-dd"));
                phone.Do("tap Save daily data");
                // The regex takes the file name, the two dates inside it and the path after the
                // colon. The parenthesised part before the colon is skipped.
                var output = phone.WaitOutput("[share]", 30);
                var share = Regex.Match(output, @"\[share\] (airmil2w_Kitchen_(\S+)_(\S+)_day\.csv) \(.*\): (.+)");
                Assert.True(share.Success, output);
                Assert.Equal(today.AddDays(-3).ToString("yyyy-MM-dd"), share.Groups[2].Value);
                Assert.Equal(today.AddDays(-2).ToString("yyyy-MM-dd"), share.Groups[3].Value);
                // Trimmed because the captured path runs to the end of the line and may carry
                // trailing whitespace such as a carriage return.
                var lines = File.ReadAllLines(share.Groups[4].Value.Trim());
                // Numbers are written in their shortest form: 41.0 becomes 41 and 43.0 becomes 43,
                // while 40.5 and 21.7 stay as they are.
                Assert.Equal(new[]
                {
                    "datetime,temperature,humidity,co2",
                    today.AddDays(-3).ToString("yyyy-MM-dd") + "T08:00:00,21.5,40.5,500",
                    today.AddDays(-3).ToString("yyyy-MM-dd") + "T09:00:00,21.7,41,520",
                    today.AddDays(-2).ToString("yyyy-MM-dd") + "T08:00:00,22.5,42.5,700",
                    today.AddDays(-2).ToString("yyyy-MM-dd") + "T09:00:00,22.7,43,720",
                }, lines);

                phone.Do("menu");
                phone.Select("Garage");
                phone.Do("tap Settings");
                phone.Do("answer OK");
                phone.Select("Save CSV");
                phone.Do("tap Save daily data");
                // Garage was added with no reading, so the export finds nothing in the range.
                phone.Until("There is no data for this period.", 20);

                // the sensor is removed from the account meanwhile: the export fails with an error
                phone.Do("answer OK");
                cloud.Delete("/sensors/" + garage);
                phone.Do("tap Save daily data");
                phone.Until("An error occurred. Please start again.", 20);
            }
        }

        /// <summary>
        /// The sensor starts on firmware 1.0.0 with 1.1.0 offered, and release notes come with the
        /// offer. The update is waited for with a larger limit than the other steps (60 against
        /// 20). Afterwards the row shows 1.1.0, the update entry is gone, and the cloud reports
        /// 1.1.0.
        /// </summary>
        [Fact]
        public void Firmware_ShowsVersionOffersNewerAndCompletesTheUpdate()
        {
            var cloud = new Cloud(Cloud.NewAccount("firmware"));
            var id = OnlineSensor(cloud, "Kitchen");
            using (var phone = SignIn(cloud))
            {
                phone.Until("850", 20);
                phone.Do("tap Settings");
                // Waiting for the offered version shows the newer firmware was looked up before
                // the version row is checked.
                phone.Until("Firmware update | 1.1.0", 20);
                Assert.Contains("Firmware version | 1.0.0", phone.Screen);
                phone.Select("Firmware update");
                Assert.Contains("Update the sensor's firmware?", phone.Screen);
                Assert.Contains("Steadier CO2 readings", phone.Screen);
                phone.Do("answer yes");
                phone.Until("The firmware has been updated.", 60);
                phone.Do("answer Yes");
                phone.Until("Firmware version | 1.1.0", 20);
                Assert.DoesNotContain("Firmware update", phone.Screen);
                Assert.Equal("1.1.0", cloud.Version(id));
            }
        }

        /// <summary>
        /// Resetting Kitchen leaves only Loft in the account and opens Loft's page. Resetting Loft
        /// then empties the account, opens the add page, and leaves Kitchen out of the menu.
        /// </summary>
        [Fact]
        public void Initialise_RemovesTheSensorFromTheAccount_ShowsTheNextOrTheAddPage()
        {
            var cloud = new Cloud(Cloud.NewAccount("initialise"));
            OnlineSensor(cloud, "Kitchen");
            var loft = OnlineSensor(cloud, "Loft", 20.5, 50.2, 640);
            using (var phone = SignIn(cloud))
            {
                phone.Until("850", 20);
                phone.Do("tap Settings");
                phone.Select("Reset sensor");
                Assert.Contains("Reset this sensor? It will be removed from your account.", phone.Screen);
                phone.Do("answer yes");
                phone.Until("=== SCREEN SensorDataPage | Loft", 20);
                phone.Until("640", 20);
                // Sensors() is keyed by sensor id, so its property names must be exactly Loft's
                // id.
                Assert.Equal(new[] { loft }, cloud.Sensors().Properties().Select(p => p.Name));

                phone.Do("tap Settings");
                phone.Select("Reset sensor");
                phone.Do("answer yes");
                phone.Until("=== SCREEN AddSensorPage", 20);
                // Checked right after the add page appears, so the removal has reached the cloud
                // by then.
                Assert.Empty(cloud.Sensors());
                phone.Do("answer OK");
                phone.Do("menu");
                Assert.DoesNotContain("Kitchen", phone.Screen);
            }
        }

        /// <summary>
        /// The version row, the licence links, the sign-out confirmation, and a restart on the same
        /// data folder after signing out are all checked. The restart must open on the sign-in
        /// page.
        /// </summary>
        [Fact]
        public void AppSettings_VersionLicenceLinksAndLogOut()
        {
            var cloud = new Cloud(Cloud.NewAccount("appsettings"));
            OnlineSensor(cloud, "Kitchen");
            var data = Phone.NewFolder();
            using (var phone = SignIn(cloud, data))
            {
                phone.Until("850", 20);
                phone.Do("menu");
                phone.Select("App settings");
                // The expected version is the MainActivity assembly's version to three parts, e.g.
                // 1.0.0 for 1.0.0.0.
                var version = typeof(WiFiCO2Sensor.Droid.MainActivity).Assembly.GetName().Version.ToString(3);
                Assert.Contains("App version | " + version, phone.Screen);

                phone.Select("Open source licenses");
                Assert.Contains("=== SCREEN OpenSourceLicense", phone.Screen);
                // The launcher line is in the text the tap returns, not in the screen.
                Assert.Contains("[launcher] https://aws.amazon.com/jp/apache-2-0/", phone.Do("tap Apache License"));
                Assert.Contains("[launcher] https://github.com/dotnet/standard/blob/master/LICENSE.TXT", phone.Do("tap MIT License"));
                phone.Do("back");

                phone.Select("Sign out");
                Assert.Contains("Sign out of this app?", phone.Screen);
                phone.Do("answer yes");
                Assert.Contains("=== SCREEN SignInPage", phone.Screen);
            }
            // Same data folder as before the sign-out, so the stored sign-in must be gone.
            using (var phone = new Phone(cloud.Account, data))
            {
                Assert.Contains("=== SCREEN SignInPage", phone.Screen);
            }
        }

        /// <summary>
        /// The source account makes a copy code and a move code on its QR pages, and its own phone
        /// refuses its copy code. The other account then receives the copy, which leaves the sensor
        /// in both accounts. It then receives the move, which leaves the sensor only in the target
        /// account.
        /// </summary>
        [Fact]
        public void MoveCopyByQr_OtherAccountReceivesSensors_SameAccountRefused()
        {
            var from = new Cloud(Cloud.NewAccount("qrfrom"));
            var to = new Cloud(Cloud.NewAccount("qrto"));
            var id = OnlineSensor(from, "Kitchen");
            string copyCode, moveCode;
            using (var phone = SignIn(from))
            {
                phone.Until("850", 20);
                phone.Do("menu");
                phone.Select("App settings");
                phone.Select("Move or copy sensors");
                phone.Do("tap CopyQrCreateButton");
                Assert.Contains("=== SCREEN UserQrPage | Copy sensors", phone.Screen);
                // The code is read from the screen's barcode line and trimmed of trailing
                // whitespace.
                copyCode = Regex.Match(phone.Screen, "barcode: (.+)").Groups[1].Value.Trim();
                phone.Do("back");
                phone.Do("tap MoveQrCreateButton");
                Assert.Contains("=== SCREEN UserQrPage | Move sensors", phone.Screen);
                moveCode = Regex.Match(phone.Screen, "barcode: (.+)").Groups[1].Value.Trim();
                phone.Do("back");
                phone.Do("back");

                phone.Select("Receive sensors");
                phone.Do("answer OK");
                phone.Do("scan " + copyCode);
                phone.Until("This QR code was made by this account.", 20);
            }
            // Both codes must be non-empty and different, or the copy and move steps below could
            // not be told apart.
            Assert.NotEqual("", copyCode);
            Assert.NotEqual(copyCode, moveCode);

            using (var phone = SignIn(to))
            {
                phone.Until("=== SCREEN AddSensorPage", 20);
                phone.Do("answer OK");
                phone.Do("menu");
                phone.Select("App settings");
                phone.Select("Receive sensors");
                phone.Do("answer OK");
                phone.Do("scan " + copyCode);
                phone.Until("The sensors have been received.", 20);
                // After the copy, the same sensor id is in both accounts.
                Assert.NotNull(to.Sensors()[id]);
                Assert.NotNull(from.Sensors()[id]);
                phone.Do("answer OK");

                phone.Select("Receive sensors");
                phone.Do("answer OK");
                phone.Do("scan " + moveCode);
                phone.Until("The sensors have been received.", 20);
                Assert.NotNull(to.Sensors()[id]);
                // After the move, the source account has no sensor left.
                Assert.Empty(from.Sensors());
                phone.Do("answer OK");
                phone.Do("menu");
                phone.Row("Kitchen");
            }
        }

        /// <summary>
        /// The manual page shows its web address, and Back returns to the Kitchen page. A rename
        /// made after that Back must still show in the flyout menu.
        /// </summary>
        [Fact]
        public void WebManual_ShowsTheManualAndBackReturnsToMainPage()
        {
            var cloud = new Cloud(Cloud.NewAccount("manual"));
            OnlineSensor(cloud, "Kitchen");
            using (var phone = SignIn(cloud))
            {
                phone.Until("850", 20);
                phone.Do("menu");
                phone.Select("Online manual");
                // The address is read from the screen's web line.
                Assert.Contains("web: https://manual.sensorvendor.example/wfco2/", phone.Screen);
                phone.Do("back");
                phone.Until("=== SCREEN SensorDataPage | Kitchen", 20);

                // after Back, a rename still reaches the menu shown
                phone.Do("tap Settings");
                phone.Select("Sensor name");
                phone.Do("answer Pantry");
                phone.Until("=== SCREEN SensorSettingPage | Pantry Settings", 20);
                phone.Do("back");
                phone.Do("menu");
                phone.Row("Pantry");
            }
        }

        /// <summary>
        /// A first start on a new data folder waits for the endpoint log line. A second start on
        /// that folder must keep the same endpoint, and the cloud must map the stored token to it.
        /// Pushes are shown as notifications whose title depends on the kind.
        /// </summary>
        [Fact]
        public void Push_TokenRegisteredArnKept_MessagesShownWithTitleByKind()
        {
            var data = Phone.NewFolder();
            var account = Cloud.NewAccount("push");
            using (var phone = new Phone(account, data))
            {
                phone.WaitOutput("OnNewToken endpointArn received", 20);
            }
            // Read straight from the folder with no phone running, so the value must have been
            // stored by the first run.
            var arn = Phone.Property(data, "SNS_ENDPOINT_ARN");
            Assert.False(string.IsNullOrEmpty(arn));
            using (var phone = new Phone(account, data))
            {
                Assert.Equal(arn, phone.Property("SNS_ENDPOINT_ARN"));
                var token = File.ReadAllText(Path.Combine(data, "fcm_token")).Trim();
                // The application is everything before the endpoint's last slash, with :endpoint/
                // replaced by :app/. For example, a value ending in endpoint/GCM/MyApp/123 gives
                // one ending in app/GCM/MyApp.
                var application = arn.Substring(0, arn.LastIndexOf('/')).Replace(":endpoint/", ":app/");
                Assert.Equal(arn, Cloud.Endpoint(application, token));

                // Each push is a room name and a kind joined by an underscore. Room2_CO2 gives the
                // CO2 title with Room2, and ROOM_TEMP gives the temperature title with ROOM.
                Assert.Contains("[notification] CO2アラート: Room2", phone.Do("push Room2_CO2"));
                Assert.Contains("[notification] 温度アラート: ROOM", phone.Do("push ROOM_TEMP"));
            }
        }

        /// <summary>
        /// Each phone gets its LANG setting through the settings argument and no data folder, and
        /// only the signed-out start page is checked.
        /// </summary>
        [Fact]
        public void Language_JapanesePhoneShowsJapanese_LocaleDotNetLacksFallsBack()
        {
            using (var phone = new Phone(Cloud.NewAccount("ja"), null, "LANG=ja_JP.UTF-8"))
            {
                Assert.Contains("=== SCREEN SignInPage ===\nログイン\nセンサーをアプリで使うにはアカウントが必要です。", phone.Screen);
                Assert.Contains("[Google または Apple ID でログイン]", phone.Screen);
            }
            // en-ES is no .NET culture: the app falls back to its language, English
            using (var phone = new Phone(Cloud.NewAccount("es"), null, "LANG=en_ES.UTF-8"))
            {
                Assert.Contains("=== SCREEN SignInPage ===\nSign in\n", phone.Screen);
            }
        }
    }
}
