/*
 * Event payload carrying the added playlist items as a single list.
 */
using System;
using System.Collections.Generic;
using Velneria.Jukebox.Models;

namespace Velneria.Jukebox
{
    public class PlaylistItemsAddedEventArgs: EventArgs
    {
        public List<PlaylistItem> PlaylistItems { get; set; }
    }
}
