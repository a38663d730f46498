// The rules beneath the jobs, each through the app's own code, called in this process where it needs no screen.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace WiFiCO2Sensor.Tests
{
    /// <summary>
    /// Tests the app's own code in this process: sensor command framing, the TCP exchange with a
    /// sensor, the comfort zone, QR text encryption, locale mapping, the sensor data model and the
    /// environment advisor. Helpers unpack and check frames: Payload checks the marker, the length
    /// and the CRC, and AssertCommand checks a setting command's fields. Exchange stands up a
    /// one-shot loopback sensor for CommTcp. The model and advisor tests first seed a Cloud
    /// account, then sign it in through InProcessPhone, because UserDataModel is one shared
    /// instance. Tests that change LANG or the UI culture restore the old value in finally, since
    /// both outlive the test.
    /// </summary>
    public class RuleTests
    {
        // A frame as the sensor reads it: 0xAA, payload length (big-endian), payload, CRC-8 of the payload. Returns the
        // payload.
        static byte[] Payload(byte[] frame)
        {
            Assert.Equal(0xAA, frame[0]);
            // The length is two bytes, high byte first, so 0x01,0x3F reads as 319.
            int length = frame[1] << 8 | frame[2];
            // The four bytes beyond the payload are the marker, the two length bytes and the
            // trailing CRC, so a one-byte payload makes a five-byte frame.
            Assert.Equal(length + 4, frame.Length);
            var payload = frame.Skip(3).Take(length).ToArray();
            Assert.Equal(Uty.GetCrc8(payload), frame[frame.Length - 1]);
            return payload;
        }

        // A setting command's payload: [command][argument][data length (big-endian)][data]
        static void AssertCommand(byte[] frame, byte command, byte argument, byte[] data)
        {
            var p = Payload(frame);
            // The length goes out as two bytes; the (byte) casts keep the low eight bits of each,
            // so 319 becomes 0x01 then 0x3F.
            Assert.Equal(new[] { command, argument, (byte)(data.Length >> 8), (byte)data.Length }, p.Take(4).ToArray());
            Assert.Equal(data, p.Skip(4).ToArray());
        }

        static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);

        [Fact]
        public void Wfevs_FramesCarryLengthCrcAndEachCommandsFields()
        {
            // CRC-8, polynomial 0x07, initial value 0: the standard check value of "123456789"
            Assert.Equal(0xF4, Uty.GetCrc8(Ascii("123456789")));
            // The fixed MAC-address request is checked as a whole frame: marker, length 1, payload
            // 0x1E, and that byte's CRC.
            Assert.Equal(new byte[] { 0xAA, 0, 1, 0x1E, Uty.GetCrc8(new byte[] { 0x1E }) }, WFEVS.GetMacAddressCmd());
            var wfevs = new WFEVS();
            Assert.Equal(new byte[] { 0xC0 }, Payload(WFEVS.GetSendDataFromPayload(wfevs.CreatePayload(WFEVS.CMD_GET_WIFI_SCAN_RESULT))));
            Assert.Equal(new byte[] { 0xC4 }, Payload(WFEVS.GetSendDataFromPayload(wfevs.CreatePayload(WFEVS.CMD_GET_FW_VERSION))));

            AssertCommand(WFEVS.SetSsidCmd("HomeNetwork", "homepass", 1), 0xC1, 1, Ascii("HomeNetwork,homepass"));
            // With both fields blank, the comma between them is still sent.
            AssertCommand(WFEVS.SetSsidCmd("", "", 2), 0xC1, 2, Ascii(","));
            // Twenty 15-character names and 19 commas make 319 bytes, which exercises the high
            // length byte.
            var servers = string.Join(",", Enumerable.Repeat("ntp.example.org", 20));   // over 255 bytes
            AssertCommand(WFEVS.TimeUrlSetCmd(servers, 10), 0x1A, 10, Ascii(servers));
            var pem = Ascii("-----BEGIN CERTIFICATE-----\nMIIB\n-----END CERTIFICATE-----\n");
            // The certificate is handed over as base64, but the frame carries the decoded PEM
            // bytes.
            AssertCommand(WFEVS.CreateSetCertCmd(Convert.ToBase64String(pem), 2), 0x30, 2, pem);
            AssertCommand(WFEVS.SubTopicCmd("wfco2_a1b2c3d4e5f6", 1), 0x32, 1, Ascii("wfco2_a1b2c3d4e5f6"));
            // The publish command wraps the ID in a topic path and a JSON template, and the ID
            // appears in both.
            AssertCommand(WFEVS.PubTopicCmd("wfco2_a1b2c3d4e5f6", 1), 0x33, 1,
                Ascii("airmil2w/wfco2_a1b2c3d4e5f6/%%,{\"WFCO2ID\":\"wfco2_a1b2c3d4e5f6\",\"response\":\"*\"}"));
            AssertCommand(WFEVS.IotCmd(WFEVS.IOT_ENDPOINT, "a1b2c3d4e5f6", 1), 0x31, 1, Ascii(WFEVS.IOT_ENDPOINT + ",a1b2c3d4e5f6"));
            Assert.Equal(new byte[] { 0x46, 1, 5, 0x23 }, Payload(WFEVS.StartMeasurement(5)));
        }

        // A sensor on 127.0.0.1 that answers one command with answer and keeps the frame it was sent
        static async Task<(bool ok, byte[] sent)> Exchange(WFEVS wfevs, byte[] command, byte[] answer)
        {
            // The port is fixed, so two exchanges must not run at once; every caller awaits one
            // before it starts the next.
            var listener = new TcpListener(IPAddress.Loopback, 60201);
            listener.Start();
            try
            {
                var serving = Task.Run(() =>
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var buffer = new byte[4096];
                        // A single Read stands for the whole command, and the test compares what
                        // it got against the frame it sent.
                        int n = stream.Read(buffer, 0, buffer.Length);
                        stream.Write(answer, 0, answer.Length);
                        // Shutting down the send side ends the stream after the answer, so the
                        // client's read finishes instead of waiting.
                        client.Client.Shutdown(SocketShutdown.Send);
                        return buffer.Take(n).ToArray();
                    }
                });
                // CommTcp is called only after the accept is already pending on another task;
                // without that, the connect and the accept would block each other.
                var ok = await wfevs.CommTcp(IPAddress.Loopback, command);
                return (ok, await serving);
            }
            finally
            {
                // Stopping the listener in finally frees the port for the next exchange, even when
                // an assert or the client fails.
                listener.Stop();
            }
        }

        // An answer frame: [command][result][data length (big-endian)][data]
        static byte[] Answer(byte command, byte result, string data) =>
            WFEVS.SetPayloadToCommand(new byte[] { command, result, (byte)(data.Length >> 8), (byte)data.Length }.Concat(Ascii(data)).ToArray());

        [Fact]
        public async Task Wfevs_CommTcpReadsTheSensorsScanAndVersionAnswers()
        {
            var scan = WFEVS.GetSendDataFromPayload(new WFEVS().CreatePayload(WFEVS.CMD_GET_WIFI_SCAN_RESULT));
            var wfevs = new WFEVS();
            var (ok, sent) = await Exchange(wfevs, scan, Answer(0xC0, 0, "0,HomeNetwork,-40\r\n1,,-45\r\n2,Office 2.4G,-58\r\n"));
            Assert.True(ok);
            Assert.Equal(scan, sent);
            // Only named networks are kept, in their order: the entry with an empty name between
            // commas is dropped.
            Assert.Equal(new[] { "HomeNetwork", "Office 2.4G" }, wfevs.ssidList);

            var failed = new WFEVS();
            // A nonzero result byte still counts as a completed exchange, but no SSID list is set.
            Assert.True((await Exchange(failed, scan, Answer(0xC0, 1, "0,HomeNetwork,-40\r\n"))).ok);
            Assert.Null(failed.ssidList);

            var version = WFEVS.GetSendDataFromPayload(new WFEVS().CreatePayload(WFEVS.CMD_GET_FW_VERSION));
            var versioned = new WFEVS();
            Assert.True((await Exchange(versioned, version, Answer(0xC4, 0, "1.2.3"))).ok);
            Assert.Equal("1.2.3", versioned.version);

            // no sensor listening
            Assert.False(await new WFEVS().CommTcp(IPAddress.Loopback, scan));
        }

        [Fact]
        public void Uty_ComfortZoneOfTheSeasonAndInsideTest()
        {
            // Months 5 through 10 count as summer, so the expected zone follows the machine's
            // clock.
            bool summer = DateTime.Now.Month >= 5 && DateTime.Now.Month <= 10;
            Assert.Equal(summer, Uty.IsSummer());
            PointF[] winter = { new PointF(19.5f, 86.5f), new PointF(23.5f, 58.3f), new PointF(20.5f, 29.3f), new PointF(24.5f, 23.0f) };
            PointF[] summerZone = { new PointF(22.5f, 79.5f), new PointF(26.0f, 57.3f), new PointF(23.5f, 24.4f), new PointF(27.0f, 19.8f) };
            var z = summer ? summerZone : winter;
            // a closed line round the zone: top left, top right, bottom right, bottom left, top left
            Assert.Equal(new[] { z[0], z[1], z[3], z[2], z[0] }, Uty.GetConfortbleZonePoints());

            // Both points are inside: at 23 °C the bottom edge from (20.5,29.3) to (24.5,23.0)
            // sits near 25.4 %, so 27 % is just above it.
            Assert.True(Uty.IsConfortable(winter[0], winter[1], winter[2], winter[3], new PointF(22f, 50f)));
            Assert.True(Uty.IsConfortable(winter[0], winter[1], winter[2], winter[3], new PointF(23f, 27f)));
            // At 50 % the right edge from (23.5,58.3) to (24.5,23.0) is near 23.7 °C, so 24.5 °C
            // lies outside.
            Assert.False(Uty.IsConfortable(winter[0], winter[1], winter[2], winter[3], new PointF(24.5f, 50f)));
            // At 21 °C the top edge from (19.5,86.5) to (23.5,58.3) is near 75.9 %, so 85 % is
            // above it.
            Assert.False(Uty.IsConfortable(winter[0], winter[1], winter[2], winter[3], new PointF(21f, 85f)));
            // 24 % falls below the bottom edge's 25.4 % at 23 °C.
            Assert.False(Uty.IsConfortable(winter[0], winter[1], winter[2], winter[3], new PointF(23f, 24f)));
            // At 50 % the left edge from (19.5,86.5) to (20.5,29.3) is near 20.1 °C, so 19 °C lies
            // outside.
            Assert.False(Uty.IsConfortable(winter[0], winter[1], winter[2], winter[3], new PointF(19f, 50f)));
        }

        [Fact]
        public void Uty_QrTextRoundTripsAndForeignTextIsRefused()
        {
            const string transfer = "{\"mode\":\"move\",\"user\":\"8f9e2997-e092-ed60-5fbf-39fd0cdb5bc7\"}";
            var qr = Uty.Encrypt(transfer);
            Assert.NotEqual(transfer, qr);
            // The ciphertext, once base64-decoded, must not contain the user ID in clear.
            Assert.DoesNotContain("8f9e2997", Encoding.UTF8.GetString(Convert.FromBase64String(qr)));
            Assert.Equal(transfer, Uty.Decrypt(qr));
            // Text that is not base64, such as a link read from another QR code, fails with a
            // format error.
            Assert.ThrowsAny<FormatException>(() => Uty.Decrypt("https://example.com/wifi?ssid=x"));
            // Valid base64 that does not decrypt with the app's key fails with a cryptographic
            // error.
            Assert.ThrowsAny<CryptographicException>(() => Uty.Decrypt(Convert.ToBase64String(Ascii("0123456789abcdef"))));
        }

        [Fact]
        public void Localize_MapsThePhonesLocaleToADotNetCulture()
        {
            // The locale is read from the LANG environment variable on each call, so one instance
            // serves every case.
            var localize = new WiFiCO2Sensor.Droid.Localize();
            var lang = Environment.GetEnvironmentVariable("LANG");
            try
            {
                foreach (var (phone, culture) in new[]
                {
                    ("ja_JP.UTF-8", "ja-JP"), ("", "en-US"), ("in_ID", "id-ID"), ("ms_MY", "ms"), ("gsw_CH", "de-CH"),
                    ("ja_ES.UTF-8", "ja"), ("xx_YY", "en"),
                })
                {
                    Environment.SetEnvironmentVariable("LANG", phone);
                    Assert.Equal(culture, localize.GetCurrentCultureInfo().Name);
                }
            }
            finally
            {
                // LANG is process-wide, so it is put back for the other tests.
                Environment.SetEnvironmentVariable("LANG", lang);
            }
        }

        [Fact]
        public void UserDataModel_ChoosesTheCurrentSensorAndSpansTheLatestDay()
        {
            var cloud = new Cloud(Cloud.NewAccount("model"));
            var first = cloud.AddSensor("First");
            var second = cloud.AddSensor("Second");
            Cloud.Reading(first, new DateTime(2024, 5, 19, 23, 0, 0), 21, 45, 500);
            Cloud.Reading(first, new DateTime(2024, 5, 20, 9, 0, 0), 21, 45, 500);
            Cloud.Reading(first, new DateTime(2024, 5, 20, 9, 30, 0), 21, 45, 520);
            Cloud.Reading(first, new DateTime(2024, 5, 20, 11, 15, 0), 22, 44, 560);
            Cloud.Reading(second, new DateTime(2024, 5, 20, 9, 0, 0), 21, 45, 500);
            InProcessPhone.SignIn(cloud.Account);
            var model = UserDataModel.GetInstance();
            // The model is shared across tests, so sensors loaded by earlier tests are cleared
            // first.
            model.AllSensorsClear();

            model.GetSensors();
            Assert.Equal(new[] { first, second }, model.SensorList.Select(s => s.sensorId));
            // With no sensor chosen yet, the first in the list becomes current.
            Assert.Equal(first, model.CurrentSensorId);
            model.GetSensorDataDayLatest();
            // Only the latest day counts: 9:00 to 11:15 on the 20th gives 135 minutes, and the
            // 23:00 reading of the day before is left out.
            Assert.Equal(TimeSpan.FromMinutes(135), model.CurrentSensorDataDaySpan());

            model.CurrentSensorId = second;
            model.GetSensors();
            // An ID that is still in the list survives a reload.
            Assert.Equal(second, model.CurrentSensorId);
            model.GetSensorDataDayLatest();
            // A single reading spans no time.
            Assert.Equal(TimeSpan.Zero, model.CurrentSensorDataDaySpan());

            cloud.Delete("/sensors/" + second);
            model.GetSensors();
            // Once the current sensor is deleted, the reload falls back to the first sensor.
            Assert.Equal(first, model.CurrentSensorId);
        }

        [Fact]
        public void Advisor_ZoneOfTheCurrentReading()
        {
            var cloud = new Cloud(Cloud.NewAccount("zones"));
            var id = cloud.AddSensor("Kitchen");
            InProcessPhone.SignIn(cloud.Account);
            var model = UserDataModel.GetInstance();
            model.GetSensors();
            model.CurrentSensorId = id;
            var vm = new SensorDataPageViewModel();
            var at = new DateTime(2024, 5, 20, 8, 0, 0);
            var ui = Thread.CurrentThread.CurrentUICulture;
            // Advisor strings are localized, so the UI culture is pinned to English for the
            // comparison and restored afterwards.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            try
            {
                foreach (var (temperature, humidity, zone) in new[]
                {
                    (23.4, 45.1, "Comfortable"),   // inside both seasons' zones
                    (31.0, 65.0, "Watch out for heat stroke"),
                    (29.0, 35.0, "Watch out for dehydration"),
                    (18.0, 70.0, "Watch out for rheumatic pain"),
                    (18.0, 30.0, "Watch out for respiratory illness"),
                    (27.5, 50.0, "A little uncomfortable"),
                })
                {
                    // Each reading is ten minutes after the last, so GetSensorDataNow picks it up
                    // as the newest.
                    at = at.AddMinutes(10);
                    Cloud.Reading(id, at, temperature, humidity, 600);
                    vm.GetSensorDataNow();
                    Assert.Equal(temperature, vm.Temperature);
                    Assert.Equal(zone, vm.EnvAdvisorStr);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = ui;
            }

            // A sensor added with no readings behind it leaves the advisor showing its
            // placeholder.
            model.CurrentSensorId = cloud.AddSensor("Offline", null);
            vm.GetSensorDataNow();
            Assert.Equal(" - ", vm.EnvAdvisorStr);
        }
    }

    // The phone's part for the app's classes in this process: Forms' platform services and Application.Properties (in a
    // data folder of its own), then the hosted sign-in's code exchanged by AWSHelper for the account's tokens.
    static class InProcessPhone
    {
        /// <summary>
        /// The gate serializes sign-ins, so the one-time setup cannot run twice when tests run in
        /// parallel.
        /// </summary>
        static readonly object gate = new object();
        static bool ready;

        public static void SignIn(string account)
        {
            lock (gate)
            {
                if (!ready)
                {
                    // Application.Properties are kept in a fresh folder, so saved state from
                    // another run cannot leak in.
                    Environment.SetEnvironmentVariable("PHONE_DATA", Phone.NewFolder());
                    var context = SynchronizationContext.Current;
                    // Forms.Init runs under a plain SynchronizationContext, and the caller's
                    // context is restored in finally, whether or not Init succeeds.
                    SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                    try
                    {
                        Xamarin.Forms.Forms.Init(null, null);
                    }
                    finally
                    {
                        SynchronizationContext.SetSynchronizationContext(context);
                    }
                    // Application.Current is set once, giving the app's classes a Properties
                    // store.
                    Xamarin.Forms.Application.Current = new Xamarin.Forms.Application();
                    ready = true;
                }
                // Token exchange runs on every call, outside the one-time block, so each test acts
                // as the account it just seeded.
                AWSHelper.GetTokensByCode(Cloud.Code(account));
            }
        }
    }
}
