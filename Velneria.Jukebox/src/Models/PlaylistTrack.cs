/*
 * Track extended with one playlist name and a list of playlist names.
 */
using System.Collections.Generic;

namespace Velneria.Jukebox.Models
{
    public class PlaylistTrack : Track
    {
        public string PlaylistName { get; set; }
        public List<string> PlaylistNames { get; set; }
    }
}
