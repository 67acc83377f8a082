/*
 * Defines the music facade over library caching, library queries, playlist editing and playlist
 * import and export to files, and raises events when playlist items are added or removed. File
 * access goes through IFileWrapper, and long operations report progress through a callback that
 * takes a double and a status string.
 */
using Velneria.Lib.XF;
using Velneria.Jukebox.Wrappers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velneria.Jukebox.Models;

namespace Velneria.Jukebox.Services
{
    public interface IMusicService
    {
        #region Player independent

        #region Events

        /// <summary>
        /// Occurs when a playlist item is added.
        /// </summary>
        event TypedEventHandler<MusicService, PlaylistItemsAddedEventArgs> PlaylistItemsAdded;

        /// <summary>
        /// Occurs when a playlist item is removed.
        /// </summary>
        event TypedEventHandler<MusicService, PlaylistItemRemovedEventArgs> PlaylistItemRemoved;

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the cached track library and reports its progress through the callback as it
        /// goes.
        /// </summary>
        Task UpdateMusicCache(Action<double, string> updateProgressCallback);

        Task ClearMusicCache();

        #region Query methods

        Task<List<string>> GetGenres();

        Task<List<string>> GetArtists(string genre);

        Task<List<ArtistAlbumYear>> GetAlbums(string artist = null);

        float GetCacheSize();

        Task<int> GetTrackCount();

        Task<int> GetAlbumCount();

        /// <summary>
        /// Takes a partial file path: the end of the track's file path.
        /// </summary>
        Task<Track> GetTrack(string partialFilePath);

        Task<List<Track>> GetTracks(string artist, string album);

        Task<List<Track>> GetTracks(string genre, string artist, string album);

        /// <summary>
        /// Genre defaults to null, so the method can be called with only a playlist name.
        /// </summary>
        Task<List<Track>> GetPlaylistTracksByPlaylistNameAndGenre(string playlistName, string genre = null);

        Task<List<Track>> GetPlaylistTracksByArtistAndAlbum(string artist, string album);

        Task<List<Track>> GetPlaylistTracksBySearchText(string searchText, int limit);
        #endregion

        #region Playlist item add/remove methods

        Task AddToPlaylist(PlaylistItem playlistItem);

        Task AddToPlaylist(List<PlaylistItem> playlistItems);

        Task RemoveFromPlaylist(PlaylistItem playlistItem);

        Task RemoveTopPlaylistItem();

        #endregion

        #region Query methods

        /// <summary>
        /// Takes the PlaylistOrder enum and returns an IList, while the database layer takes a
        /// string and returns a List.
        /// </summary>
        Task<IList<PlaylistItem>> GetPlaylistItems(string playlistName, PlaylistOrder playlistOrder);

        Task<PlaylistItem> GetPlaylistItem(string playlistName, string filePath);

        Task<PlaylistItem> GetPlaylistItem(string playlistName, int index);

        Task<int> GetPlaylistItemCount(string playlistName);

        #endregion

        #region Playlist import/export

        /// <summary>
        /// Reports its outcome as three integer counts.
        /// </summary>
        Task<Tuple<int, int, int>> ImportPlaylistItems(string playlistName, IFileWrapper file, Action<double, string> updateProgressCallback);

        /// <summary>
        /// The export can be limited to one genre, and the method reports a single count.
        /// </summary>
        Task<Tuple<int>> ExportPlaylistItems(string playlistName, string genre, IFileWrapper file, Action<double, string> updateProgressCallback);

        Task ClearPlaylistItems(string playlistName);
        #endregion

        #endregion

        #endregion

        #region Player dependent

        /// <summary>
        /// This is the only member in the player-dependent region; every other member sits in the
        /// player-independent region.
        /// </summary>
        Task<PlaylistItem> GetTopQueueItem();

        #endregion
    }
}
