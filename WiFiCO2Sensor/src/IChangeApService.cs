/*
 * Declares a Wi-Fi contract: read the SSID, switch router asynchronously with credentials, remove
 * by MAC, unbind and disconnect.
 */
using System.Threading.Tasks;

namespace WiFiCO2Sensor
{
    public interface IChangeApService
    {
        string GetSSID();
        Task<bool> ChangeWifiRouterAsync(string ssidName, string pass);
        void removeNetworkInfo(string macAddress);
        void unbindNetwork();
        bool DisconnectNetwork();
    }
}
