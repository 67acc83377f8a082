/*
 * Names of the built-in playlists for the queue, favorites and shuffle.
 */
namespace Velneria.Jukebox.Models
{
    public static class Playlists
    {
        public const string Queue = "Queue";
        public const string Favorites = "Favorites";
        public const string Shuffle = "Shuffle";
    }
}
