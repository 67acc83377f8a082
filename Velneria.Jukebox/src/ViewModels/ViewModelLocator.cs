/*
 * Fills the shared SimpleIoc container with the app's services and view models, and exposes each
 * view model as a property for views to bind to. The container builds each type on its first
 * request, supplying interface dependencies through the constructor. It then returns that same
 * instance on every later request, so each property always yields one shared view model.
 */
using GalaSoft.MvvmLight.Ioc;
using Velneria.Jukebox.Services;
using Velneria.Lib.XF.Services;

namespace Velneria.Jukebox.ViewModels
{
    /// <summary>
    /// Registers the shared services and view models. The platform services (IStorageService,
    /// IMediaPlayerService, IThemeService) are registered by the platform head before the app
    /// starts.
    /// </summary>
    public class ViewModelLocator
    {
        #region Constructor
        public ViewModelLocator()
        {
            // Registration order does not decide construction order, because nothing is built
            // until it is first resolved. PlayerService, for example, needs IMusicService,
            // IMediaPlayerService and IPlayModeService only at that point.
            SimpleIoc.Default.Register<ISettingsService, SettingsService>();
            SimpleIoc.Default.Register<IDatabaseService, DatabaseService>();
            SimpleIoc.Default.Register<IMusicService, MusicService>();
            SimpleIoc.Default.Register<IPlayModeService, PlayModeService>();
            SimpleIoc.Default.Register<IPlayerService, PlayerService>();

            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<PlayerViewModel>();
            SimpleIoc.Default.Register<BrowserViewModel>();
            SimpleIoc.Default.Register<SearchViewModel>();
            SimpleIoc.Default.Register<QueueViewModel>();
            SimpleIoc.Default.Register<FavoritesViewModel>();
            SimpleIoc.Default.Register<SettingsViewModel>();
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Each property resolves from the container on every get, so the first view to read it
        /// triggers construction of the view model and its services.
        /// </summary>
        public MainViewModel Main => SimpleIoc.Default.GetInstance<MainViewModel>();
        public PlayerViewModel Player => SimpleIoc.Default.GetInstance<PlayerViewModel>();
        public BrowserViewModel Browser => SimpleIoc.Default.GetInstance<BrowserViewModel>();
        public SearchViewModel Search => SimpleIoc.Default.GetInstance<SearchViewModel>();
        public QueueViewModel Queue => SimpleIoc.Default.GetInstance<QueueViewModel>();
        public FavoritesViewModel Favorites => SimpleIoc.Default.GetInstance<FavoritesViewModel>();
        public SettingsViewModel Settings => SimpleIoc.Default.GetInstance<SettingsViewModel>();
        #endregion
    }
}
