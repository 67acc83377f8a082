// Stand-in for Android's content and storage parts: Context, Intent, ContentResolver with its
// cursor and file descriptors, Uri, Bundle and the public music folder. Documents are plain files.
using System.Collections.Generic;
using System.IO;

namespace Android.Content
{
    public class Context
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();
    }

    public class Intent
    {
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionCreateDocument = "android.intent.action.CREATE_DOCUMENT";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent(string action) => Action = action;

        public string Action { get; }
        public Net.Uri Data { get; set; }

        // The picker here offers every file, whatever type and category are asked for.
        public Intent SetType(string type) => this;

        public Intent AddCategory(string category) => this;

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value : null;
    }

    public class ContentResolver
    {
        /// <summary>
        /// A document's name and size, as the document provider answers.
        /// </summary>
        public Database.ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // The projection, selection, arguments and sort order are ignored, where Android
            // passes them on to the document provider. This cursor always has these two columns,
            // and has no row when the file does not exist.
            var cursor = new Database.MatrixCursor(new[] { "_display_name", "_size" });
            if (File.Exists(uri.Path))
            {
                cursor.AddRow(new[] { Path.GetFileName(uri.Path), new FileInfo(uri.Path).Length.ToString() });
            }
            return cursor;
        }

        public Stream OpenInputStream(Net.Uri uri) => File.OpenRead(uri.Path);

        /// <summary>
        /// As a document provider does, "w" writes over the start of the document and only "wt"
        /// truncates it first.
        /// </summary>
        public OS.ParcelFileDescriptor OpenFileDescriptor(Net.Uri uri, string mode)
        {
            // Two modes work differently from Android here. A mode of "rw" gives a write-only
            // stream, where Android opens the file for reading and writing. A mode of "wa" writes
            // from the start of the file, where Android appends.
            var stream = mode.Contains("w") ? new FileStream(uri.Path, mode.Contains("t") ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.Write) : File.OpenRead(uri.Path);
            return new OS.ParcelFileDescriptor(new Java.IO.FileDescriptor(stream));
        }
    }
}

namespace Android.Database
{
    public interface ICursor : System.IDisposable
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        void Close();
    }

    public class MatrixCursor : ICursor
    {
        private readonly string[] _columnNames;
        private readonly List<string[]> _rows = new List<string[]>();
        private int _position = -1;

        public MatrixCursor(string[] columnNames) => _columnNames = columnNames;

        public void AddRow(string[] row) => _rows.Add(row);

        public bool MoveToFirst()
        {
            _position = 0;
            return _rows.Count > 0;
        }

        public int GetColumnIndex(string columnName) => System.Array.IndexOf(_columnNames, columnName);
        public string GetString(int columnIndex) => _rows[_position][columnIndex];
        public void Close() => _rows.Clear();
        public void Dispose() => Close();
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly System.Uri _uri;

        private Uri(System.Uri uri) => _uri = uri;

        public string Path => _uri.LocalPath;

        public static Uri Parse(string uriString) => new Uri(new System.Uri(uriString));
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Environment
    {
        public const string DirectoryMusic = "Music";

        /// <summary>
        /// The folder of that type under the one that EXTERNAL_STORAGE names.
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(Path.Combine(System.Environment.GetEnvironmentVariable("EXTERNAL_STORAGE") ?? "", type));
    }

    public sealed class ParcelFileDescriptor : System.IDisposable
    {
        public ParcelFileDescriptor(Java.IO.FileDescriptor fileDescriptor) => FileDescriptor = fileDescriptor;

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public void Close() => FileDescriptor.Stream.Dispose();
        public void Dispose() => Close();
    }
}
