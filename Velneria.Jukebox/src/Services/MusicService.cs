/*
 * Sits between the view models and the database and storage services. UpdateMusicCache rebuilds
 * the track table from storage, one page at a time. The query methods pass through to the
 * database, and some of them reorder or cast the result. The playlist methods change the stored
 * items first and then announce the change. Import and export turn M3U files into playlist items
 * and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velneria.Jukebox.Models;
using Velneria.Jukebox.Wrappers;
using Velneria.Lib.XF;

namespace Velneria.Jukebox.Services
{
    /// <summary>
    /// Catalogue and playlists over the database, filled from the device's storage. Every add,
    /// remove and clear of a playlist raises an event, so the screens can follow it.
    /// </summary>
    public class MusicService : IMusicService
    {
        #region Private members
        /// <summary>
        /// This is the cache rebuild's page size: tags are read for at most this many files before
        /// each database write.
        /// </summary>
        private const int TracksPerPage = 100;
        private readonly IDatabaseService _databaseService;
        private readonly IStorageService _storageService;
        #endregion

        #region Events
        public event TypedEventHandler<MusicService, PlaylistItemsAddedEventArgs> PlaylistItemsAdded;

        public event TypedEventHandler<MusicService, PlaylistItemRemovedEventArgs> PlaylistItemRemoved;
        #endregion

        #region Constructor
        public MusicService(IDatabaseService databaseService, IStorageService storageService)
        {
            _databaseService = databaseService;
            _storageService = storageService;
        }
        #endregion

        #region Cache
        public async Task UpdateMusicCache(Action<double, string> updateProgressCallback)
        {
            // The table is cleared before anything is read, so if a later step throws, it holds
            // only the pages already written.
            await _databaseService.ClearTracks();

            var totalTracks = _storageService.GetTotalTracks();
            // Genres are read once for all files and handed to every page, keyed by track index.
            var trackGenres = _storageService.GetTrackGenres();

            // For example, 250 tracks give pages starting at 0, 100 and 200, and the last page
            // returns 50 tracks.
            for (var fromTrackIndex = 0; fromTrackIndex < totalTracks; fromTrackIndex += TracksPerPage)
            {
                var tracks = _storageService.GetTracksWithProperties(trackGenres, (uint)fromTrackIndex, TracksPerPage);
                await _databaseService.AddTracks(tracks);

                var tracksDone = fromTrackIndex + tracks.Count;
                // After the second page of that example this reports 200 / 250, which is 0.8, with
                // the text "200 / 250". With no tracks the loop never runs and the callback is
                // never called.
                updateProgressCallback((double)tracksDone / totalTracks, $"{tracksDone} / {totalTracks}");
            }
        }

        public async Task ClearMusicCache()
        {
            await _databaseService.ClearTracks();
        }

        /// <summary>
        /// A 5,767,168-byte database gives 5.5, and a missing database file gives 0.
        /// </summary>
        public float GetCacheSize()
        {
            // Bytes to megabytes, two decimals.
            return (float)Math.Round(_storageService.GetDatabaseFileSize() / (1024.0 * 1024.0), 2);
        }
        #endregion

        #region Query methods
        public Task<List<string>> GetGenres() => _databaseService.GetGenres();

        public Task<List<string>> GetArtists(string genre) => _databaseService.GetArtists(genre);

        public Task<List<ArtistAlbumYear>> GetAlbums(string artist = null) => _databaseService.GetAlbums(artist);

        public Task<int> GetTrackCount() => _databaseService.GetTrackCount();

        public Task<int> GetAlbumCount() => _databaseService.GetAlbumCount();

        public Task<Track> GetTrack(string partialFilePath) => _databaseService.GetTrack(partialFilePath);

        /// <summary>
        /// OrderBy is stable, so tracks with equal TrackNumber keep the order the database
        /// returned.
        /// </summary>
        public async Task<List<Track>> GetTracks(string artist, string album)
        {
            // In album order, for the play mode that plays an album through.
            return (await _databaseService.GetTracks(artist, album)).OrderBy(x => x.TrackNumber).ToList();
        }

        public Task<List<Track>> GetTracks(string genre, string artist, string album) => _databaseService.GetTracks(genre, artist, album);

        public async Task<List<Track>> GetPlaylistTracksByPlaylistNameAndGenre(string playlistName, string genre = null)
        {
            // Cast converts each element by reference and throws if one is not a Track.
            return (await _databaseService.GetPlaylistTracksByPlaylistNameAndGenre(playlistName, genre)).Cast<Track>().ToList();
        }

        public async Task<List<Track>> GetPlaylistTracksByArtistAndAlbum(string artist, string album)
        {
            return (await _databaseService.GetPlaylistTracksByArtistAndAlbum(artist, album)).Cast<Track>().ToList();
        }

        public async Task<List<Track>> GetPlaylistTracksBySearchText(string searchText, int limit)
        {
            return (await _databaseService.GetPlaylistTracksBySearchText(searchText, limit)).Cast<Track>().ToList();
        }

        public async Task<IList<PlaylistItem>> GetPlaylistItems(string playlistName, PlaylistOrder playlistOrder)
        {
            // The order is passed to the database as the enum member's name.
            return await _databaseService.GetPlaylistItems(playlistName, playlistOrder.ToString());
        }

        public Task<PlaylistItem> GetPlaylistItem(string playlistName, string filePath) => _databaseService.GetPlaylistItem(playlistName, filePath);

        public Task<PlaylistItem> GetPlaylistItem(string playlistName, int index) => _databaseService.GetPlaylistItem(playlistName, index);

        public Task<int> GetPlaylistItemCount(string playlistName) => _databaseService.GetPlaylistItemCount(playlistName);

        /// <summary>
        /// The queue is the playlist named by Playlists.Queue, and its top item is the one
        /// PlayerService plays.
        /// </summary>
        public Task<PlaylistItem> GetTopQueueItem() => _databaseService.GetTopPlaylistItem(Playlists.Queue);
        #endregion

        #region Playlist item add/remove methods
        public async Task AddToPlaylist(PlaylistItem playlistItem)
        {
            // A single item goes through the list overload, so it raises one event carrying a
            // one-element list.
            await AddToPlaylist(new List<PlaylistItem> { playlistItem });
        }

        public async Task AddToPlaylist(List<PlaylistItem> playlistItems)
        {
            await _databaseService.AddPlaylistItems(playlistItems);
            // The event is raised only after the database write completes, and it carries the same
            // list instance that was stored.
            PlaylistItemsAdded?.Invoke(this, new PlaylistItemsAddedEventArgs { PlaylistItems = playlistItems });
        }

        /// <summary>
        /// If no stored item matches, nothing is removed and no event is raised.
        /// </summary>
        public async Task RemoveFromPlaylist(PlaylistItem playlistItem)
        {
            // The item handed in is built from a track and has no Id, so the stored one is looked
            // up by playlist name and file path.
            await RemoveStoredPlaylistItem(await _databaseService.GetPlaylistItem(playlistItem.PlaylistName, playlistItem.FilePath));
        }

        public async Task RemoveTopPlaylistItem()
        {
            // An empty queue has no top item, so this does nothing then.
            await RemoveStoredPlaylistItem(await GetTopQueueItem());
        }

        public async Task ClearPlaylistItems(string playlistName)
        {
            await _databaseService.ClearPlaylistItems(playlistName);
            // A clear raises a single event with AllItemsRemoved set and no PlaylistItem, instead
            // of one event per item.
            PlaylistItemRemoved?.Invoke(this, new PlaylistItemRemovedEventArgs { AllItemsRemoved = true, PlaylistName = playlistName });
        }

        private async Task RemoveStoredPlaylistItem(PlaylistItem storedPlaylistItem)
        {
            if (storedPlaylistItem != null)
            {
                await _databaseService.RemovePlaylistItem(storedPlaylistItem);
                // The event carries the stored item, with its Id, rather than the item the caller
                // passed in.
                PlaylistItemRemoved?.Invoke(this, new PlaylistItemRemovedEventArgs { PlaylistName = storedPlaylistItem.PlaylistName, PlaylistItem = storedPlaylistItem });
            }
        }
        #endregion

        #region Playlist import/export
        /// <summary>
        /// Reads an M3U file: one path a line, blank lines and lines starting with "#" skipped.
        /// Each entry's track is found by the end of its path. Returns the counts of new,
        /// existing and failed entries; the new ones are added to the playlist.
        /// </summary>
        public async Task<Tuple<int, int, int>> ImportPlaylistItems(string playlistName, IFileWrapper file, Action<double, string> updateProgressCallback)
        {
            // Trimming comes first, so indented comment lines and lines of spaces are skipped too.
            var entries = (await file.ReadLinesAsync()).Select(x => x.Trim()).Where(x => x.Length > 0 && !x.StartsWith("#")).ToList();
            var newPlaylistItems = new List<PlaylistItem>();
            var existingCount = 0;
            var failedCount = 0;

            for (var i = 0; i < entries.Count; i++)
            {
                // The entry is matched as a partial path, so a relative entry such as
                // "Album/01.mp3" can find a track stored under its full path.
                var track = await _databaseService.GetTrack(entries[i]);
                if (track == null)
                {
                    failedCount++;
                }
                else if (await _databaseService.GetPlaylistItem(playlistName, track.FilePath) != null)
                {
                    // This track is already in the playlist, so it is counted but not added again.
                    existingCount++;
                }
                else
                {
                    newPlaylistItems.Add(PlaylistItem.FromTrack(track, playlistName));
                }

                // Progress is reported after each entry; the 3rd of 12 reports 0.25 and "3 / 12".
                updateProgressCallback((double)(i + 1) / entries.Count, $"{i + 1} / {entries.Count}");
            }

            if (newPlaylistItems.Count > 0)
            {
                // All new items are stored and announced in one call after the loop, so
                // PlaylistItemsAdded fires once.
                await AddToPlaylist(newPlaylistItems);
            }

            // For example, 10 entries with 6 new, 3 already present and 1 unknown return (6, 3,
            // 1).
            return Tuple.Create(newPlaylistItems.Count, existingCount, failedCount);
        }

        /// <summary>
        /// Writes the playlist's tracks, or those of one genre when genre is given, as an M3U
        /// file. A track under the file's folder is written relative to it, any other with its
        /// full path. Returns the count of tracks written.
        /// </summary>
        public async Task<Tuple<int>> ExportPlaylistItems(string playlistName, string genre, IFileWrapper file, Action<double, string> updateProgressCallback)
        {
            var tracks = await _databaseService.GetPlaylistTracksByPlaylistNameAndGenre(playlistName, genre);
            var lines = new List<string>();

            foreach (var track in tracks)
            {
                // With FolderPath "/Music/", a track at "/Music/Rock/a.mp3" is written as
                // "Rock/a.mp3".
                lines.Add(track.FilePath.StartsWith(file.FolderPath) ? track.FilePath.Substring(file.FolderPath.Length) : track.FilePath);
                // Progress counts the lines built so far against the total. An empty selection
                // never calls back and writes an empty file.
                updateProgressCallback((double)lines.Count / tracks.Count, $"{lines.Count} / {tracks.Count}");
            }

            // Lines are joined with "\n" only: there is no trailing newline and no header line.
            await file.WriteTextAsync(string.Join("\n", lines));

            return Tuple.Create(lines.Count);
        }
        #endregion
    }
}
