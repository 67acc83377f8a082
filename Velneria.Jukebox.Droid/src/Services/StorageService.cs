/*
 * Android side of the storage interface, in two parts. For the catalogue, every call enumerates
 * the audio files under the public Music folder afresh, sorts them ordinally by path and reads
 * their tags with TagLib. A track's index in that sorted list is the key shared by GetTrackGenres
 * and GetTracksWithProperties. For playlist files, each import or export stores its callback and
 * opens the system document picker. The activity then passes the picker's answer to
 * OnDocumentPicked, which clears and runs that callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Plugin.CurrentActivity;
using Velneria.Jukebox.Droid.Wrappers;
using Velneria.Jukebox.Models;
using Velneria.Jukebox.Services;
using Velneria.Jukebox.Wrappers;
using Xamarin.Forms;

namespace Velneria.Jukebox.Droid.Services
{
    /// <summary>
    /// The audio files of the device's music folder, sorted by path, with their tags read by
    /// TagLib; and the document picker for playlist files.
    /// </summary>
    public class StorageService : IStorageService
    {
        #region Private members
        private const int PickDocumentRequestCode = 1;
        /// <summary>
        /// Each extension is compared against the lower-cased file extension, so ".MP3" matches
        /// too.
        /// </summary>
        private static readonly string[] AudioFileExtensions = { ".aac", ".flac", ".m4a", ".mp3", ".ogg", ".opus", ".wav", ".wma" };
        /// <summary>
        /// Only one pick is pending at a time: starting another pick replaces this callback, and
        /// OnDocumentPicked clears it.
        /// </summary>
        private Action<IFileWrapper> _documentPickedCallback;
        #endregion

        #region Tracks
        public int GetTotalTracks()
        {
            // Each call enumerates and sorts the folder again.
            return GetTrackFilePaths().Count;
        }

        /// <summary>
        /// The genre of each track that has one, by the track's index in the sorted file list.
        /// </summary>
        public Dictionary<int, string> GetTrackGenres()
        {
            var trackGenres = new Dictionary<int, string>();
            var trackFilePaths = GetTrackFilePaths();
            for (var i = 0; i < trackFilePaths.Count; i++)
            {
                // ReadTags returns null for unreadable files, so their indexes are left out of the
                // dictionary.
                using (var file = ReadTags(trackFilePaths[i]))
                {
                    if (file?.Tag.FirstGenre != null)
                    {
                        trackGenres[i] = file.Tag.FirstGenre;
                    }
                }
            }
            return trackGenres;
        }

        public List<Track> GetTracksWithProperties(Dictionary<int, string> trackGenres, uint fromTrackIndex, uint numberOfItems)
        {
            // The index is paired with each path before Skip, so it stays the position in the
            // whole sorted list and matches the keys of trackGenres. For example, fromTrackIndex
            // 100 with numberOfItems 100 reads the paths at positions 100 to 199.
            return GetTrackFilePaths()
                .Select((filePath, index) => (filePath, index))
                .Skip((int)fromTrackIndex)
                .Take((int)numberOfItems)
                .Select(x =>
                {
                    var track = ReadTrack(x.filePath);
                    // This replaces the genre ReadTrack just read with the one from the
                    // dictionary, or with null when that index has none.
                    track.Genre = trackGenres.TryGetValue(x.index, out var genre) ? genre : null;
                    return track;
                })
                .ToList();
        }

        public Task<Track> CreateTrackFromFilePath(string absolutePath)
        {
            // Reading tags is file I/O, so it runs on the thread pool.
            return Task.Run(() => ReadTrack(absolutePath));
        }

        /// <summary>
        /// The file's first picture, or null where it has none.
        /// </summary>
        public Task<ImageSource> GetAlbumArt(string absolutePath)
        {
            return Task.Run(() =>
            {
                using (var file = ReadTags(absolutePath))
                {
                    // This takes the raw bytes of the first embedded picture. It is null for a
                    // file without pictures or with unreadable tags.
                    var pictureData = file?.Tag.Pictures.FirstOrDefault()?.Data.Data;
                    // The factory wraps the captured byte array in a new MemoryStream each time
                    // the image is loaded, so the image does not depend on the disposed TagLib
                    // file.
                    return pictureData == null ? null : ImageSource.FromStream(() => new MemoryStream(pictureData));
                }
            });
        }

        public long GetDatabaseFileSize()
        {
            var databaseFile = new FileInfo(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Jukebox.sqlite"));
            // A database file that doesn't exist counts as 0 bytes.
            return databaseFile.Exists ? databaseFile.Length : 0;
        }
        #endregion

        #region Playlist files
        public void ImportPlaylist(Action<IFileWrapper> callback)
        {
            PickDocument(new Intent(Intent.ActionOpenDocument), callback);
        }

        public void ImportQueue(Action<IFileWrapper> callback)
        {
            PickDocument(new Intent(Intent.ActionOpenDocument), callback);
        }

        public void ExportPlaylist(string filenameWithoutExtension, Action<IFileWrapper> callback)
        {
            // The picker proposes the name with ".m3u" appended, so "Favorites" becomes
            // "Favorites.m3u".
            PickDocument(new Intent(Intent.ActionCreateDocument).PutExtra(Intent.ExtraTitle, filenameWithoutExtension + ".m3u"), callback);
        }

        /// <summary>
        /// Called by the activity with the picker's answer; a cancelled pick calls nothing.
        /// </summary>
        public void OnDocumentPicked(Result resultCode, Intent data)
        {
            // The callback is taken and cleared before it runs, so it runs at most once per pick,
            // even if it starts another pick itself.
            var callback = _documentPickedCallback;
            _documentPickedCallback = null;
            if (resultCode == Result.Ok && callback != null)
            {
                // data.Data is the picked document's content URI, wrapped for reading or writing.
                callback(new FileWrapper(data.Data));
            }
        }
        #endregion

        #region Private methods
        private void PickDocument(Intent intent, Action<IFileWrapper> callback)
        {
            _documentPickedCallback = callback;
            intent.AddCategory(Intent.CategoryOpenable).SetType("*/*");
            CrossCurrentActivity.Current.Activity.StartActivityForResult(intent, PickDocumentRequestCode);
        }

        private static List<string> GetTrackFilePaths()
        {
            var musicFolderPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryMusic).AbsolutePath;
            // Without a Music folder the result is an empty list.
            if (!Directory.Exists(musicFolderPath))
            {
                return new List<string>();
            }
            // Ordinal sorting gives the same order on every call regardless of culture, which the
            // index-keyed genre lookup needs.
            return Directory.EnumerateFiles(musicFolderPath, "*", SearchOption.AllDirectories)
                .Where(x => AudioFileExtensions.Contains(Path.GetExtension(x).ToLowerInvariant()))
                .OrderBy(x => x, StringComparer.Ordinal)
                .ToList();
        }

        /// <summary>
        /// A file whose tags can't be read still counts as a track, named by its file.
        /// </summary>
        private static Track ReadTrack(string filePath)
        {
            // The file name without its extension is the fallback title, so ".../01 Intro.mp3" is
            // titled "01 Intro".
            var track = new Track { FilePath = filePath, Title = Path.GetFileNameWithoutExtension(filePath) };
            using (var file = ReadTags(filePath))
            {
                if (file != null)
                {
                    track.Genre = file.Tag.FirstGenre;
                    // The album artist stands in when no performer is tagged.
                    track.Artist = file.Tag.FirstPerformer ?? file.Tag.FirstAlbumArtist;
                    track.Album = file.Tag.Album;
                    track.Year = file.Tag.Year;
                    track.TrackNumber = file.Tag.Track;
                    // A tagged title replaces the file-name fallback; an untagged one keeps it.
                    track.Title = file.Tag.Title ?? track.Title;
                    track.Duration = (float)file.Properties.Duration.TotalSeconds;
                }
            }
            return track;
        }

        private static TagLib.File ReadTags(string filePath)
        {
            try
            {
                // Callers dispose the returned file with a using block, which also accepts the
                // null returned on failure.
                return TagLib.File.Create(filePath);
            }
            catch (Exception e) when (e is TagLib.UnsupportedFormatException || e is TagLib.CorruptFileException || e is IOException)
            {
                // Only unsupported, corrupt or unreadable files become null; any other exception
                // still propagates.
                return null;
            }
        }
        #endregion
    }
}
