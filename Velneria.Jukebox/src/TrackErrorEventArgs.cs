using System;

namespace Velneria.Jukebox
{
    /// <summary>
    /// Raised when the player cannot play the current track's file.
    /// </summary>
    public class TrackErrorEventArgs : EventArgs
    {
    }
}
