/*
 * Declares one awaitable operation that receives a Xamarin.Essentials ShareFileRequest.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace WiFiCO2Sensor
{
    public interface IShareFile
    {
        Task RequestAsyncDroid(ShareFileRequest request);
    }
}
