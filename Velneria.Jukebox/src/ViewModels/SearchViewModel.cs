/*
 * Keeps a list of track rows that match the user's search text, and keeps their favorite and queue
 * flags in step with the music service. Both commands log an analytics event and then run the same
 * search, which replaces the contents of Tracks with fresh TrackViewModel rows. The constructor
 * subscribes to the service's item-added and item-removed events. Their handlers update flags on
 * rows already in Tracks instead of searching again. Tracks is one collection object for the
 * view-model's life; it is cleared and refilled, never replaced.
 */
using Velneria.Jukebox.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Velneria.Jukebox.Models;
using System.Linq;

using Microsoft.AppCenter.Analytics;

namespace Velneria.Jukebox.ViewModels
{
    public class SearchViewModel : ViewModelBase
    {
        #region Private members
        readonly IMusicService _musicService;      
        #endregion

        #region Public properties
        public RelayCommand SearchTextEnteredCommand { get; set; }
        public RelayCommand SearchTracksCommand { get; set; }
        public ObservableCollection<TrackViewModel> Tracks { get; set; }

        #region Busy
        #region Member
        bool _isBusy;
        #endregion

        #region Properties
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }
        #endregion
        #endregion

        #region Search
        #region Member
        string _searchText;
        #endregion

        #region Properties
        public string SearchText
        {
            get
            {
                return _searchText;
            }

            set
            {
                _searchText = value;
                RaisePropertyChanged("SearchText");
            }
        }

        #endregion
        #endregion

        #region Focus
        #region Members
        bool? _hasSearchTextBoxFocus;
        #endregion

        #region Properties
        public bool? HasSearchTextBoxFocus
        {
            get
            {
                return _hasSearchTextBoxFocus;
            }
            set
            {
                _hasSearchTextBoxFocus = value;
                RaisePropertyChanged("HasSearchTextBoxFocus");
            }
        }
        #endregion
        #endregion
        #endregion

        #region Con-/Destructor
        public SearchViewModel(IMusicService musicService)
        {
            _musicService = musicService;
            _musicService.PlaylistItemsAdded += OnPlaylistItemAdded;
            _musicService.PlaylistItemRemoved += OnPlaylistItemRemoved;
            Tracks = new ObservableCollection<TrackViewModel>();

            SearchTextEnteredCommand = new RelayCommand(() => { Analytics.TrackEvent("SearchEnter"); SearchTracks(); });
            SearchTracksCommand = new RelayCommand(() => { Analytics.TrackEvent("SearchButton"); SearchTracks(); });
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Only items for the Favorites and Queue playlists matter; items for other playlists are
        /// skipped. Each item is matched to a row by file path, and only the first matching row is
        /// updated. Queue uses an inverted flag, so adding a track to Queue sets IsTrackNotInQueue
        /// to false.
        /// </summary>
        void OnPlaylistItemAdded(MusicService sender, PlaylistItemsAddedEventArgs args)
        {
            foreach (var playlistItem in args.PlaylistItems.Where(x => x.PlaylistName == "Favorites" || x.PlaylistName == "Queue"))
            {
                var foundTrack = Tracks.FirstOrDefault(x => x.FilePath == playlistItem.FilePath);
                if (foundTrack != null)
                {
                    if (playlistItem.PlaylistName == "Favorites")
                        foundTrack.IsTrackFavorite = true;
                    else if (playlistItem.PlaylistName == "Queue")
                        foundTrack.IsTrackNotInQueue = false;
                }
            }
        }

        void OnPlaylistItemRemoved(MusicService sender, PlaylistItemRemovedEventArgs args)
        {
            // A removal is either a whole playlist cleared, in which case the handler reads
            // PlaylistName, or a single item, in which case it reads PlaylistItem. Clearing resets
            // the flag on every row in Tracks. Other playlist names change nothing.
            if (args.AllItemsRemoved)
            {
                if (args.PlaylistName == "Favorites")
                {
                    foreach (var foundTrack in Tracks)
                        foundTrack.IsTrackFavorite = false;
                }
                else if (args.PlaylistName == "Queue")
                {
                    foreach (var foundTrack in Tracks)
                        foundTrack.IsTrackNotInQueue = true;
                }
            }
            else
            {
                var foundTrack = Tracks.FirstOrDefault(x => x.FilePath == args.PlaylistItem.FilePath);
                if (foundTrack != null)
                {
                    if (args.PlaylistItem.PlaylistName == "Favorites")
                        foundTrack.IsTrackFavorite = false;
                    else if (args.PlaylistItem.PlaylistName == "Queue")
                        foundTrack.IsTrackNotInQueue = true;
                }
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Does nothing for a null or empty search text, so an empty box leaves the previous
        /// results on screen. The old rows are cleared only after the service call returns, so they
        /// stay visible while the query runs. Being async void, it cannot be awaited, and an
        /// exception from the service is not returned to the command that started it.
        /// </summary>
        async void SearchTracks()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                return;
            }

            var tracks = await _musicService.GetPlaylistTracksBySearchText(SearchText, 20);
            Tracks.Clear();
            // FromTrack sets each row's favorite and queue flags from the playlist names carried
            // by the result, so later events only need to apply changes.
            foreach (var track in tracks.Select(x => TrackViewModel.FromTrack(_musicService, x)))
            {
                Tracks.Add(track);
            }
        }
        #endregion
    }
}
