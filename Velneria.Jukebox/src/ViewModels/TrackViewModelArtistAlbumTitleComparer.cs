/*
 * Orders track rows by artist, then album, then title, using the culture-sensitive comparison of
 * string.CompareTo.
 */
using System;
using System.Collections.Generic;

namespace Velneria.Jukebox.ViewModels
{
    public class TrackViewModelArtistAlbumTitleComparer : IComparer<TrackViewModel>
    {
        /// <summary>
        /// A null field on x skips that level instead of ordering by it. A non-null field on x
        /// compared with a null one on y sorts x after y.
        /// </summary>
        public int Compare(TrackViewModel x, TrackViewModel y)
        {
            if (x.Artist != null)
            {
                var artistCompare = x.Artist.CompareTo(y.Artist);

                if (artistCompare != 0)
                    return artistCompare;
            }

            if (x.Album != null)
            {
                var albumCompare = x.Album.CompareTo(y.Album);

                if (albumCompare != 0)
                    return albumCompare;
            }
           
            if (x.Title != null)
                return x.Title.CompareTo(y.Title);

            return 0;
        }
    }
}
