// Stand-in for Xamarin.Essentials' Android platform hook, network state, permissions and location.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Net;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        // Nothing to keep: the phone (Mono.Android's stand-in) already knows the app and its main thread
        public static void Init(Activity activity, Android.OS.Bundle bundle)
        {
        }
    }

    // Follows the phone's Wi-Fi: Internet on the home network, Local on one without internet (the sensor's access point)
    public static class Connectivity
    {
        static Connectivity()
        {
            Radio.Changed += () =>
            {
                var args = new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles);
                Phone.Post(() => ConnectivityChanged?.Invoke(null, args));
            };
        }

        public static NetworkAccess NetworkAccess => Radio.Internet ? NetworkAccess.Internet : NetworkAccess.Local;
        public static IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };

        // Raised on the main thread whenever the phone's Wi-Fi changes network
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public enum NetworkAccess
    {
        Unknown,
        Local,
        Internet,
    }

    public enum ConnectionProfile
    {
        WiFi,
    }

    // The user grants what the app asks for
    public static partial class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);

        public abstract class BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted,
    }

    public static class Geolocation
    {
        // Location services are on; the app only checks that a fix comes back
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(new Location());
    }

    public class Location
    {
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy) { }
    }

    public enum GeolocationAccuracy
    {
        Default,
        Medium,
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message) { }
    }
}
