/*
 * Drives playback of the queue through an exposed media player and raises events when the current
 * track changes or fails.
 */
using Velneria.Lib.XF;
using System.Threading.Tasks;
using Velneria.Jukebox.Models;

namespace Velneria.Jukebox.Services
{
    public interface IPlayerService
    {
        event TypedEventHandler<IPlayerService, PlaylistItemEventArgs> TrackChanged;

        event TypedEventHandler<IPlayerService, TrackErrorEventArgs> TrackError;

        IMediaPlayerService Player { get; }

        Task PlayTopQueueItemAsync();

        Task RemoveTopAndPlayNextQueueItemAsync();
    }
}
