/*
 * Treats an Android content URI as a text file. The constructor asks the current activity's
 * content resolver for a "filePath" column to work out the folder; if the provider has no such
 * column, it falls back to the URI's own path. Reads return every line, and writes replace the
 * whole content with UTF-8 bytes. Both run on a thread-pool task and need a current activity.
 */
using Android.Database;
using Plugin.CurrentActivity;
using Velneria.Jukebox.Wrappers;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Velneria.Jukebox.Droid.Wrappers
{
    public class FileWrapper : IFileWrapper
    {
        private Android.Net.Uri _uri;
        public string FolderPath { get; set; }

        public FileWrapper(Android.Net.Uri uri)
        {
            _uri = uri;

            var path = GetRealPathFromUri(uri);

            // The trailing separator lets callers append a file name directly to FolderPath.
            FolderPath = Path.GetDirectoryName(path) + Path.DirectorySeparatorChar;
        }

        public async Task<List<string>> ReadLinesAsync()
        {
            var content = new List<string>();

            await Task.Run(() =>
            {
                content = ReadTextFromUri(_uri);
            });

            return content;
        }

        public async Task WriteTextAsync(string content)
        {
            await Task.Run(() =>
            {
                // Mode "wt" truncates, so shorter content leaves no old bytes behind.
                using (var pfd = CrossCurrentActivity.Current.Activity.ContentResolver.OpenFileDescriptor(_uri, "wt"))
                {
                    using (var fos = new Java.IO.FileOutputStream(pfd.FileDescriptor))
                    {
                        fos.Write(Encoding.UTF8.GetBytes(content));

                        fos.Close();
                        pfd.Close();
                    }
                }
            });
        }

        private string GetRealPathFromUri(Android.Net.Uri uri)
        {
            var path = uri.Path;

            using (ICursor cursor = CrossCurrentActivity.Current.Activity.ContentResolver.Query(uri, null, null, null, null))
            {

                if (cursor != null)
                {
                    if (cursor.MoveToFirst())
                    {
                        // GetColumnIndex gives -1 when the provider lacks the column, which keeps
                        // uri.Path.
                        int columnIndex = cursor.GetColumnIndex("filePath");
                        if (columnIndex >= 0)
                        {
                            path = cursor.GetString(columnIndex);
                            // For example, "/mnt/media_rw/usb/songs.txt" becomes
                            // "/storage/usb/songs.txt".
                            path = path.Replace("/mnt/media_rw/", "/storage/");
                        }
                    }

                    cursor.Close();
                }
            }

            return path;
        }

        private List<string> ReadTextFromUri(Android.Net.Uri uri)
        {
            using (Stream inputStream = CrossCurrentActivity.Current.Activity.ContentResolver.OpenInputStream(uri))
            using (Java.IO.BufferedReader reader = new Java.IO.BufferedReader(new Java.IO.InputStreamReader(inputStream)))
            {
                var lines = new List<string>();
                string currentline;

                // ReadLine drops line terminators and returns null at the end, so an empty stream
                // yields an empty list.
                while ((currentline = reader.ReadLine()) != null)
                {
                    lines.Add(currentline);
                }

                return lines;
            }
        }
    }
}
