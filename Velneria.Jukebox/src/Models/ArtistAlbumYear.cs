/*
 * Plain data holder pairing an album name with its artist and a year.
 */
namespace Velneria.Jukebox.Models
{
    public class ArtistAlbumYear
    {
        public string Album { get; set; }

        public string Artist { get; set; }

        public uint Year { get; set; }
    }
}
