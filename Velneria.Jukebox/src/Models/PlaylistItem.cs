/*
 * Playlist entry that carries a track's metadata together with the playlist it belongs to and an
 * insertion time. FromTrack is the only shown way to build one, and it is used to fill both the
 * "Queue" and "Shuffle" playlists.
 */
using System;

namespace Velneria.Jukebox.Models
{
    public class PlaylistItem
    {
        public long? Id { get; set; }
        public string Genre { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public uint Year { get; set; }
        public string Title { get; set; }
        public float Duration { get; set; }
        public string FilePath { get; set; }
        public string PlaylistName { get; set; }
        public DateTime Inserted { get; set; }

        /// <summary>
        /// Copies the track's metadata and sets the playlist name. Id and Inserted are not set, so
        /// they keep their defaults (null and DateTime.MinValue), and the track's TrackNumber is
        /// dropped.
        /// </summary>
        public static PlaylistItem FromTrack(Track track, string playlistName)
        {
            return new PlaylistItem()
            {
                PlaylistName = playlistName,
                FilePath = track.FilePath,
                Genre = track.Genre,
                Artist = track.Artist,
                Album = track.Album,
                Title = track.Title,
                Year = track.Year,
                Duration = track.Duration
            };
        }
    }
}
