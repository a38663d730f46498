// Adding the sensor stand-ins to an account, as the user does: in access-point mode (sensor A, on its own access point
// until it is given the router's password) and in WPS mode (sensor B, already on the router). Each sensor keeps its
// state until the stand-ins restart, so each flow runs once per start of the stand-ins.
using Xunit;

namespace WiFiCO2Sensor.Tests
{
    public class SensorSetupTests
    {
        // The stand-ins as stubs/phone-net.sh starts them: both sensors see the home network with this password
        const string MacA = "a1b2c3d4e5f6", MacB = "0a1b2c3d4e5f", RouterPassword = "homepass";
        static readonly string HomeSsid = System.Environment.GetEnvironmentVariable("PHONE_HOME_SSID") ?? "HomeNetwork";

        // From the add-sensor page: reads the sensor's QR code and, once the sensor lists the router, connects it
        static void ConnectInApMode(Phone phone, string password)
        {
            phone.Do("tap Add a new sensor");
            phone.Do("tap QrReadButton");
            phone.Do("scan " + MacA);
            Assert.Contains("Connect to the sensor with MAC address " + MacA + "?", phone.Screen);
            phone.Do("answer yes");
            phone.Until("SsidComboBox: " + HomeSsid, 90);
            phone.Do("type InputPasswordText " + password);
            phone.Do("tap ConnectButton");
        }

        // The main page shows the reading the sensor published last
        static void AssertShowsLatestReading(Phone phone, Cloud cloud, string id)
        {
            var co2 = (string)cloud.Get("/data/" + id + "/now")["sensor"]["CO2"];
            phone.Until(co2, 20);
            Assert.Contains("\n" + co2 + "\nppm\n", phone.Screen);
        }

        static Phone SignInWithoutSensors(Cloud cloud, params string[] settings)
        {
            var phone = new Phone(cloud.Account, null, settings);
            phone.Do("tap Sign in with Google or Apple ID");
            phone.Until("=== SCREEN AddSensorPage", 20);
            phone.Do("answer OK");
            return phone;
        }

        [Fact]
        public void AddSensor_AccessPointMode_WrongRouterPasswordFails_RightOneShowsTheNewSensor()
        {
            var cloud = new Cloud(Cloud.NewAccount("apmode"));
            var id = "wfco2_" + MacA;
            Assert.True(cloud.Version(id) == null, "sensor A already publishes to the cloud: restart the stand-ins (stubs/phone-net.sh stop, start)");
            using (var phone = SignInWithoutSensors(cloud))
            {
                ConnectInApMode(phone, "wrong" + RouterPassword);
                phone.Until("Could not connect the sensor. Reset the sensor and start again.", 150);
                Assert.True(cloud.Sensors().Count == 0, "the account holds a sensor after the failed setup: " + cloud.Sensors());
                phone.Do("answer OK");
                Assert.Contains("=== SCREEN AddSensorPage", phone.Screen);

                ConnectInApMode(phone, RouterPassword);
                phone.Until("The sensor has been added. Returning to the top screen.", 150);
                phone.Do("answer OK");
                phone.Until("=== SCREEN SensorDataPage | Sensor(" + MacA.Substring(6) + ")", 20);
                Assert.Equal("Sensor(" + MacA.Substring(6) + ")", (string)cloud.Sensors()[id]["name"]);
                AssertShowsLatestReading(phone, cloud, id);
            }
        }

        [Fact]
        public void AddSensor_WpsMode_FoundOnTheNetworkAndShownWithItsReadings()
        {
            var cloud = new Cloud(Cloud.NewAccount("wpsmode"));
            var id = "wfco2_" + MacB;
            using (var phone = SignInWithoutSensors(cloud))
            {
                phone.Do("tap Find a sensor connected by WPS");
                Assert.Contains("=== SCREEN WpsDescriptionPage", phone.Screen);
                phone.Do("tap Search for sensors");
                phone.Do("tap QrReadButton");
                phone.Do("scan " + MacB);
                phone.Until("The sensor has been added. Returning to the top screen.", 150);
                phone.Do("answer OK");
                phone.Until("=== SCREEN SensorDataPage | Sensor(" + MacB.Substring(6) + ")", 20);
                Assert.Equal("Sensor(" + MacB.Substring(6) + ")", (string)cloud.Sensors()[id]["name"]);
                AssertShowsLatestReading(phone, cloud, id);
            }
        }

        // ChangeApService: before Android 10 the phone joins the sensor's access point through a saved network
        // configuration; from Android 10 on through a network request, which fails at once for a network the phone
        // cannot join.
        [Fact]
        public void ChangeApService_JoinsBeforeAndroid10_RequestFailsOnAndroid10ForANetworkOutOfReach()
        {
            var cloud = new Cloud(Cloud.NewAccount("changeap"));
            using (var phone = SignInWithoutSensors(cloud, "PHONE_SDK=28"))
            {
                phone.Do("tap Add a new sensor");
                phone.Do("tap QrReadButton");
                phone.Do("scan " + MacA);
                phone.Do("answer yes");
                phone.Until("SsidComboBox: " + HomeSsid, 90);
                phone.Do("tap BackButton");
                Assert.Contains("=== SCREEN AddSensorPage", phone.Screen);
            }
            using (var phone = SignInWithoutSensors(cloud, "PHONE_SDK=29", "PHONE_WIFI=OtherNetwork:otherpass"))
            {
                // a code that is no MAC address gets no certificate, and the setup stops there
                phone.Do("tap Add a new sensor");
                phone.Do("tap QrReadButton");
                phone.Do("scan zzzzzzzzzzzz");
                phone.Do("answer yes");
                phone.Until("Could not reach the server. Check the network and start again.", 20);
                phone.Do("answer OK");

                phone.Do("tap QrReadButton");
                phone.Do("scan " + MacA);
                phone.Do("answer yes");
                phone.Until("An error occurred. Please start again.", 20);
                Assert.DoesNotContain("ConnectRouterPage", phone.Output);
            }
        }
    }
}
