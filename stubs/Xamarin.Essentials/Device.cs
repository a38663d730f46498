// Stand-in for Xamarin.Essentials' app and device information: AppInfo, DeviceInfo, DeviceDisplay.
using Android.App;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        // Android's versionName: here the version (major.minor.build) of the app assembly, the one holding the
        // activity marked [Activity(MainLauncher = true)] that Phone.Start launched (1.0.0 for AssemblyVersion 1.0.0.0)
        public static string VersionString => Phone.AppAssembly?.GetName().Version.ToString(3);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Always Android in this stub, where Xamarin.Essentials reports the platform the app
        /// actually runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
        /// <summary>
        /// Always Phone in this stub, where Xamarin.Essentials tells a phone from a tablet by the
        /// device.
        /// </summary>
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
    }

    public readonly struct DevicePlatform
    {
        readonly string name;
        DevicePlatform(string name) { this.name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.name == right.name;
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => left.name != right.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && other.name == name;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name;
    }

    public readonly struct DeviceIdiom
    {
        readonly string name;
        DeviceIdiom(string name) { this.name = name; }
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");
        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.name == right.name;
        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => left.name != right.name;
        public override bool Equals(object obj) => obj is DeviceIdiom other && other.name == name;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name;
    }

    public static class DeviceDisplay
    {
        // A phone held upright: 1080 x 2340 pixels at density 2.75 (440 dpi), i.e. 393 x 851 device-independent units
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
            // The orientation is worked out from the sizes here, and a square screen counts as
            // portrait. Xamarin.Essentials instead takes the orientation as a constructor
            // argument.
            Orientation = height >= width ? DisplayOrientation.Portrait : DisplayOrientation.Landscape;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
    }

    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape,
    }
}
