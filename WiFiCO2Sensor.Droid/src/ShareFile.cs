/*
 * Implements IShareFile on Android and is registered through the Forms DependencyService. It turns
 * a local file path into a content URI and hands that URI to the system share chooser.
 */
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(WiFiCO2Sensor.Droid.ShareFile))]
namespace WiFiCO2Sensor.Droid
{
    /// <summary>
    /// ファイルをFileProvider経由で他のアプリへ送る
    /// </summary>
    public class ShareFile : IShareFile
    {
        public Task RequestAsyncDroid(ShareFileRequest request)
        {
            var context = Android.App.Application.Context;
            var file = new Java.IO.File(request.File.FullPath);
            // image_share_filepaths で公開したフォルダのファイルだけURIにできる
            var uri = AndroidX.Core.Content.FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", file);

            var intent = new Intent(Intent.ActionSend);
            intent.SetType(request.File.ContentType);
            intent.PutExtra(Intent.ExtraStream, uri);
            // The read permission travels with the intent so the receiving app can open the URI.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);

            var chooser = Intent.CreateChooser(intent, request.Title);
            // NewTask is needed because the chooser is started from the application context rather
            // than from an activity.
            chooser.AddFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
            context.StartActivity(chooser);
            // Completes at once and does not wait for the user to pick a target.
            return Task.CompletedTask;
        }
    }
}
