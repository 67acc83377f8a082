/*
 * Drives playback from the queue playlist, whose top item is always the one loaded into the media
 * player. When a track ends, the queue is topped up from the play mode if it would run dry, the
 * finished item is removed, and the new top is played. Load failures surface as TrackError. Every
 * play attempt raises TrackChanged with the item, or with null when nothing could be queued.
 */
using System.Threading.Tasks;
using Velneria.Jukebox.Models;
using Velneria.Lib.XF;

namespace Velneria.Jukebox.Services
{
    /// <summary>
    /// Plays the queue from its top. When the queue runs out, the play mode chooses the track
    /// that is queued next.
    /// </summary>
    public class PlayerService : IPlayerService
    {
        #region Private members
        private readonly IMusicService _musicService;
        private readonly IPlayModeService _playModeService;
        #endregion

        #region Events
        public event TypedEventHandler<IPlayerService, PlaylistItemEventArgs> TrackChanged;

        public event TypedEventHandler<IPlayerService, TrackErrorEventArgs> TrackError;
        #endregion

        #region Public properties
        public IMediaPlayerService Player { get; }
        #endregion

        #region Constructor
        public PlayerService(IMusicService musicService, IMediaPlayerService mediaPlayerService, IPlayModeService playModeService)
        {
            _musicService = musicService;
            _playModeService = playModeService;
            Player = mediaPlayerService;

            // Each finished track advances the queue through this handler.
            Player.MediaEnded += async (sender, args) => await RemoveTopAndPlayNextQueueItemAsync();
            // A failed load does not advance the queue; what happens next is left to TrackError's
            // handlers.
            Player.MediaFailed += (sender, args) => TrackError?.Invoke(this, new TrackErrorEventArgs());
        }
        #endregion

        #region Public methods
        public async Task PlayTopQueueItemAsync()
        {
            var topQueueItem = await _musicService.GetTopQueueItem();
            if (topQueueItem == null)
            {
                // An empty queue is filled by the play mode first.
                await QueueNextPlaylistItem(0);
                // The queue is read again because the play mode's item, if any, is now the top.
                topQueueItem = await _musicService.GetTopQueueItem();
            }

            if (topQueueItem != null)
            {
                Player.SetSource(topQueueItem.FilePath);
                Player.UpdateTrackInformation(topQueueItem);
                Player.Play();
            }

            // This is raised even when nothing could be queued, in which case the item is null.
            TrackChanged?.Invoke(this, new PlaylistItemEventArgs(topQueueItem));
        }

        public async Task RemoveTopAndPlayNextQueueItemAsync()
        {
            var queueItemCount = await _musicService.GetPlaylistItemCount(Playlists.Queue);
            // With 1 item (the one that just ended), the play mode gets 1 and its item goes
            // second, so removing the top leaves that item to play. With 2 or more items, the next
            // one is already queued.
            if (queueItemCount <= 1)
            {
                // Asked while the current item is still on top, since the play mode continues
                // from it.
                await QueueNextPlaylistItem(queueItemCount);
            }

            // Removal is skipped when the queue is empty.
            if (queueItemCount > 0)
            {
                await _musicService.RemoveTopPlaylistItem();
            }

            await PlayTopQueueItemAsync();
        }
        #endregion

        #region Private methods
        private async Task QueueNextPlaylistItem(int queueItemCount)
        {
            // The play mode gets the current queue length, and the mode itself is read from the
            // play mode service on every call.
            var nextPlaylistItem = await _playModeService.GetNextPlaylistItem(queueItemCount, _playModeService.PlayMode);
            if (nextPlaylistItem != null)
            {
                await _musicService.AddToPlaylist(nextPlaylistItem);
            }
        }
        #endregion
    }
}
