/*
 * Collects small helpers shared across the app: a CRC-8 checksum, seasonal comfortable-zone
 * corners with a point-in-zone test, AES encryption of QR-code text, and reading and saving
 * settings in Application.Current.Properties. GetConfortbleZonePoints and IsConfortable both work
 * from the same corner arrays. SendRegistrationToServer stores the SNS endpoint ARN it receives
 * under SNS_ENDPOINT_ARN.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Amazon.SimpleNotificationService.Model;
using Xamarin.Forms;

namespace WiFiCO2Sensor
{
    /// <summary>
    /// 共通の小さな処理
    /// </summary>
    public static class Uty
    {
        static readonly string SNS_PLATFORM_APPLICATION_ARN = "YOUR_SNS_PLATFORM_APPLICATION_ARN";

        // センサー移行QRコードの暗号鍵(AES-256)とIV
        static readonly byte[] QR_AES_KEY = Encoding.UTF8.GetBytes("WFCO2-SensorTransfer-QrCode-Key!");
        static readonly byte[] QR_AES_IV = Encoding.UTF8.GetBytes("WFCO2-QrCode-IV!");

        // 快適ゾーンの角(温度℃, 湿度%)。SensorDataPageViewModelのPOINT1～4と同じ値
        static readonly PointF[] CONFORTABLE_ZONE_WINTER = { new PointF(19.5f, 86.5f), new PointF(23.5f, 58.3f), new PointF(20.5f, 29.3f), new PointF(24.5f, 23.0f) };
        static readonly PointF[] CONFORTABLE_ZONE_SUMMER = { new PointF(22.5f, 79.5f), new PointF(26.0f, 57.3f), new PointF(23.5f, 24.4f), new PointF(27.0f, 19.8f) };

        /// <summary>
        /// CRC-8 (多項式0x07, 初期値0, 反転なし)
        /// </summary>
        public static byte GetCrc8(byte[] data)
        {
            // An empty array gives 0. For the single byte 0x01, the first seven shifts move the
            // bit up to 0x80, and the eighth shift drops the top bit and XORs in 0x07, giving
            // 0x07.
            byte crc = 0;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 0x80) != 0 ? (byte)((crc << 1) ^ 0x07) : (byte)(crc << 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// 夏季(5月～10月)かどうか
        /// </summary>
        public static bool IsSummer()
        {
            int month = DateTime.Now.Month;
            // Uses device local time; months 5 through 10 count as summer, so April still uses the
            // winter zone.
            return month >= 5 && month <= 10;
        }

        /// <summary>
        /// 今の季節の快適ゾーン。左上→右上→右下→左下→左上の順(閉じた線)
        /// </summary>
        public static List<PointF> GetConfortbleZonePoints()
        {
            var p = IsSummer() ? CONFORTABLE_ZONE_SUMMER : CONFORTABLE_ZONE_WINTER;
            // Taking index 3 before index 2 walks around the edge, so the drawn line does not
            // cross itself.
            return new List<PointF> { p[0], p[1], p[3], p[2], p[0] };
        }

        /// <summary>
        /// ptが四角形(1:左上 2:右上 3:左下 4:右下)の中にあるか
        /// </summary>
        public static bool IsConfortable(PointF p1, PointF p2, PointF p3, PointF p4, PointF pt)
        {
            PointF[] poly = { p1, p2, p4, p3 };
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                // Ray casting counts the edges that cross a horizontal ray running right from pt,
                // and an odd count means the point is inside. Horizontal edges fail the Y test, so
                // the division never has a zero denominator. For example, in winter the point (22,
                // 50) is crossed only by the right edge, at x≈23.7, so it counts as inside.
                if ((poly[i].Y > pt.Y) != (poly[j].Y > pt.Y)
                    && pt.X < (poly[j].X - poly[i].X) * (pt.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// 文字列をAESで暗号化してBase64にする
        /// </summary>
        public static string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(QR_AES_KEY, QR_AES_IV))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// Encryptした文字列を戻す。それ以外の文字列は例外になる
        /// </summary>
        public static string Decrypt(string text)
        {
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(QR_AES_KEY, QR_AES_IV))
            {
                // Input that is not Base64 throws FormatException, and a wrong length or padding
                // throws CryptographicException.
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        public static string getCurrentDateTime()
        {
            // The invariant culture keeps '/' and ':' as literal characters instead of the
            // device's separators, and HH gives 24-hour time.
            return DateTime.Now.ToString("yyyy/MM/dd-HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// アプリ設定を読む。未設定なら""
        /// </summary>
        public static string LoadParam(string key)
        {
            // A stored null also gives an empty string.
            if (Application.Current.Properties.TryGetValue(key, out object value) && value != null)
            {
                return value.ToString();
            }
            return "";
        }

        /// <summary>
        /// ルーターのパスワードをSSIDごとに保存する
        /// </summary>
        public static void StoreSsidPassword(string ssid, string password)
        {
            Application.Current.Properties["SSID_PASSWORD." + ssid] = password;
            // The save is not awaited, so the method returns before the properties reach storage.
            Application.Current.SavePropertiesAsync();
        }

        public static string LoadSsidPassword(string ssid)
        {
            return LoadParam("SSID_PASSWORD." + ssid);
        }

        /// <summary>
        /// プッシュ通知のトークンをSNSのエンドポイントとして登録し、そのARNを保存する
        /// </summary>
        public static void SendRegistrationToServer(string token)
        {
            var request = new CreatePlatformEndpointRequest
            {
                PlatformApplicationArn = SNS_PLATFORM_APPLICATION_ARN,
                Token = token,
            };
            // メインスレッドから呼ばれても待ち合わせで止まらないよう、スレッドプールで実行する
            var response = Task.Run(() => AWSHelper.GetSnsClient().CreatePlatformEndpointAsync(request)).Result;
            Application.Current.Properties["SNS_ENDPOINT_ARN"] = response.EndpointArn;
            Application.Current.SavePropertiesAsync();
        }
    }
}
