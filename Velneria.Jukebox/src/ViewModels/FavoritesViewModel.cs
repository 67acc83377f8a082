/*
 * Keeps Tracks as a sorted copy of the "Favorites" playlist. UpdateTracks loads it whole, and
 * after that the service's added and removed events insert or drop single items, keeping artist,
 * album, title order without reloading. Import and export each give the storage service a callback
 * that runs the transfer and reports progress through the three progress bar properties, which
 * both share. Clearing asks for confirmation and leaves emptying Tracks to the removed-event
 * handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Velneria.Jukebox.Services;
using Velneria.Jukebox.Extensions;
using Velneria.Lib.XF;
using Xamarin.Forms;
using Velneria.Jukebox.Wrappers;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Extensions;

namespace Velneria.Jukebox.ViewModels
{
    public class FavoritesViewModel : ViewModelBase
    {
        #region Private Members

        private readonly IMusicService _musicService;
        private readonly IStorageService _storageService;
        /// <summary>
        /// Import and export share this flag: each sets it true before its transfer and false
        /// afterwards, whether the transfer succeeded or failed.
        /// </summary>
        private bool _isProgressBarVisible;
        private double _progressBarProgress;
        private string _progressBarStatus;

        #endregion

        #region Public Properties

        public RelayCommand ImportPlaylistCommand { get; set; }
        public RelayCommand ExportPlaylistCommand { get; set; }
        public RelayCommand ClearPlaylistCommand { get; set; }
        public ObservableCollection<TrackViewModel> Tracks { get; set; }

        public bool IsProgressBarVisible
        {
            get { return _isProgressBarVisible; }
            set
            {
                _isProgressBarVisible = value;
                RaisePropertyChanged("IsProgressBarVisible");
            }
        }

        public double ProgressBarProgress
        {
            get { return _progressBarProgress; }
            set
            {
                _progressBarProgress = value;
                RaisePropertyChanged("ProgressBarProgress");
            }
        }

        public string ProgressBarStatus
        {
            get { return _progressBarStatus; }
            set
            {
                _progressBarStatus = value;
                RaisePropertyChanged("ProgressBarStatus");
            }
        }

        #endregion

        /// <summary>
        /// The events carry only changes, so Init or UpdateTracks must still run to fill Tracks at
        /// the start.
        /// </summary>
        public FavoritesViewModel(IMusicService musicService, IStorageService storageService)
        {
            _musicService = musicService;
            _storageService = storageService;

            _musicService.PlaylistItemsAdded += OnPlaylistItemAdded;
            _musicService.PlaylistItemRemoved += OnPlaylistItemRemoved;

            Tracks = new ObservableCollection<TrackViewModel>();

            ImportPlaylistCommand = new RelayCommand(() =>
            {
                Analytics.TrackEvent("FavoritesImport");
                // The storage service decides when the callback runs and supplies the file
                // wrapper; this command only starts that flow.
                _storageService.ImportPlaylist(async fileWrapper =>
                {
                    IsProgressBarVisible = true;
                    try
                    {
                        // Each progress report copies the service's value and text straight into
                        // the bound properties. The three returned counts are shown as new,
                        // existing and failed items.
                        var (itemsImported, itemsNotImported, itemsFailed) = await _musicService.ImportPlaylistItems("Favorites", fileWrapper, (progressBarValue, progressBarText) =>
                        {
                            ProgressBarProgress = progressBarValue;
                            ProgressBarStatus = progressBarText;
                        });
                        await Application.Current.MainPage.DisplayAlert(Resources.TitleFavoritesImported, $"{Resources.LabelNew}: {itemsImported}{System.Environment.NewLine}{Resources.LabelExisting}: {itemsNotImported}{System.Environment.NewLine}{Resources.LabelFailed}: {itemsFailed}{System.Environment.NewLine}", Resources.TextOk);
                    }
                    catch
                    {
                        // Any exception from the import or its summary alert ends here with a
                        // general message, so control always reaches the line that hides the
                        // progress bar.
                        await Application.Current.MainPage.DisplayAlert(Resources.TitleImportError, Resources.MessageFavoritesImportError, Resources.TextOk);
                    }
                    IsProgressBarVisible = false;
                });
            });

            ExportPlaylistCommand = new RelayCommand(async () =>
            {
                Analytics.TrackEvent("FavoritesExport");
                // The genres on offer come only from tracks already in Favorites, without
                // duplicates and in sorted order; TextAll is put first and preselected.
                var genres = (await _musicService.GetPlaylistTracksByPlaylistNameAndGenre("Favorites")).Select(x => x.Genre).Distinct().OrderBy(x => x);
                
                var vm = new ExportPlaylistDialogViewModel();
                vm.Genres.Add(Resources.TextAll);
                foreach (var genre in genres)
                {
                    vm.Genres.Add(genre);
                }
                vm.SelectedGenre = Resources.TextAll;
                var exportPlaylistDialog = new ExportPlaylistDialog
                {
                    BindingContext = vm,
                    DialogCancelButtonCallback = async () => await Application.Current.MainPage.Navigation.PopPopupAsync(false),
                    DialogPrimaryButtonCallback = async () =>
                    {
                        // The dialog is closed before the file flow starts, and SelectedGenre is
                        // read afterwards as the dialog left it.
                        await Application.Current.MainPage.Navigation.PopPopupAsync(false);
                        // Choosing TextAll passes null so every genre is exported, and leaves the
                        // genre out of the file name. With "Rock" the name is the fixed prefix
                        // plus "-rock-favorites"; with all genres it is the prefix plus
                        // "-favorites".
                        string exportGenre = vm.SelectedGenre == Resources.TextAll ? null : vm.SelectedGenre;
                        string exportFileName = "jukebox-one" + (vm.SelectedGenre == Resources.TextAll ? "" : $"-{vm.SelectedGenre.ToLower()}") + "-favorites";
                        _storageService.ExportPlaylist(exportFileName, async fileWrapper =>
                        {
                            IsProgressBarVisible = true;
                            try
                            {
                                var exportResult = await _musicService.ExportPlaylistItems("Favorites", exportGenre, fileWrapper, (progressBarValue, progressBarText) =>
                                {
                                    ProgressBarProgress = progressBarValue;
                                    ProgressBarStatus = progressBarText;
                                });
                                // The first value of the export result is formatted into the
                                // confirmation message.
                                await Application.Current.MainPage.DisplayAlert(Resources.TitleFavoritesExported, string.Format(Resources.TextFavoritesExported, exportResult.Item1), Resources.TextOk);
                            }
                            catch
                            {
                                await Application.Current.MainPage.DisplayAlert(Resources.TitleExportError, Resources.MessageFavoritesExportError, Resources.TextOk);
                            }
                            IsProgressBarVisible = false;
                        });
                    }
                };
                await Application.Current.MainPage.Navigation.PushPopupAsync(exportPlaylistDialog, false);
            });

            ClearPlaylistCommand = new RelayCommand(async () =>
            {
                // DisplayAlert returns true only for the Yes button. Tracks is not cleared here;
                // OnPlaylistItemRemoved empties it when the clear-all event for Favorites arrives.
                if (await Application.Current.MainPage.DisplayAlert(Resources.TitleClearFavorites, Resources.MessageClearFavorites, Resources.TextYes, Resources.TextNo))
                {
                    await _musicService.ClearPlaylistItems("Favorites");
                }
            });
        }

        #region Private Methods

        private void OnPlaylistItemAdded(MusicService sender, PlaylistItemsAddedEventArgs args)
        {
            foreach (var playlistItem in args.PlaylistItems.Where(x => x.PlaylistName == "Favorites"))
            {
                // The artist, album, title comparer puts each new item where UpdateTracks'
                // ordering would place it, so the list never needs a reload.
                Tracks.AddSorted(TrackViewModel.FromPlaylistItem(_musicService, playlistItem), new TrackViewModelArtistAlbumTitleComparer());
            }
        }

        private void OnPlaylistItemRemoved(MusicService sender, PlaylistItemRemovedEventArgs args)
        {
            if (args.AllItemsRemoved)
            {
                if (args.PlaylistName == "Favorites")
                {
                    Tracks.Clear();
                }
            }
            else
            {
                if (args.PlaylistItem.PlaylistName == "Favorites")
                {
                    // A single removal drops the shown track with the same FilePath; removals from
                    // other playlists are ignored.
                    Tracks.Remove(x => x.FilePath == args.PlaylistItem.FilePath);
                }
            }
        }

        #endregion

        #region	Public Methods

        public async Task Init()
        {
            await UpdateTracks();
        }

        public async Task UpdateTracks()
        {
            // The playlist is fetched before Tracks is cleared, so the old list stays shown while
            // the call is pending; the service supplies the order here, while event inserts rely
            // on the comparer.
            var playlist = await _musicService.GetPlaylistItems("Favorites", PlaylistOrder.ArtistAlbumTitle);
            Tracks.Clear();
            foreach (var playlistItem in playlist)
            {
                Tracks.Add(TrackViewModel.FromPlaylistItem(_musicService, playlistItem));
            }
        }

        #endregion
    }
}
