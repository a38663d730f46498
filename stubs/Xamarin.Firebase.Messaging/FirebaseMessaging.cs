// Stand-in for Firebase Cloud Messaging (Xamarin.Firebase.Messaging): the phone's registration token, made once and
// kept in the phone's data folder, and the messaging service that receives push messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using Android.App;

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        static readonly object gate = new object();
        FirebaseMessaging() { }
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.Task(System.Threading.Tasks.Task.Run(() => (Java.Lang.Object)new Java.Lang.String(Token)));

        // The token of this phone: generated at first use, then read from <PHONE_DATA>/fcm_token
        internal static string Token
        {
            get
            {
                lock (gate)
                {
                    var path = Path.Combine(Phone.DataFolder, "fcm_token");
                    if (!File.Exists(path))
                    {
                        var bytes = new byte[120];
                        using (var random = RandomNumberGenerator.Create())
                        {
                            random.GetBytes(bytes);
                        }
                        var text = Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_');
                        File.WriteAllText(path, text.Substring(0, 22) + ":APA91b" + text.Substring(22, 134));
                    }
                    return File.ReadAllText(path).Trim();
                }
            }
        }
    }

    public class FirebaseMessagingService : Service
    {
        static FirebaseMessagingService running;

        // Created by the system (Phone.Start), which calls OnCreate; the token follows on the main thread afterwards
        public FirebaseMessagingService()
        {
            running = this;
            (SynchronizationContext.Current ?? new SynchronizationContext()).Post(_ => OnNewToken(FirebaseMessaging.Token), null);
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }

        // A push message arrives: its data {"message": message} goes to OnMessageReceived on a background thread, as on
        // Android; returns when the service has handled it
        public static void Push(string message)
        {
            var service = running ?? throw new InvalidOperationException("No messaging service is running");
            var remote = new RemoteMessage(new Dictionary<string, string> { ["message"] = message });
            System.Threading.Tasks.Task.Run(() => service.OnMessageReceived(remote)).GetAwaiter().GetResult();
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        internal RemoteMessage(IDictionary<string, string> data) { Data = data; }
        public string From { get; }
        public IDictionary<string, string> Data { get; }
    }
}
