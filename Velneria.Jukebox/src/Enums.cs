/*
 * Declares the playback states of the player, the shuffle modes that choose which tracks play
 * next, and the orders a playlist can be listed in.
 */
namespace Velneria.Jukebox
{
    public enum MediaPlaybackState
    {
        None,
        Opening,
        Buffering,
        Playing,
        Paused
    }

    public enum PlayMode
    {
        NoShuffle,
        ShuffleAll,
        ShuffleGenre,
        ShuffleArtist,
        ShuffleAlbum,
        ShufflePlaylist,
        ShuffleGenrePlaylist,
    }

    public enum PlaylistOrder
    {
        DateInserted,
        ArtistAlbumTitle,
        FilePath,
    }
}
