/*
 * Turns the signed-in user's identity into an encrypted QR payload for copying or moving sensors,
 * then shows it on a new page. Each button handler reads the "sub" claim from the ID token,
 * serializes it with a mode value to JSON, passes that through Uty.Encrypt, and pushes a
 * UserQrPage filled with localized title, description and the current time.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WiFiCO2Sensor.Resources;
using Newtonsoft.Json;

namespace WiFiCO2Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoveCopySensorPage : ContentPage
    {
        public MoveCopySensorPage()
        {
            InitializeComponent();
        }

        private void CopyQrCreateButton_Clicked(object sender, EventArgs e)
        {
            Object userID;
            // When the ID token payload has no "sub" claim, the handler returns without showing
            // any page.
            if (AWSHelper.Tokens.IdToken.Payload.TryGetValue("sub", out userID) != true)
            {
                return;
            }

            // Serializes in insertion order, e.g. {"mode":"copy","user":"<sub>"}.
            var objData = new Dictionary<string, string>()
            {
                {"mode", "copy"},
                {"user", userID.ToString()},
            };

            var jsonStr = JsonConvert.SerializeObject(objData);
            var encryptedStr = Uty.Encrypt(jsonStr);
            var decryptedStr = Uty.Decrypt(encryptedStr);
            System.Console.WriteLine();

            var page = new UserQrPage();
            page.SetTitle(AppResources.STR_SENSOR_COPY);
            // The QR carries the encrypted string, not the plain JSON.
            page.SetQrStr(encryptedStr);
            page.SetQrDescText(AppResources.STR_SENSOR_COPY_DESCRIPTION_QR);
            page.SetQrDateTimeText(Uty.getCurrentDateTime());
            // PushAsync is not awaited, so the handler returns before navigation finishes.
            Navigation.PushAsync(page);
        }

        private void MoveQrCreateButton_Clicked(object sender, EventArgs e)
        {
            Object userID;
            if (AWSHelper.Tokens.IdToken.Payload.TryGetValue("sub", out userID) != true)
            {
                return;
            }

            // Same flow as the copy handler, differing only in mode "move" and the move texts.
            var objData = new Dictionary<string, string>()
            {
                {"mode", "move"},
                {"user", userID.ToString()},
            };

            var jsonStr = JsonConvert.SerializeObject(objData);
            var encryptedStr = Uty.Encrypt(jsonStr);

            var page = new UserQrPage();
            page.SetTitle(AppResources.STR_SENSOR_MOVE);
            page.SetQrStr(encryptedStr);
            page.SetQrDescText(AppResources.STR_SENSOR_MOVE_DESCRIPTION_QR);
            page.SetQrDateTimeText(Uty.getCurrentDateTime());
            Navigation.PushAsync(page);
        }
    }
}
