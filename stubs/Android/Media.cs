// Stand-in for Android's MediaPlayer and media session. There is no speaker here, so nothing is
// heard, but the player keeps real state: it refuses a missing or unreadable file, reports its
// position while playing and raises Completion once the file's length has played.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.Media
{
    public class MediaPlayer
    {
        private readonly Stopwatch _playedTime = new Stopwatch();
        private readonly object _lock = new object();
        private string _path;
        private TimeSpan _duration;
        private bool _isPrepared;
        private Timer _completionTimer;

        // Completion comes on the looper of the thread that made the player.
        private readonly SynchronizationContext _looper = SynchronizationContext.Current;

        public event EventHandler Completion;

        public int CurrentPosition => (int)Math.Min(_playedTime.Elapsed.TotalMilliseconds, _duration.TotalMilliseconds);

        public void SetDataSource(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                throw new Java.IO.IOException($"setDataSource failed: {path}");
            }
            _path = path;
        }

        /// <summary>
        /// Reads the file's length; a file that holds no audio it can read is refused.
        /// </summary>
        public void Prepare()
        {
            try
            {
                using (var file = TagLib.File.Create(_path))
                {
                    _duration = file.Properties.Duration;
                }
            }
            catch (Exception e) when (e is TagLib.UnsupportedFormatException || e is TagLib.CorruptFileException || e is System.IO.IOException)
            {
                throw new Java.IO.IOException("Prepare failed.", e);
            }
            _isPrepared = true;
        }

        /// <summary>
        /// Unlike Android, a player whose track has completed does not start again from the
        /// beginning. The played time is not reset, so the remaining time is zero, and Completion
        /// is raised again almost at once.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (!_isPrepared)
                {
                    throw new InvalidOperationException("start called in an invalid state");
                }
                _playedTime.Start();
                _completionTimer = new Timer(_ => OnCompletion(), null, Max(_duration - _playedTime.Elapsed, TimeSpan.Zero), Timeout.InfiniteTimeSpan);
            }
        }

        public void Pause()
        {
            lock (_lock)
            {
                _playedTime.Stop();
                _completionTimer?.Dispose();
                _completionTimer = null;
            }
        }

        public void Reset()
        {
            Pause();
            _playedTime.Reset();
            _isPrepared = false;
            _path = null;
        }

        public void SetVolume(float leftVolume, float rightVolume)
        {
        }

        private void OnCompletion()
        {
            lock (_lock)
            {
                if (_completionTimer == null)
                {
                    return;
                }
                Pause();
            }
            if (_looper == null)
            {
                Completion?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                _looper.Post(_ => Completion?.Invoke(this, EventArgs.Empty), null);
            }
        }

        private static TimeSpan Max(TimeSpan a, TimeSpan b) => a > b ? a : b;
    }

    public class MediaMetadata
    {
        public const string MetadataKeyArtist = "android.media.metadata.ARTIST";
        public const string MetadataKeyAlbum = "android.media.metadata.ALBUM";
        public const string MetadataKeyTitle = "android.media.metadata.TITLE";
        public const string MetadataKeyDuration = "android.media.metadata.DURATION";

        private readonly Dictionary<string, object> _values;

        private MediaMetadata(Dictionary<string, object> values) => _values = values;

        public class Builder
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            public Builder PutString(string key, string value)
            {
                _values[key] = value;
                return this;
            }

            public Builder PutLong(string key, long value)
            {
                _values[key] = value;
                return this;
            }

            public MediaMetadata Build() => new MediaMetadata(new Dictionary<string, object>(_values));
        }
    }
}

namespace Android.Media.Session
{
    /// <summary>
    /// The system's media session: it holds what the lock screen and headsets are shown.
    /// </summary>
    public class MediaSession
    {
        public MediaSession(Content.Context context, string tag)
        {
        }

        private MediaMetadata _metadata;

        public bool Active { get; set; }

        /// <summary>
        /// The metadata is only kept. Neither it nor Active reaches a lock screen or headset,
        /// unlike Android's session, which publishes them to its controllers.
        /// </summary>
        public void SetMetadata(MediaMetadata metadata) => _metadata = metadata;
    }
}
