/*
 * Wraps one Android MediaPlayer behind the shared player interface. SetSource loads a file
 * synchronously, and then Play and Pause move the playback state through None, Opening, Playing
 * and Paused. Each assignment of that state raises CurrentStateChanged. When a track completes or
 * a load throws, the state returns to None and MediaEnded or MediaFailed is raised. A MediaSession
 * built from the current activity carries the track's metadata.
 */
using System;
using Android.Media;
using Android.Media.Session;
using Plugin.CurrentActivity;
using Velneria.Jukebox.Models;
using Velneria.Jukebox.Services;
using Velneria.Lib.XF;

namespace Velneria.Jukebox.Droid.Services
{
    /// <summary>
    /// Plays files with Android's MediaPlayer and shows the current track on the media session.
    /// </summary>
    public class MediaPlayerService : IMediaPlayerService
    {
        #region Private members
        private readonly MediaPlayer _mediaPlayer = new MediaPlayer();
        private readonly MediaSession _mediaSession;
        private MediaPlaybackState _playbackState;
        private double _volume = 1;
        #endregion

        #region Events
        public event TypedEventHandler<IMediaPlayerService, EventArgs> CurrentStateChanged;

        public event TypedEventHandler<IMediaPlayerService, EventArgs> MediaOpened;

        public event TypedEventHandler<IMediaPlayerService, EventArgs> MediaEnded;

        public event TypedEventHandler<IMediaPlayerService, EventArgs> MediaFailed;
        #endregion

        #region Constructor
        public MediaPlayerService()
        {
            // The session is built from the current activity, so CrossCurrentActivity must already
            // be initialized when this service is constructed.
            _mediaSession = new MediaSession(CrossCurrentActivity.Current.Activity, "Jukebox") { Active = true };
            _mediaPlayer.Completion += (sender, args) =>
            {
                // Because the state is set to None before MediaEnded, Play does nothing after a
                // track ends until SetSource loads another file.
                PlaybackSessionPlaybackState = MediaPlaybackState.None;
                MediaEnded?.Invoke(this, EventArgs.Empty);
            };
        }
        #endregion

        #region Public properties
        public MediaPlaybackState PlaybackSessionPlaybackState
        {
            get => _playbackState;
            // The setter raises CurrentStateChanged on every assignment, even when the value is
            // unchanged.
            private set
            {
                _playbackState = value;
                CurrentStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public double Volume
        {
            get => _volume;
            set
            {
                _volume = value;
                // The same value goes to the left and right channels. MediaPlayer takes a scalar
                // from 0 to 1, so the default of 1 is full volume.
                _mediaPlayer.SetVolume((float)value, (float)value);
            }
        }

        /// <summary>
        /// CurrentPosition is in milliseconds, so 83500 ms gives 83.5 seconds.
        /// </summary>
        public double PlaybackSessionPositionTotalSeconds => _mediaPlayer.CurrentPosition / 1000.0;
        #endregion

        #region Public methods
        public void SetSource(string filePath)
        {
            // Reset returns the player to its idle state whatever it was doing, which lets a new
            // data source be set.
            _mediaPlayer.Reset();
            PlaybackSessionPlaybackState = MediaPlaybackState.Opening;
            try
            {
                _mediaPlayer.SetDataSource(filePath);
                // Prepare blocks until the file is ready, so MediaOpened is raised on the caller's
                // thread before SetSource returns.
                _mediaPlayer.Prepare();
            }
            catch (Java.IO.IOException)
            {
                // After a failed load the state goes back to None, so a following Play is ignored.
                PlaybackSessionPlaybackState = MediaPlaybackState.None;
                MediaFailed?.Invoke(this, EventArgs.Empty);
                return;
            }
            MediaOpened?.Invoke(this, EventArgs.Empty);
        }

        public void Play()
        {
            // Nothing is loaded after a failed or ended track.
            if (PlaybackSessionPlaybackState != MediaPlaybackState.None)
            {
                // This covers both cases: a freshly opened file starts from its beginning, and a
                // paused one resumes where it stopped.
                _mediaPlayer.Start();
                PlaybackSessionPlaybackState = MediaPlaybackState.Playing;
            }
        }

        public void Pause()
        {
            // Only a playing track is paused; from Opening or None this does nothing.
            if (PlaybackSessionPlaybackState == MediaPlaybackState.Playing)
            {
                _mediaPlayer.Pause();
                PlaybackSessionPlaybackState = MediaPlaybackState.Paused;
            }
        }

        public void UpdateTrackInformation(PlaylistItem currentTrack)
        {
            // The item's Duration is in seconds and the metadata wants milliseconds, so 200.5
            // becomes 200500.
            _mediaSession.SetMetadata(new MediaMetadata.Builder()
                .PutString(MediaMetadata.MetadataKeyArtist, currentTrack.Artist)
                .PutString(MediaMetadata.MetadataKeyAlbum, currentTrack.Album)
                .PutString(MediaMetadata.MetadataKeyTitle, currentTrack.Title)
                .PutLong(MediaMetadata.MetadataKeyDuration, (long)(currentTrack.Duration * 1000))
                .Build());
        }
        #endregion
    }
}
