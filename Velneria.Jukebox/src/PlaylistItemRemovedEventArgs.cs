/*
 * Event payload for a removal, holding a playlist name, a removed item and a flag marking that all
 * items were removed.
 */
using System;
using Velneria.Jukebox.Models;

namespace Velneria.Jukebox
{
    public class PlaylistItemRemovedEventArgs: EventArgs
    {
        public bool AllItemsRemoved { get; set; }
        public string PlaylistName { get; set; }
        public PlaylistItem PlaylistItem { get; set; }
    }
}
