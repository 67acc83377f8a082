/*
 * Event payload carrying one playlist item, which the constructor sets and the public setter can
 * later replace.
 */
using System;
using Velneria.Jukebox.Models;

namespace Velneria.Jukebox
{
    public class PlaylistItemEventArgs : EventArgs
    {
        public PlaylistItem PlaylistItem { get; set; }


        public PlaylistItemEventArgs(PlaylistItem playlistItem)
        {
            PlaylistItem = playlistItem;
        }
    }
}
