/*
 * Builds a new PlaylistItem for a named playlist from either of two track view models, copying the
 * file path, genre, artist, album, title, year and duration.
 */
using Velneria.Jukebox.Models;
using Velneria.Jukebox.ViewModels;

namespace Velneria.Jukebox.Extensions
{
    public static class PlaylistItemExtensions
    {
        public static PlaylistItem FromTrackViewModel(this TrackViewModel track, string playlistName)
        {
            return new PlaylistItem
            {
                PlaylistName = playlistName,
                FilePath = track.FilePath,
                Genre = track.Genre,
                Artist = track.Artist,
                Album = track.Album,
                Title = track.Title,
                Year = track.Year.GetValueOrDefault(),
                Duration = track.Duration
            };
        }

        /// <summary>
        /// Unlike the track-list mapping, this one takes the file path and title from the
        /// Current-prefixed properties; in both mappings a null Year is stored as its default value
        /// through GetValueOrDefault.
        /// </summary>
        public static PlaylistItem FromTrackInfoViewModel(this TrackInfoViewModel track, string playlistName)
        {
            return new PlaylistItem
            {
                PlaylistName = playlistName,
                FilePath = track.CurrentFilePath,
                Genre = track.Genre,
                Artist = track.Artist,
                Album = track.Album,
                Title = track.CurrentTitle,
                Year = track.Year.GetValueOrDefault(),
                Duration = track.Duration
            };
        }
    }
}
