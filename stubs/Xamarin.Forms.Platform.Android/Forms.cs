// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init gives Xamarin.Forms the
// phone's platform services: RuntimePlatform Android, the main thread's loop (the SynchronizationContext current when
// Init runs, as Android's main looper), timers on it, Android's named font sizes, the loaded assemblies (so
// DependencyService finds the [assembly: Dependency] services), a phone idiom and screen, Application.Properties kept
// in a file of the phone's data folder (PHONE_DATA) and the system resources. Nothing draws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            // Unlike Xamarin.Forms, Init throws when no SynchronizationContext is current, because
            // every main-thread call is later posted to this context.
            var main = SynchronizationContext.Current
                ?? throw new InvalidOperationException("Forms.Init must run on the main thread's loop");
            Device.PlatformServices = new AndroidPlatformServices(main, Thread.CurrentThread);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<IDeserializer, PropertiesDeserializer>();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    class AndroidPlatformServices : IPlatformServices
    {
        // Timers posted to the loop are kept here so that the collector does not stop them.
        static readonly HashSet<Timer> timers = new HashSet<Timer>();
        readonly SynchronizationContext main;
        readonly Thread mainThread;

        public AndroidPlatformServices(SynchronizationContext main, Thread mainThread)
        {
            this.main = main;
            this.mainThread = mainThread;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != mainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always light in this stub, where Xamarin.Forms on Android reads the theme from the
        /// phone's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => main.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    lock (timers) timers.Remove(timer);
                    timer.Dispose();
                }
            }));
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new LoopTicker(this);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
            }
        }

        // Android's text sizes (sp) for the named sizes.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        // Nothing draws, so nothing loads images or measures native views.
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            throw new NotSupportedException("the phone stand-in loads no images");

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("the phone stand-in keeps no isolated storage");

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(Size.Zero);

        /// <summary>
        /// Only writes the address to the console, where Xamarin.Forms on Android starts an
        /// activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[phone] open " + uri);

        public void QuitApplication() => FormsAppCompatActivity.Current?.FinishAsync();

        class LoopTicker : Ticker
        {
            readonly AndroidPlatformServices services;
            Timer timer;

            public LoopTicker(AndroidPlatformServices services) => this.services = services;

            /// <summary>
            /// Ticks every 16 ms from a threading timer whose callbacks are posted to the loop.
            /// Xamarin.Forms on Android ticks with the screen's frames instead.
            /// </summary>
            protected override void EnableTimer() =>
                timer = new Timer(_ => services.BeginInvokeOnMainThread(() => SendSignals(16)), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        static Xamarin.Essentials.DisplayInfo Display => Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;

        public override Size PixelScreenSize => new Size(Display.Width, Display.Height);

        public override Size ScaledScreenSize => new Size(Display.Width / Display.Density, Display.Height / Display.Density);

        public override double ScalingFactor => Display.Density;
    }

    // Application.Properties in PHONE_DATA/PropertyStore.forms (a DataContract dictionary, as the app's private file).
    class PropertiesDeserializer : IDeserializer
    {
        static string FilePath => Path.Combine(global::Android.App.Phone.DataFolder, "PropertyStore.forms");

        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(FilePath))
            {
                return Task.FromResult<IDictionary<string, object>>(null);
            }
            using (var stream = File.OpenRead(FilePath))
            {
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(stream));
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            var temp = FilePath + ".tmp";
            using (var stream = File.Create(temp))
            {
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            }
            File.Copy(temp, FilePath, true);
            File.Delete(temp);
            return Task.CompletedTask;
        }
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Always an empty dictionary here, so no Device.Styles key finds a system entry.
        /// Xamarin.Forms on Android fills this dictionary with the platform's text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
