/*
 * Builds the six tabs of the main page and drives start-up. InitPageCommand first runs Init. When
 * the library has no tracks, Init moves to the settings tab and shows the empty-cache dialog;
 * otherwise it pushes the top queue item into the player view. The command then initialises the
 * browser, queue and favourites view models through the app's locator. It also counts app starts
 * in settings and asks for a store review on each thirtieth one. CurrentTab raises change
 * notification so the bound tab view follows it, and SetCurrentPage lets other view models switch
 * tabs by page name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Plugin.StoreReview;
using Xamarin.Forms;

namespace Velneria.Jukebox.ViewModels
{
    /// <summary>
    /// ViewModel for main page
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private readonly Services.IMusicService _musicService;
        private readonly Lib.XF.Services.ISettingsService _settingsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        public MainViewModel(
            Services.IMusicService musicService,
            Lib.XF.Services.ISettingsService settingsService)
        {
            _musicService = musicService;
            _settingsService = settingsService;

            // Initialisation of tab pages
            Tabs = new List<ContentPage>
            {
                new ContentPage
                {
                    Title = Icons.NavNowPlaying,
                    Content = new Player()
                },
                new ContentPage
                {
                    Title = Icons.NavMusicLibrary,
                    Content = new Browser()
                },
                new ContentPage
                {
                    Title = Icons.NavFind,
                    Content = new Search()
                },
                new ContentPage
                {
                    Title = Icons.NavQueue,
                    Content = new Queue()
                },
                new ContentPage
                {
                    Title = Icons.NavFavorites,
                    Content = new Favorites()
                },
                new ContentPage
                {
                    Title = Icons.NavSettings,
                    Content = new Settings()
                }
            };

            // Init runs first, so the player or the empty-cache dialog is set up before the other
            // view models load. Each await finishes before the next call starts.
            InitPageCommand = new RelayCommand(async () =>
            {
                // Initialiation of view models
                await Init();

                await ((App)Application.Current).Locator.Browser.Init();
                await ((App)Application.Current).Locator.Queue.Init();
                await ((App)Application.Current).Locator.Favorites.Init();

                // Request an app review on every 30th app start
                int startCounter = _settingsService.GetValue<int>("ApplicationStartCounter", 0);

                startCounter++;

                _settingsService.SetValue("ApplicationStartCounter", startCounter);

                // The counter is saved before this check, so every start is counted even when no
                // review follows. A stored 29 becomes 30 and triggers the request; 31 does not.
                if (startCounter % 30 == 0)
                {
                    await CrossStoreReview.Current.RequestReview(false);
                }
            });
        }

        public RelayCommand InitPageCommand { get; set; }

        /// <summary>
        /// List of tab pages
        /// </summary>
        public List<ContentPage> Tabs { get; set; }

        /// <summary>
        /// Holds the current tab page
        /// </summary>
        private Page _currentTab;
        public Page CurrentTab
        {
            get => _currentTab;
            set
            {
                _currentTab = value;
                RaisePropertyChanged(nameof(CurrentTab));
            }
        }

        public async Task Init()
        {
            if (await _musicService.GetTrackCount() == 0)
            {
                // Show empty cache dialog if no tracks are available
                CurrentTab = Tabs[5];
                // Runs after CurrentTab has switched to Tabs[5], the sixth entry built in the
                // constructor, so the dialog opens over the settings tab.
                await ((App)Application.Current).Locator.Settings.ShowEmptyCacheDialog();
            }
            else
            {
                // Update player UI with currently selected item
                var firstQueueItem = await _musicService.GetTopQueueItem();

                await ((App)Application.Current).Locator.Player.UpdatePlayerUI(firstQueueItem);
            }
        }

        /// <summary>
        /// Only the browser page name is handled, moving to Tabs[1]. Any other name leaves
        /// CurrentTab unchanged.
        /// </summary>
        public void SetCurrentPage(string pageName)
        {
            if (pageName == nameof(Browser))
            {
                CurrentTab = Tabs[1];
            }
        }
    }
}
