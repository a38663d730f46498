// Stand-in for Mono.Android's Android.App and Android.Content: application, activities, services, intents, notifications.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        internal void Create(Intent intent)
        {
            Intent = intent;
            OnCreate(null);
        }

        internal void NewIntent(Intent intent) => OnNewIntent(intent);
    }

    public abstract class Service : Context
    {
        public virtual void OnCreate()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }

        // Android's implicit-intent match: the action, every category of the intent plus DEFAULT, and the data's scheme and host
        internal bool Matches(Intent intent)
        {
            // An intent without an action fails here; Android passes it whenever the filter lists
            // at least one action.
            if (Array.IndexOf(Actions, intent.Action) < 0)
            {
                return false;
            }
            foreach (var category in new List<string>(intent.Categories) { Intent.CategoryDefault })
            {
                if (Categories == null || Array.IndexOf(Categories, category) < 0)
                {
                    return false;
                }
            }
            // Intent.Type is never compared, whereas Android also matches the intent's MIME type
            // against the filter's.
            if (DataScheme == null)
            {
                return intent.Data == null;
            }
            return intent.Data?.Scheme == DataScheme && (DataHost == null || intent.Data.Host == DataHost);
        }
    }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent) { Intent = intent; }
        internal Intent Intent { get; }
        /// <summary>
        /// requestCode and flags are ignored and each call makes a new object; Android uses them to
        /// reuse, update or cancel an existing PendingIntent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
    }

    public class Notification : Java.Lang.Object
    {
        internal string ChannelId, Title, Text;

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();
            public Builder(Context context, string channelId) { notification.ChannelId = channelId; }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            /// <summary>
            /// These setters keep nothing, unlike Android, whose notification carries the tap
            /// intent, defaults, icon, auto-cancel and color.
            /// </summary>
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetDefaults(NotificationDefaults defaults) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetStyle(Style style)
            {
                // Big text replaces the content text here; Android keeps the content text for the
                // collapsed view and shows the big text when expanded.
                if (style is BigTextStyle big && big.Text != null)
                {
                    notification.Text = big.Text;
                }
                return this;
            }
            public Notification Build() => notification;
        }

        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            internal string Text;
            public BigTextStyle BigText(string text) { Text = text; return this; }
        }
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
    }

    public enum NotificationImportance
    {
        Default = 3,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
        public string Id { get; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        readonly HashSet<string> channels = new HashSet<string>();
        internal NotificationManager() { }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
            {
                channels.Add(channel.Id);
            }
        }

        // The notification shade: printed. From Android 8 (API 26) one posted to a channel never created is dropped.
        public void Notify(int id, Notification notification)
        {
            lock (channels)
            {
                // The id is ignored, so each call prints anew, whereas Android replaces a shown
                // notification that has the same id.
                if ((int)Build.VERSION.SdkInt < 26 || channels.Contains(notification.ChannelId))
                {
                    Console.WriteLine("[notification] " + notification.Title + ": " + notification.Text);
                }
            }
        }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";
        public const string WifiService = "wifi";

        public Java.Lang.Object GetSystemService(string name) => Android.App.Phone.GetService(name);
        public string PackageName => Android.App.Phone.PackageName;
        public void StartActivity(Intent intent) => Android.App.Phone.StartActivity(intent);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        internal const string ActionChooser = "android.intent.action.CHOOSER";
        internal const string ExtraIntent = "android.intent.extra.INTENT";
        internal const string ExtraTitle = "android.intent.extra.TITLE";

        internal readonly List<string> Categories = new List<string>();
        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) : this(action) { Data = uri; }
        public Intent(Context context, System.Type type) { Component = type; }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        internal System.Type Component { get; }

        public Intent SetType(string type) { Type = type; return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { Extras[name] = value; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras[ExtraIntent] = target;
            chooser.Extras[ExtraTitle] = title;
            return chooser;
        }

        public override string ToString() => "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + (Type != null ? " typ=" + Type : "") + (Component != null ? " cmp=" + Component.FullName : "") + " }";
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NewTask = 0x10000000,
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }
}
