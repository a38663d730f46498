// Stand-in for AndroidX Core's FileProvider (Xamarin.AndroidX.Core): hands out content:// uris for files to share.
using Android.Content;

namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        // content://<authority>/<file name>; the uri keeps the file's path, which the share sheet shows
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var uri = Android.Net.Uri.Parse("content://" + authority + "/" + System.Uri.EscapeDataString(file.Name));
            uri.FilePath = file.AbsolutePath;
            return uri;
        }
    }
}
