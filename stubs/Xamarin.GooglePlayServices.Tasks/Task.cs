// Stand-in for Google Play services' Task API (Xamarin.GooglePlayServices.Tasks, Android.Gms.Tasks): a pending result
// whose listeners are called on the thread that added them (the main thread), as with Google's default executor.
using System;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("Xamarin.Firebase.Messaging")]

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        readonly System.Threading.Tasks.Task<Java.Lang.Object> work;
        internal Task(System.Threading.Tasks.Task<Java.Lang.Object> work) { this.work = work; }

        public bool IsSuccessful => work.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;
        public Java.Lang.Object Result => IsSuccessful ? work.Result : throw new InvalidOperationException("The task has no result", work.Exception);

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            var context = SynchronizationContext.Current ?? new SynchronizationContext();
            work.ContinueWith(_ => context.Post(__ => listener.OnComplete(this), null));
            return this;
        }
    }

    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }
}
