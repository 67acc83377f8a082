/*
 * Abstracts the platform media player: callers set a source file, play or pause it, adjust the
 * volume, read the state and position, and listen for state-change, opened, ended and failed
 * events.
 */
using Velneria.Lib.XF;
using System;
using Velneria.Jukebox.Models;

namespace Velneria.Jukebox.Services
{
    public interface IMediaPlayerService
    {
        MediaPlaybackState PlaybackSessionPlaybackState { get; }

        double Volume { get; set; }

        double PlaybackSessionPositionTotalSeconds { get; }

        event TypedEventHandler<IMediaPlayerService, EventArgs> CurrentStateChanged;

        event TypedEventHandler<IMediaPlayerService, EventArgs> MediaOpened;

        event TypedEventHandler<IMediaPlayerService, EventArgs> MediaEnded;

        event TypedEventHandler<IMediaPlayerService, EventArgs> MediaFailed;

        void SetSource(string filePath);

        void Play();

        void Pause();

        void UpdateTrackInformation(PlaylistItem currentTrack);
    }
}
