/*
 * Receives Firebase Cloud Messaging events as an Android service. A non-empty "message" data entry
 * becomes a local notification whose title follows the entry's suffix, and device tokens are
 * passed to a server registration call. OnMessageReceived derives the title and text and hands
 * them to ShowNotification, which posts on CHANNEL_ID under a rising id. The token is sent both
 * when the service is created, through OnCompleteListener, and whenever OnNewToken reports a
 * changed token.
 */
using System;

using Android.App;
using Android.Content;
using Android.Util;

using Firebase.Messaging;
using Xamarin.Forms;
using WiFiCO2Sensor.Droid;

namespace WiFiCO2Sensor.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        // Notification.Builder posts to this channel; on Android 8 and later a channel with this
        // id has to exist before its notifications are shown.
        internal static readonly string CHANNEL_ID = "Fenlevel2W_Android";
        const string TAG = "MyFirebaseMsgService";
        // Incremented after each post, so successive alerts get ids 0, 1, 2 and so on, and none
        // replaces an earlier one; the count restarts whenever a new service instance is created.
        int notificationId = 0;

        //バックグラウンドでの受け取り場所
        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "OnMessageReceived/From: " + message.From);
            string alertTitle = "";
            string alertText = "";
            //Dataが入っていない場合は通知を行わない
            foreach (var data in message.Data)
            {
                var key = data.Key;
                var value = data.Value;

                if (key == "message")
                {
                    alertText = value;
                }
            }

            // The suffix picks the alert kind. For example "Room1_CO2" becomes the title "CO2アラート"
            // with the text "Room1". Only the suffix itself is removed, so "Room2_CO2" keeps "Room2".
            // A value with neither suffix is shown with an empty title.
            if (!string.IsNullOrEmpty(alertText))
            {
                if (alertText.EndsWith("_CO2"))
                {
                    alertText = alertText.Substring(0, alertText.Length - "_CO2".Length);
                    alertTitle = "CO2アラート";
                }
                else if (alertText.EndsWith("_TEMP"))
                {
                    alertText = alertText.Substring(0, alertText.Length - "_TEMP".Length);
                    alertTitle = "温度アラート";
                }
                ShowNotification(alertTitle, alertText);

            }
        }

        public void ShowNotification(string contentTitle, string contentText)
        {
            var intent = new Intent(this, typeof(MainActivity));

            // Tapping the notification opens MainActivity; OneShot allows the pending intent to be
            // used only once.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

            var bigTextStyle = new Android.App.Notification.BigTextStyle();
            bigTextStyle.BigText(contentText);

            var notificationBuilder = new Notification.Builder(this, CHANNEL_ID)
                .SetContentTitle(contentTitle)
                .SetContentText(contentText)
                .SetContentIntent(pendingIntent)
                .SetDefaults(NotificationDefaults.Vibrate | NotificationDefaults.Sound)
                .SetSmallIcon(Resource.Drawable.notification_icon)
                .SetAutoCancel(true)
                .SetStyle(bigTextStyle)
                .SetColor(Android.Graphics.Color.Rgb(0x66, 0x99, 0xFF));
            //SetSmallIcon:通知エリアに表示されるアイコン

            var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
            notificationManager.Notify(notificationId++, notificationBuilder.Build());
        }

        public override void OnCreate()
        {
            base.OnCreate();

            FirebaseMessaging.Instance.GetToken().AddOnCompleteListener(new OnCompleteListener());
        }

        public override void OnNewToken(string deviceToken)
        {
            // An empty token is not sent, but it is still logged and passed to the base. Any
            // exception from the two calls is swallowed, so a failed registration is not retried
            // here.
            if (!string.IsNullOrEmpty(deviceToken))
            {
                try
                {
                    AWSHelper.IsInternetAccess();
                    Uty.SendRegistrationToServer(deviceToken);
                }
                catch (Exception)
                {
                }
            }

            Log.Debug(TAG, "MyFirebaseMessagingService/OnNewToken endpointArn received");
            base.OnNewToken(deviceToken);
        }
    }

    public class OnCompleteListener : Java.Lang.Object, global::Android.Gms.Tasks.IOnCompleteListener
    {
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            // A failed token fetch sends nothing; the token can still arrive later through
            // OnNewToken.
            if (!task.IsSuccessful)
                return;

            string deviceToken = task.Result.ToString();
            try
            {
                AWSHelper.IsInternetAccess();
                Uty.SendRegistrationToServer(deviceToken);
            }
            catch (Exception ex)
            {
            }
        }
    }


}
