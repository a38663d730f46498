// Stand-in for Mono.Android's Android.OS, Android.Util, Android.Graphics and Android.Runtime members the app calls.
using System;
using Android.App;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public static class Build
    {
        public static class VERSION
        {
            // The phone's Android API level: setting PHONE_SDK, 30 (Android 11) by default
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)int.Parse(Phone.Setting("PHONE_SDK", "30"));
        }
    }

    public enum BuildVersionCodes
    {
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
    }
}

namespace Android.Util
{
    public static class Log
    {
        // logcat: written to standard error, apart from the screen
        public static void Debug(string tag, string msg) => Console.Error.WriteLine("D/" + tag + ": " + msg);
    }
}

namespace Android.Graphics
{
    public static class Color
    {
        public static int Rgb(int red, int green, int blue) => unchecked((int)0xFF000000) | (red & 0xFF) << 16 | (green & 0xFF) << 8 | (blue & 0xFF);
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Xamarin.Android rewrites library resource ids here at run time; the app's ids are already final
        public static void UpdateIdValues()
        {
        }
    }
}
