/*
 * Describes the persistent store for scanned tracks and playlist items: adding and clearing
 * tracks, adding, removing and clearing the items of a named playlist, and queries for genres,
 * artists, albums, counts and tracks. Playlists are addressed by name, and a single item can be
 * fetched either by its index or by its file path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velneria.Jukebox.Models;

namespace Velneria.Jukebox.Services
{
    public interface IDatabaseService
    {
        Task AddPlaylistItem(PlaylistItem playlistItem);

        Task AddPlaylistItems(List<PlaylistItem> playlistItems);

        Task AddTrack(Track track);

        Task AddTracks(List<Track> tracks);

        Task ClearPlaylistItems(string playlistName);

        Task ClearTracks();

        Task<int> GetAlbumCount();

        Task<List<ArtistAlbumYear>> GetAlbums(string artist);

        Task<List<string>> GetArtists(string genre);

        Task<List<string>> GetGenres();

        Task<PlaylistItem> GetPlaylistItem(string playlistName, int index);

        Task<PlaylistItem> GetPlaylistItem(string playlistName, string filePath);

        Task<int> GetPlaylistItemCount(string playlistName);

        /// <summary>
        /// Here the ordering arrives as a string, whereas IMusicService takes a PlaylistOrder
        /// value.
        /// </summary>
        Task<List<PlaylistItem>> GetPlaylistItems(string playlistName, string playlistOrder);

        /// <summary>
        /// These three queries return PlaylistTrack rows, while the matching IMusicService queries
        /// return Track lists.
        /// </summary>
        Task<List<PlaylistTrack>> GetPlaylistTracksByPlaylistNameAndGenre(string playlistName, string genre);

        Task<List<PlaylistTrack>> GetPlaylistTracksByArtistAndAlbum(string artist, string album);

        Task<List<PlaylistTrack>> GetPlaylistTracksBySearchText(string searchText, int limit);

        Task<PlaylistItem> GetTopPlaylistItem(string playlistName);

        Task<Track> GetTrack(string partialFilePath);

        Task<int> GetTrackCount();

        Task<List<Track>> GetTracks(string artist, string album);

        Task<List<Track>> GetTracks(string genre, string artist, string album);

        Task RemovePlaylistItem(PlaylistItem playlistItem);
    }
}
