// Stand-in for Syncfusion.Licensing's SyncfusionLicenseProvider (Syncfusion.Licensing): it keeps the key the app
// registers and accepts none, so the licence check stays in force; no key is made for it.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static string RegisteredKey { get; private set; }

        public static void RegisterLicense(string licenseKey)
        {
            RegisteredKey = licenseKey;
        }
    }
}
