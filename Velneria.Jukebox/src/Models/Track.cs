/*
 * Metadata for one music file. FilePath is what the play-mode logic compares to find a track
 * within its album, and TrackNumber has no counterpart in PlaylistItem.
 */
namespace Velneria.Jukebox.Models
{
    public class Track
    {
        public long? Id { get; set; }
        public string Genre { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public uint Year { get; set; }
        public string Title { get; set; }
        public float Duration { get; set; }
        public string FilePath { get; set; }
        public uint TrackNumber { get; set; }
    }
}
