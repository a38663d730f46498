// Stand-in for the Android system itself (no counterpart in Mono.Android): the entry points the launcher uses to act as
// the OS - start the app's launcher activity and messaging service, deliver intents - and the phone's settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;

namespace Android.App
{
    public static class Phone
    {
        const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";
        static SynchronizationContext main;
        static Activity current;
        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>
        {
            [Context.ConnectivityService] = new Android.Net.ConnectivityManager(),
            [Context.WifiService] = new Android.Net.Wifi.WifiManager(),
            [Context.NotificationService] = new NotificationManager(),
        };

        // The app: the assembly holding the activity marked [Activity(MainLauncher = true)]
        internal static Assembly AppAssembly { get; private set; }

        // The manifest's package name, taken from the app assembly's name (WiFiCO2Sensor.Droid -> wifico2sensor.droid)
        internal static string PackageName => AppAssembly?.GetName().Name.ToLowerInvariant();

        // The phone's data folder (setting PHONE_DATA): the app's stored files, the messaging token...
        public static string DataFolder
        {
            get
            {
                var dir = Setting("PHONE_DATA", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "wfco2phone"));
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

        // Runs action on the main thread: the SynchronizationContext that was current when Start was called
        internal static void Post(Action action) => (main ?? new SynchronizationContext()).Post(_ => action(), null);

        internal static Java.Lang.Object GetService(string name) => services.TryGetValue(name, out var service) ? service : null;

        // Call on the main thread, with its main loop's SynchronizationContext installed. Creates the launcher activity
        // (OnCreate), then each service that receives Firebase messages (OnCreate), and returns the activity.
        public static Activity Start(Assembly appAssembly)
        {
            main = SynchronizationContext.Current;
            AppAssembly = appAssembly;
            Application.Context = new Application();
            var types = appAssembly.GetTypes();
            var launcher = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = Launch(launcher, new Intent(Application.Context, launcher));
            foreach (var type in types.Where(t => t.GetCustomAttribute<ServiceAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(MessagingEvent))))
            {
                ((Service)Activator.CreateInstance(type)).OnCreate();
            }
            return activity;
        }

        // Starts the activity that the intent names or whose [IntentFilter] matches it, on the main thread: a running
        // single-top activity gets OnNewIntent, otherwise a new one is created. False when no activity takes it.
        public static bool Deliver(Intent intent)
        {
            var type = AppAssembly?.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>() != null
                && (t == intent.Component || t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Matches(intent))));
            if (type == null)
            {
                return false;
            }
            Post(() =>
            {
                if (current != null && current.GetType() == type && type.GetCustomAttribute<ActivityAttribute>().LaunchMode != LaunchMode.Multiple)
                {
                    current.NewIntent(intent);
                }
                else
                {
                    Launch(type, intent);
                }
            });
            return true;
        }

        static Activity Launch(Type type, Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            current = activity;
            activity.Create(intent);
            return activity;
        }

        // Context.StartActivity: a chooser shows what is shared; any other intent goes to the activity that takes it
        internal static void StartActivity(Intent intent)
        {
            if (intent.Action == Intent.ActionChooser)
            {
                var target = (Intent)intent.Extras[Intent.ExtraIntent];
                target.Extras.TryGetValue(Intent.ExtraStream, out var stream);
                var path = (stream as Android.Net.Uri)?.FilePath ?? stream?.ToString();
                Console.WriteLine("[share] " + intent.Extras[Intent.ExtraTitle] + " (" + target.Type + "): " + path);
            }
            else if (!Deliver(intent))
            {
                Console.WriteLine("[intent] no activity takes " + intent);
            }
        }
    }
}
