/*
 * Hosts the Xamarin.Forms app on Android and receives the sign-in redirect. OnCreate initialises
 * Essentials and Forms, creates the notification channel, and only then loads App. Because the
 * activity is single-top, a later redirect arrives through OnNewIntent. That method trades the
 * code for tokens, reloads the sensors, and then rebuilds the menu and the main page, in that
 * order.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace WiFiCO2Sensor.Droid
{
    /// <summary>
    /// アプリの起動画面。サインインのリダイレクト(sensorapp://redirect)も受け取る
    /// </summary>
    [Activity(Label = "WiFiCO2Sensor", MainLauncher = true, LaunchMode = LaunchMode.SingleTop)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "sensorapp",
        DataHost = "redirect")]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // The channel must exist before notifications posted under CHANNEL_ID can be shown on
            // Android 8 and later.
            CreateNotificationChannel();
            LoadApplication(new App());
        }

        // シングルトップのため、リダイレクトは新しいIntentとして届く
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // リダイレクトハンドラ: codeは使い捨てのため、受け取ったら一度だけトークンに交換する
            string code = intent.Data?.GetQueryParameter("code");
            if (string.IsNullOrEmpty(code))
            {
                return;
            }
            AWSHelper.GetTokensByCode(code);

            // センサー登録後と同じく、センサーを読み込み、メニューを作り直してメイン画面を表示する
            UserDataModel.GetInstance().GetSensors();
            var app = Xamarin.Forms.Application.Current as App;
            app.ReloadFlyoutPage();
            // Swapping the main page is posted to the main thread, so it runs after this method
            // has returned.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { app.SetMainPage(); });
        }

        // プッシュ通知のチャンネルを作成する
        void CreateNotificationChannel()
        {
            var channel = new NotificationChannel(MyFirebaseMessagingService.CHANNEL_ID, "WiFiCO2Sensor", NotificationImportance.Default);
            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
