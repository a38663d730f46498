// Stand-in for Android's main looper: a queue of work run on the main thread, installed as that thread's
// SynchronizationContext, so Device.BeginInvokeOnMainThread and an `await` in a handler come back to it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Launcher
{
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        int pending;
        long lastWork;

        public Thread Thread { get; private set; }

        // Runs on the main thread after each piece of work.
        public event Action WorkDone;

        public event Action<Exception> Error;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref pending);
            queue.Add(() => d(state));
        }

        // Runs d on the main thread and waits for it; an exception it throws is reported, not rethrown.
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                done.Wait();
            }
        }

        public void Invoke(Action action) => Send(_ => action(), null);

        public override SynchronizationContext CreateCopy() => this;

        public void Run()
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            foreach (var work in queue.GetConsumingEnumerable())
            {
                Do(work);
                Interlocked.Exchange(ref lastWork, clock.ElapsedMilliseconds);
                Interlocked.Decrement(ref pending);
                Do(() => WorkDone?.Invoke());
            }
        }

        void Do(Action work)
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                Error?.Invoke(e);
            }
        }

        // Waits until nothing is queued or running and nothing has run for settleMs (at most maxMs).
        public void WaitIdle(int settleMs = 250, int maxMs = 5000)
        {
            var start = clock.ElapsedMilliseconds;
            while (clock.ElapsedMilliseconds - start < maxMs)
            {
                if (Volatile.Read(ref pending) == 0 && clock.ElapsedMilliseconds - Interlocked.Read(ref lastWork) >= settleMs)
                {
                    return;
                }
                Thread.Sleep(20);
            }
        }
    }
}
