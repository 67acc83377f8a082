namespace Velneria.Jukebox
{
    /// <summary>
    /// Built-in playlist names; playlists are identified by these name strings.
    /// </summary>
    public static class DefaultPlaylists
    {
        public const string Queue = "Queue";
        public const string Favorites = "Favorites";
        public const string Shuffle = "Shuffle";
    }
}
