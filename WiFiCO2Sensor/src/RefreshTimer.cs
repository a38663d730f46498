/*
 * Runs a callback repeatedly on the Xamarin.Forms device timer at a fixed interval until stopped.
 * Start captures the current cancellation source, and each tick checks it, so Stop ends the timers
 * started before it while later Start calls still run.
 */
using System;
using System.Threading;

using Xamarin.Forms;

namespace WiFiCO2Sensor
{
    /// <summary>
    /// 定期実行を行うためのタイマー
    /// </summary>
    public class RefreshTimer
    {
        private readonly TimeSpan timespan;
        private readonly Action callback;
        private CancellationTokenSource cancellation;


        public RefreshTimer(TimeSpan timespan, Action callback)
        {
            this.timespan = timespan;
            this.callback = callback;
            this.cancellation = new CancellationTokenSource();
        }


        public void Start()
        {
            // Held locally so this timer keeps watching its own source after Stop swaps in a new
            // one.
            var ct = this.cancellation;

            Device.StartTimer(this.timespan,
                () =>
                {
                    if (ct.IsCancellationRequested)
                    {
                        // Returning false ends this timer's repetition.
                        return false;
                    }

                    this.callback();

                    // Returning true schedules the next tick after another interval.
                    return true;
                });
        }


        public void Stop()
        {
            // IsCancellationRequestedがTrueになっているインスタンスを捨てて
            // 新しいインスタンスを生成する
            Interlocked.Exchange(ref this.cancellation, new CancellationTokenSource()).Cancel();
        }
    }
}
