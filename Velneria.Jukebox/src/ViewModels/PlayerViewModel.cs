/*
 * Backs the now-playing page. It listens to the music service for favourites changes and to the
 * player service for track changes and playback state. It turns these into bindable art, track
 * info, icons, a countdown and button enable flags. UpdatePlayerUI is the central step: it runs on
 * each track change and is also called from outside, and it is where controls come back on after
 * PlayNextCommand disables them. Commands forward user actions to the player and music services.
 * Play mode is cycled locally, pushed to the play-mode service and saved in settings, and a
 * one-second timer keeps the time left current while a track is shown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.AppCenter.Analytics;
using Velneria.Jukebox.Extensions;
using Xamarin.Forms;

namespace Velneria.Jukebox.ViewModels
{
    /// <summary>
    /// ViewModel for player page
    /// </summary>
    public class PlayerViewModel : ViewModelBase
    {
        private readonly Services.IMusicService _musicService;
        private readonly Services.IPlayerService _playerService;
        private readonly Services.IPlayModeService _playModeService;
        private readonly Services.IStorageService _storageService;
        private readonly Lib.XF.Services.ISettingsService _settingsService;

        public RelayCommand PlayPauseCommand { get; private set; }

        public RelayCommand PlayNextCommand { get; private set; }

        public RelayCommand ToggleTrackFavoriteCommand { get; private set; }

        public RelayCommand TogglePlayModeCommand { get; private set; }

        public RelayCommand GoToAlbumCommand { get; private set; }

        /// <summary>
        /// Holds track info of currently played track
        /// </summary>
        private TrackInfoViewModel _trackInfo;
        public TrackInfoViewModel TrackInfo
        {
            get => _trackInfo;
            set
            {
                _trackInfo = value;

                RaisePropertyChanged(nameof(TrackInfo));

                // Not awaited, so the setter returns before the favourites lookup finishes.
                // UpdateIsTrackFavorite drops a result that arrives after TrackInfo has changed
                // again.
                UpdateIsTrackFavorite();
            }
        }

        private ImageSource _albumArt1;
        public ImageSource AlbumArt1
        {
            get => _albumArt1;
            set
            {
                _albumArt1 = value;
                RaisePropertyChanged(nameof(AlbumArt1));
            }
        }

        private ImageSource _albumArt2;
        public ImageSource AlbumArt2
        {
            get => _albumArt2;
            set
            {
                _albumArt2 = value;
                RaisePropertyChanged(nameof(AlbumArt2));
            }
        }

        /// <summary>
        /// Chooses which of the two art layers receives the next image. UpdatePlayerUI flips it
        /// after each update, so the layers alternate.
        /// </summary>
        private bool _albumArtToggle;

        private double _albumArt1Opacity;
        public double AlbumArt1Opacity
        {
            get => _albumArt1Opacity;
            set
            {
                _albumArt1Opacity = value;
                RaisePropertyChanged(nameof(AlbumArt1Opacity));
            }
        }

        private double _albumArt2Opacity;
        public double AlbumArt2Opacity
        {
            get => _albumArt2Opacity;
            set
            {
                _albumArt2Opacity = value;
                RaisePropertyChanged(nameof(AlbumArt2Opacity));
            }
        }

        private string _playPauseIcon = Icons.Play;
        public string PlayPauseIcon
        {
            get => _playPauseIcon;
            set
            {
                _playPauseIcon = value;
                RaisePropertyChanged(nameof(PlayPauseIcon));
            }
        }

        private bool _isPlayPauseButtonEnabled;
        public bool IsPlayPauseButtonEnabled
        {
            get => _isPlayPauseButtonEnabled;
            set
            {
                _isPlayPauseButtonEnabled = value;
                RaisePropertyChanged(nameof(IsPlayPauseButtonEnabled));
            }
        }

        private bool _isNextButtonEnabled;
        public bool IsNextButtonEnabled
        {
            get => _isNextButtonEnabled;
            set
            {
                _isNextButtonEnabled = value;
                RaisePropertyChanged(nameof(IsNextButtonEnabled));
            }
        }

        private bool _isFavoriteButtonEnabled;
        public bool IsFavoriteButtonEnabled
        {
            get => _isFavoriteButtonEnabled;
            set
            {
                _isFavoriteButtonEnabled = value;
                RaisePropertyChanged(nameof(IsFavoriteButtonEnabled));
            }
        }

        private bool _isGoToAlbumButtonEnabled;
        public bool IsGoToAlbumButtonEnabled
        {
            get => _isGoToAlbumButtonEnabled;
            set
            {
                _isGoToAlbumButtonEnabled = value;
                RaisePropertyChanged(nameof(IsGoToAlbumButtonEnabled));
            }
        }

        private bool _isPlayModeButtonEnabled;
        public bool IsPlayModeButtonEnabled
        {
            get => _isPlayModeButtonEnabled;
            set
            {
                _isPlayModeButtonEnabled = value;
                RaisePropertyChanged(nameof(IsPlayModeButtonEnabled));
            }
        }

        private bool _isTrackFavorite;
        public bool IsTrackFavorite
        {
            get => _isTrackFavorite;
            set
            {
                _isTrackFavorite = value;
                RaisePropertyChanged(nameof(IsTrackFavorite));
            }
        }

        /// <summary>
        /// Local copy of the play mode. It is read from the play-mode service at construction and
        /// written back there on each toggle.
        /// </summary>
        private PlayMode _playMode;

        private string _playModeText = Resources.EnumPlayModeNoShuffle.ToUpper();
        public string PlayModeText
        {
            get => _playModeText;
            set
            {
                _playModeText = value;
                RaisePropertyChanged(nameof(PlayModeText));
            }
        }

        private bool _isShufflePlayMode;
        public bool IsShufflePlayMode
        {
            get => _isShufflePlayMode;
            set
            {
                _isShufflePlayMode = value;
                RaisePropertyChanged(nameof(IsShufflePlayMode));
            }
        }

        /// <summary>
        /// Null while no countdown applies. UpdatePlayerUI clears it, and the timer fills it again
        /// once TrackInfo is set.
        /// </summary>
        private float? _durationTimeLeft;
        public float? DurationTimeLeft
        {
            get => _durationTimeLeft;
            set
            {
                _durationTimeLeft = value;
                RaisePropertyChanged(nameof(DurationTimeLeft));
            }
        }

        private double _volume;
        public double Volume
        {
            get => _volume;
            set
            {
                _volume = value;

                // The 0 to 100 scale used here maps to the player's 0 to 1 range, so 50 gives 0.5.
                _playerService.Player.Volume = value / 100;

                RaisePropertyChanged(nameof(Volume));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayerViewModel"/> class.
        /// </summary>
        public PlayerViewModel(
            Services.IMusicService musicService,
            Services.IPlayerService playerService,
            Services.IPlayModeService playModeService,
            Services.IStorageService storageService,
            Lib.XF.Services.ISettingsService settingsService)
        {
            _musicService = musicService;
            _playerService = playerService;
            _playModeService = playModeService;
            _storageService = storageService;
            _settingsService = settingsService;

            _musicService.PlaylistItemsAdded += OnPlaylistItemAdded;
            _musicService.PlaylistItemRemoved += OnPlaylistItemRemoved;

            _playerService.TrackChanged += OnMediaPlayerTrackChanged;
            _playerService.TrackError += OnMediaPlayerTrackError;
            _playerService.Player.CurrentStateChanged += OnMediaPlayerCurrentStateChanged;

            // Must come after the fields are assigned, since the Volume setter writes to the
            // player service. A stored 0.5, which is also the default, becomes 50 here and 0.5
            // again on the player.
            Volume = _settingsService.GetValue<double>("Volume", 0.5) * 100;

            _playMode = _playModeService.PlayMode;

            // Makes PlayModeText and IsShufflePlayMode match the loaded mode, replacing their
            // initial field values.
            UpdatePlayModeButton();

            // The time left is counted down once a second.
            Device.StartTimer(TimeSpan.FromSeconds(1), OnDurationTimerTick);

            PlayPauseCommand = new RelayCommand(async () =>
            {
                // Only Playing, Paused and None are handled; in any other state a tap does
                // nothing. In None the service starts the top queue item.
                if (_playerService.Player.PlaybackSessionPlaybackState == MediaPlaybackState.Playing)
                {
                    _playerService.Player.Pause();
                }
                else if (_playerService.Player.PlaybackSessionPlaybackState == MediaPlaybackState.Paused)
                {
                    _playerService.Player.Play();
                }
                else if (_playerService.Player.PlaybackSessionPlaybackState == MediaPlaybackState.None)
                {
                    await _playerService.PlayTopQueueItemAsync();
                }
            });

            PlayNextCommand = new RelayCommand(async () =>
            {
                // Disable all buttons to prevent accidental multiple triggering
                DisableAllControls();

                // In this class the buttons come back on only through UpdatePlayerUI, for example
                // from the TrackChanged handler, or through UpdatePlayerUIAfterCacheUpdate.
                await _playerService.RemoveTopAndPlayNextQueueItemAsync();
            });

            ToggleTrackFavoriteCommand = new RelayCommand(async () =>
            {
                Analytics.TrackEvent("PlayerToggleFavorite");

                if (TrackInfo != null)
                {
                    // Add or remove is chosen from the current flag. The flag itself is updated by
                    // the playlist event handlers below, not here.
                    if (!_isTrackFavorite)
                    {
                       await _musicService.AddToPlaylist(TrackInfo.FromTrackInfoViewModel(Models.Playlists.Favorites));
                    }
                    else
                    {
                        await _musicService.RemoveFromPlaylist(TrackInfo.FromTrackInfoViewModel(Models.Playlists.Favorites));
                    }
                }
            });

            TogglePlayModeCommand = new RelayCommand(() =>
            {
                Analytics.TrackEvent("PlayerTogglePlayMode");

                // Cycles NoShuffle, ShuffleAll, ShuffleGenre, ShuffleArtist, ShuffleAlbum,
                // ShufflePlaylist, ShuffleGenrePlaylist and back to NoShuffle. A value outside
                // these cases stays as it is.
                switch (_playMode)
                {
                    case PlayMode.NoShuffle:
                        _playMode = PlayMode.ShuffleAll;
                        break;
                    case PlayMode.ShuffleAll:
                        _playMode = PlayMode.ShuffleGenre;
                        break;
                    case PlayMode.ShuffleGenre:
                        _playMode = PlayMode.ShuffleArtist;
                        break;
                    case PlayMode.ShuffleArtist:
                        _playMode = PlayMode.ShuffleAlbum;
                        break;
                    case PlayMode.ShuffleAlbum:
                        _playMode = PlayMode.ShufflePlaylist;
                        break;
                    case PlayMode.ShufflePlaylist:
                        _playMode = PlayMode.ShuffleGenrePlaylist;
                        break;
                    case PlayMode.ShuffleGenrePlaylist:
                        _playMode = PlayMode.NoShuffle;
                        break;
                }

                UpdatePlayModeButton();

                _playModeService.PlayMode = _playMode;

                // Stored as the enum member's name under the PlayMode key.
                _settingsService.SetValue("PlayMode", _playMode.ToString());
            });

            GoToAlbumCommand = new RelayCommand(async () =>
            {
                if (TrackInfo != null)
                {
                    // The album is loaded into the browser before the tab switch, so the browser
                    // tab opens already showing it.
                    await ((App)Application.Current).Locator.Browser.LoadAlbum(TrackInfo.Artist, TrackInfo.Album);

                    ((App)Application.Current).Locator.Main.SetCurrentPage(nameof(Browser));
                }
            });
        }

        public void OnLeavingBackground()
        {

        }

        public void OnEnteredBackground()
        {

        }

        private void OnPlaylistItemAdded(Services.MusicService sender, PlaylistItemsAddedEventArgs args)
        {
            // Only favourites entries whose path matches the shown track set the flag. This
            // handler never clears it.
            foreach (var playlistItem in args.PlaylistItems.Where(x => x.PlaylistName == Models.Playlists.Favorites))
            {
                if (TrackInfo != null && TrackInfo.CurrentFilePath == playlistItem.FilePath)
                {
                    IsTrackFavorite = true;
                }
            }
        }

        private void OnPlaylistItemRemoved(Services.MusicService sender, PlaylistItemRemovedEventArgs args)
        {
            // Clearing the whole favourites playlist resets the flag for any shown track. A single
            // removal resets it only when its path matches the shown track.
            if (args.AllItemsRemoved)
            {
                if (args.PlaylistName == Models.Playlists.Favorites)
                {
                    IsTrackFavorite = false;
                }
            }
            else
            {
                if (args.PlaylistItem.PlaylistName == Models.Playlists.Favorites)
                {
                    if (TrackInfo != null && TrackInfo.CurrentFilePath == args.PlaylistItem.FilePath)
                    {
                        IsTrackFavorite = false;
                    }
                }
            }
        }

        /// <summary>
        /// Passes whatever item the event carries straight to UpdatePlayerUI, which also handles a
        /// null item.
        /// </summary>
        private async void OnMediaPlayerTrackChanged(Services.IPlayerService sender, PlaylistItemEventArgs args)
        {
            await UpdatePlayerUI(args.PlaylistItem);
        }

        private void OnMediaPlayerTrackError(Services.IPlayerService sender, TrackErrorEventArgs args)
        {
           
        }

        private void OnMediaPlayerCurrentStateChanged(Services.IMediaPlayerService sender, object args)
        {
            // Reads the state from the sender; the event argument is not used.
            UpdatePlayerState(sender.PlaybackSessionPlaybackState);
        }

        /// <summary>
        /// Device.StartTimer repeats while the callback returns true, so the countdown runs
        /// indefinitely. Example: Duration 240 with the position at 75.5 seconds gives 164.5. With
        /// no track shown the value is left as it was, which UpdatePlayerUI has set to null.
        /// </summary>
        private bool OnDurationTimerTick()
        {
            if (TrackInfo != null)
            {
                DurationTimeLeft = TrackInfo.Duration - (float)_playerService.Player.PlaybackSessionPositionTotalSeconds;
            }

            return true;
        }

        private void DisableAllControls()
        {
            IsPlayPauseButtonEnabled = false;
            IsNextButtonEnabled = false;
            IsFavoriteButtonEnabled = false;
            IsGoToAlbumButtonEnabled = false;
            IsPlayModeButtonEnabled = false;
        }

        private void EnableAllControls()
        {
            IsPlayPauseButtonEnabled = true;
            IsNextButtonEnabled = true;
            IsFavoriteButtonEnabled = true;
            IsGoToAlbumButtonEnabled = true;
            IsPlayModeButtonEnabled = true;
        }

        /// <summary>
        /// Used when no item is shown: only Next and the play-mode button stay usable.
        /// </summary>
        private void EnableNextControls()
        {
            IsPlayPauseButtonEnabled = false;
            IsNextButtonEnabled = true;
            IsFavoriteButtonEnabled = false;
            IsGoToAlbumButtonEnabled = false;
            IsPlayModeButtonEnabled = true;
        }

        /// <summary>
        /// Used after a cache update when no track is shown. Play/pause and play mode are usable;
        /// Next and the track-specific buttons are not.
        /// </summary>
        private void EnableReadyForPlayControls()
        {
            IsPlayPauseButtonEnabled = true;
            IsNextButtonEnabled = false;
            IsFavoriteButtonEnabled = false;
            IsGoToAlbumButtonEnabled = false;
            IsPlayModeButtonEnabled = true;
        }

        /// <summary>
        /// Updates the player UI elements
        /// </summary>
        /// <param name="playlistItem"></param>
        public async Task UpdatePlayerUI(Models.PlaylistItem playlistItem)
        {
            // Cleared first so the previous track's time left is not shown while the new art
            // loads.
            DurationTimeLeft = null;

            if (playlistItem != null)
            {
                // The icon reflects the playback state at this moment; later changes arrive
                // through UpdatePlayerState.
                PlayPauseIcon = _playerService.Player.PlaybackSessionPlaybackState == MediaPlaybackState.Playing ? Icons.Pause : Icons.Play;

                // Runs on the main thread, since it sets the bound art, opacity and track info.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    var albumArt = await _storageService.GetAlbumArt(playlistItem.FilePath);

                    // Example: with the toggle false, the image goes to AlbumArt2, which becomes
                    // opaque while AlbumArt1 goes transparent. The toggle then turns true, so the
                    // next track uses AlbumArt1. The image is assigned 100 ms before the opacities
                    // switch.
                    if (_albumArtToggle)
                    {
                        AlbumArt1 = albumArt;

                        await Task.Delay(100);

                        AlbumArt1Opacity = 1;
                        AlbumArt2Opacity = 0;
                    }
                    else
                    {
                        AlbumArt2 = albumArt;

                        await Task.Delay(100);

                        AlbumArt2Opacity = 1;
                        AlbumArt1Opacity = 0;
                    }

                    _albumArtToggle = !_albumArtToggle;

                    // Set after the art. The TrackInfo setter starts the favourite lookup for the
                    // new file path.
                    TrackInfo = TrackInfoViewModel.CreateFromPlaylistItem(playlistItem);
                });

                // Runs only after the main-thread work has been awaited, so the buttons come on
                // once art and track info are in place.
                EnableAllControls();
            }
            else
            {
                // With no item, the same layer swap runs with an empty image, outside the
                // main-thread dispatch.
                if (_albumArtToggle)
                {
                    AlbumArt1 = null;

                    await Task.Delay(100);

                    AlbumArt1Opacity = 1;
                    AlbumArt2Opacity = 0;
                }
                else
                {
                    AlbumArt2 = null;

                    await Task.Delay(100);

                    AlbumArt2Opacity = 1;
                    AlbumArt1Opacity = 0;
                }

                _albumArtToggle = !_albumArtToggle;

                // Clearing TrackInfo also resets IsTrackFavorite through the setter, and it stops
                // the timer from updating the countdown.
                TrackInfo = null;

                EnableNextControls();
            }
        }

        public void UpdatePlayerUIAfterCacheUpdate()
        {
            if (TrackInfo != null)
            {
                EnableAllControls();
            }
            else
            {
                EnableReadyForPlayControls();
            }
        }

        private void UpdatePlayerState(MediaPlaybackState mediaPlaybackState)
        {
            // Any state other than these three leaves the icon unchanged.
            switch (mediaPlaybackState)
            {
                case MediaPlaybackState.Playing:
                    PlayPauseIcon = Icons.Pause;
                    break;
                case MediaPlaybackState.Paused:
                    PlayPauseIcon = Icons.Play;
                    break;
                case MediaPlaybackState.None:
                    PlayPauseIcon = Icons.Play;
                    break;
            }
        }

        private async Task UpdateIsTrackFavorite()
        {
            // Copies the current value so the result can be compared after the await.
            var trackInfo = TrackInfo;
            if (trackInfo != null)
            {
                var playlistItem = await _musicService.GetPlaylistItem(Models.Playlists.Favorites, trackInfo.CurrentFilePath);

                // Any favourites entry for the file path counts as favourite; none gives false. A
                // lookup that ends after the track has changed is dropped.
                if (trackInfo == TrackInfo)
                {
                    IsTrackFavorite = playlistItem == null ? false : true;
                }
            }
            else
            {
                IsTrackFavorite = false;
            }
        }

        private void UpdatePlayModeButton()
        {
            switch (_playMode)
            {
                // NoShuffle is the only mode that clears IsShufflePlayMode. A mode outside these
                // cases leaves both properties unchanged.
                case PlayMode.NoShuffle:
                    IsShufflePlayMode = false;
                    PlayModeText = Resources.EnumPlayModeNoShuffle;
                    break;
                case PlayMode.ShuffleAll:
                    IsShufflePlayMode = true;
                    PlayModeText = Resources.EnumPlayModeShuffleAll;
                    break;
                case PlayMode.ShuffleGenre:
                    IsShufflePlayMode = true;
                    PlayModeText = Resources.EnumPlayModeShuffleGenre;
                    break;
                case PlayMode.ShuffleArtist:
                    IsShufflePlayMode = true;
                    PlayModeText = Resources.EnumPlayModeShuffleArtist;
                    break;
                case PlayMode.ShuffleAlbum:
                    IsShufflePlayMode = true;
                    PlayModeText = Resources.EnumPlayModeShuffleAlbum;
                    break;
                case PlayMode.ShufflePlaylist:
                    IsShufflePlayMode = true;
                    PlayModeText = Resources.EnumPlayModeShufflePlaylist;
                    break;
                case PlayMode.ShuffleGenrePlaylist:
                    IsShufflePlayMode = true;
                    PlayModeText = Resources.EnumPlayModeShuffleGenrePlaylist;
                    break;
            }
        }
    }
}
