/*
 * Holds a snapshot of a playlist item's metadata, title, file path and duration for an info view;
 * it can be built only through the static factory because the constructor is private.
 */
using Velneria.Jukebox.Models;

namespace Velneria.Jukebox.ViewModels
{
    public class TrackInfoViewModel : AlbumInfoViewModel
    {
        #region Public properties
        public string CurrentTitle { get; set; }
        public string CurrentFilePath { get; set; }
        public float Duration { get; set; }
        #endregion

        #region Constructor
        private TrackInfoViewModel()
        {
        } 
        #endregion

        #region Public methods
        /// <summary>
        /// Returns null for a null item instead of throwing. A year of 0 becomes null: Year 0 maps
        /// to null, while 1999 stays 1999. Genre, Artist, Album and Year are members inherited from
        /// AlbumInfoViewModel.
        /// </summary>
        public static TrackInfoViewModel CreateFromPlaylistItem(PlaylistItem currentTrack)
        {
            if (currentTrack != null)
            {
                return new TrackInfoViewModel
                {
                    Genre = currentTrack.Genre,
                    Artist = currentTrack.Artist,
                    Album = currentTrack.Album,
                    CurrentTitle = currentTrack.Title,
                    Year = currentTrack.Year > 0 ? currentTrack.Year : (uint?)null,
                    Duration = currentTrack.Duration,
                    CurrentFilePath = currentTrack.FilePath
                };
            }
            else
            {
                return null;
            }
        } 
        #endregion
    }
}
