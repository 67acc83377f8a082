/*
 * Backs the settings screen: cache maintenance, cache statistics, theme choice and a store-review
 * link. The constructor restores which theme flag is on from the saved ApplicationTheme setting,
 * then wires each command. Cache update and cache clear run the music service work on a
 * thread-pool task. Meanwhile the progress bar or activity indicator properties show a busy state.
 * Afterwards they re-initialise the Browser view-model, reached through the App's Locator, so that
 * it sees the new cache. ChangeThemeCommand reads the three theme flags back, so the view sets
 * them before it runs the command.
 */
using Velneria.Jukebox.Services;
using Velneria.Lib.XF.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Threading.Tasks;
using Plugin.StoreReview;

using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace Velneria.Jukebox.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        #region Private members
        readonly IMusicService _musicService;
        readonly IThemeService _themeService;
        readonly ISettingsService _settingsService;
        #endregion

        #region Public properties
        public RelayCommand UpdateCacheCommand { get; private set; }
        public RelayCommand ClearCacheCommand { get; private set; }
        public RelayCommand ShowCacheInfoCommand { get; private set; }
        public RelayCommand ChangeThemeCommand { get; private set; }
        public RelayCommand RateAppCommand { get; private set; }

        #region ProgressBar
        #region Members
        bool _isProgressBarVisible;
        double _progressBarProgress;
        string _progressBarStatus;
        #endregion

        #region Properties
        public bool IsProgressBarVisible
        {
            get
            {
                return _isProgressBarVisible;
            }

            set
            {
                _isProgressBarVisible = value;
                RaisePropertyChanged("IsProgressBarVisible");
            }
        }

        public double ProgressBarProgress
        {
            get
            {
                return _progressBarProgress;
            }

            set
            {
                _progressBarProgress = value;
                RaisePropertyChanged("ProgressBarProgress");
            }
        }

        public string ProgressBarStatus
        {
            get
            {
                return _progressBarStatus;
            }

            set
            {
                _progressBarStatus = value;
                RaisePropertyChanged("ProgressBarStatus");
            }
        }
        #endregion
        #endregion
        #region ActivityIndicator
        #region Members
        bool _isActivityIndicatorVisible;
        #endregion

        #region Properties
        public bool IsActivityIndicatorVisible
        {
            get
            {
                return _isActivityIndicatorVisible;
            }

            set
            {
                _isActivityIndicatorVisible = value;
                RaisePropertyChanged("IsActivityIndicatorVisible");
            }
        }
        #endregion
        #endregion
        #region Theme
        bool _isThemeSystemSelected;
        bool _isThemeLightSelected;
        bool _isThemeDarkSelected;
        
        #region Properties
        public bool IsThemeSystemSelected
        {
            get
            {
                return _isThemeSystemSelected;
            }

            set
            {
                _isThemeSystemSelected = value;
                RaisePropertyChanged("IsThemeSystemSelected");
            }
        }
        public bool IsThemeLightSelected
        {
            get
            {
                return _isThemeLightSelected;
            }

            set
            {
                _isThemeLightSelected = value;
                RaisePropertyChanged("IsThemeLightSelected");
            }
        }

        public bool IsThemeDarkSelected
        {
            get
            {
                return _isThemeDarkSelected;
            }

            set
            {
                _isThemeDarkSelected = value;
                RaisePropertyChanged("IsThemeDarkSelected");
            }
        }
        #endregion
        #endregion
        #endregion

        #region Con-/Destructor
        public SettingsViewModel(IMusicService musicService, IThemeService themeService, ISettingsService settingsService)
        {
            _musicService = musicService;
            _themeService = themeService;
            _settingsService = settingsService;

            // The stored value is the enum name that ChangeThemeCommand writes, and Unspecified's
            // name is the default when nothing is stored. For example, a stored "Dark" turns on
            // IsThemeDarkSelected. If parsing fails, all three flags stay false.
            if (Enum.TryParse(_settingsService.GetValue<string>("ApplicationTheme", OSAppTheme.Unspecified.ToString()), out OSAppTheme savedTheme))
            {
                switch (savedTheme)
                {
                    case OSAppTheme.Unspecified:
                        IsThemeSystemSelected = true;
                        break;
                    case OSAppTheme.Light:
                        IsThemeLightSelected = true;
                        break;
                    case OSAppTheme.Dark:
                        IsThemeDarkSelected = true;
                        break;
                }
            }

            // Shows the progress bar and runs UpdateMusicCache on a background task, copying each
            // reported value and status text into the bound progress properties. The bar is hidden
            // only after the user dismisses the completion alert. Browser is then re-initialised
            // and awaited before the player is told the cache changed, so the player refresh
            // follows the rebuilt browser data.
            UpdateCacheCommand = new RelayCommand(async () =>
            {
                Analytics.TrackEvent("MusicCacheUpdate");
                IsProgressBarVisible = true;
                await Task.Run(async () =>
                {
                    await _musicService.UpdateMusicCache((progressBarValue, progressBarText) =>
                    {
                        ProgressBarProgress = progressBarValue;
                        ProgressBarStatus = progressBarText;
                    });
                });

                await Application.Current.MainPage.DisplayAlert(Resources.TitleCacheUpdated, Resources.MessageCacheUpdated, Resources.TextOk);
                IsProgressBarVisible = false;

                await ((App)Application.Current).Locator.Browser.Init();
                ((App)Application.Current).Locator.Player.UpdatePlayerUIAfterCacheUpdate();
            });

            ClearCacheCommand = new RelayCommand(async () =>
            {
                // The yes/no alert returns true only for the accept button, so cancelling skips
                // both the clear and the analytics event.
                if (await Application.Current.MainPage.DisplayAlert(Resources.TitleClearCache, Resources.MessageClearCache, Resources.TextYes, Resources.TextNo))
                {
                    Analytics.TrackEvent("MusicCacheClear");
                    IsActivityIndicatorVisible = true;
                    await Task.Run(async () =>
                    {
                        await _musicService.ClearMusicCache();
                    });
                    IsActivityIndicatorVisible = false;
                    // Unlike an update, a clear refreshes only the browser and not the player UI.
                    await ((App)Application.Current).Locator.Browser.Init();
                }
            });

            // The three counts are awaited one after another and then shown in a single alert with
            // one line per value. The cache size is printed as the service returns it, followed by
            // the text MB.
            ShowCacheInfoCommand = new RelayCommand(async () =>
            {
                var tracks = await _musicService.GetTrackCount();
                var albums = await _musicService.GetAlbumCount();
                var favorites = await _musicService.GetPlaylistItemCount("Favorites");
                var cacheFileSize = _musicService.GetCacheSize();
                await
                    Application.Current.MainPage.DisplayAlert(Resources.TitleCacheInfo, $"{Resources.LabelTracks}: {tracks}{Environment.NewLine}" +
                                                                          $"{Resources.LabelAlbums}: {albums}{Environment.NewLine}" +
                                                                          $"{Resources.LabelFavorites}: {favorites}{Environment.NewLine}" +
                                                                          $"{Resources.LabelCacheFileSize}: {cacheFileSize} MB",
                                                                          Resources.TextOk);
            });

            // Light wins if both the Light and Dark flags are set; if neither is set, the theme is
            // Unspecified. The value is saved first so the constructor restores the same choice on
            // the next start. UserAppTheme then switches the running app before the theme service
            // is told about the change.
            ChangeThemeCommand = new RelayCommand(() =>
            {
                var theme = OSAppTheme.Unspecified;
                if (IsThemeLightSelected)
                    theme = OSAppTheme.Light;
                else if (IsThemeDarkSelected)
                    theme = OSAppTheme.Dark;

                _settingsService.SetValue("ApplicationTheme", theme.ToString());
                Application.Current.UserAppTheme = theme;
                _themeService.SetTheme(theme);
            });

            RateAppCommand = new RelayCommand(() =>
            {
                CrossStoreReview.Current.OpenStoreReviewPage("YOUR_STORE_APP_ID");
            });
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Shows an informational alert and then starts the cache update. RelayCommand wraps the
        /// command's async lambda, so Execute returns once the update has started, and the Task
        /// returned here completes before the update finishes.
        /// </summary>
        public async Task ShowEmptyCacheDialog()
        {
            await Application.Current.MainPage.DisplayAlert(Resources.TitleUpdateCache, Resources.MessageUpdateCache, Resources.TextOk);
            UpdateCacheCommand.Execute(null);
        }
        #endregion
    }
}
