// Stand-in for ZXing.Net.Mobile's MobileBarcodeScanningOptions (ZXing.Net.Mobile.Core, namespace ZXing.Mobile): the
// scanner's frame and repeat delays, in milliseconds.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public int DelayBetweenAnalyzingFrames { get; set; }

        public int DelayBetweenContinuousScans { get; set; }
    }
}
