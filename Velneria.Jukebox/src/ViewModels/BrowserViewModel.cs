/*
 * Drives a step-by-step music browser. Picking a genre fills Artists, picking an artist fills
 * Albums, and picking an album loads its tracks into Tracks and a summary into AlbumInfo. Each
 * selection setter starts the next load, then enables and focuses the next picker, so the chain
 * only moves forward on non-null values. Init must run first to fill Genres. The next and previous
 * commands step through the service's album list without using the pickers, and the two playlist
 * event handlers keep each shown track's favorite and queue flags in line with the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Velneria.Jukebox.Models;
using Velneria.Jukebox.Services;
using Velneria.Jukebox.Extensions;
using Velneria.Jukebox.Wrappers;
using Velneria.Lib.XF;

namespace Velneria.Jukebox.ViewModels
{
    public class BrowserViewModel : ViewModelBase
    {
        #region Private Members

        /// <summary>
        /// Supplies genres, artists, albums and tracks, and raises the playlist events this view
        /// model subscribes to in the constructor.
        /// </summary>
        private readonly IMusicService _musicService;
        private readonly IStorageService _storageService;
        private AlbumInfoViewModel _albumInfo;
        private bool _isAlbumInfoVisible;
        private string _selectedGenre;
        private string _selectedArtist;
        private string _selectedAlbum;
        private bool _isArtistSelectorEnabled;
        private bool _isAlbumSelectorEnabled;
        private bool _isArtistPickerFocused;
        private bool _isAlbumPickerFocused;

        #endregion

        #region Public Properties

        public ObservableCollection<string> Genres { get; set; }
        public ObservableCollection<string> Artists { get; set; }
        public ObservableCollection<string> Albums { get; set; }
        public ObservableCollection<TrackViewModel> Tracks { get; set; }
        public RelayCommand AddAlbumToPlaylistCommand { get; set; }
        public RelayCommand GoToNextAlbumCommand { get; set; }
        public RelayCommand GoToPreviousAlbumCommand { get; set; }

        /// <summary>
        /// Assigning also sets IsAlbumInfoVisible: true for any non-null summary and false for
        /// null, so the album panel shows exactly when a summary exists.
        /// </summary>
        public AlbumInfoViewModel AlbumInfo
        {
            get { return _albumInfo; }
            set
            {
                _albumInfo = value;
                RaisePropertyChanged("AlbumInfo");
                IsAlbumInfoVisible = value != null;
            }
        }

        public bool IsAlbumInfoVisible
        {
            get { return _isAlbumInfoVisible; }
            set
            {
                _isAlbumInfoVisible = value;
                RaisePropertyChanged("IsAlbumInfoVisible");
            }
        }

        /// <summary>
        /// A null assignment, as in the constructor, only stores the value and notifies; it neither
        /// clears Artists nor disables the artist picker.
        /// </summary>
        public string SelectedGenre
        {
            get { return _selectedGenre; }
            set
            {
                _selectedGenre = value;
                RaisePropertyChanged("SelectedGenre");
                if (value != null)
                {
                    // LoadArtists is started but not awaited, so the artist picker is enabled and
                    // focused while Artists may still be refilling.
                    LoadArtists(value);
                    IsArtistSelectorEnabled = true;
                    IsArtistPickerFocused = true;
                }
            }
        }

        public string SelectedArtist
        {
            get { return _selectedArtist; }
            set
            {
                _selectedArtist = value;
                RaisePropertyChanged("SelectedArtist");
                if (value != null)
                {
                    // Filling Albums does not touch SelectedAlbum, so an album chosen for an
                    // earlier artist keeps its value until the user picks again.
                    LoadAlbums(value);
                    IsAlbumSelectorEnabled = true;
                    IsAlbumPickerFocused = true;
                }
            }
        }

        public string SelectedAlbum
        {
            get { return _selectedAlbum; }
            set
            {
                _selectedAlbum = value;
                RaisePropertyChanged("SelectedAlbum");
                // Both names are needed because LoadAlbum looks tracks up by artist and album
                // together; with no artist chosen the value is stored but nothing loads.
                if (SelectedArtist != null && value != null)
                {
                    LoadAlbum(SelectedArtist, value);
                }
            }
        }

        public bool IsArtistSelectorEnabled
        {
            get { return _isArtistSelectorEnabled; }
            set
            {
                _isArtistSelectorEnabled = value;
                RaisePropertyChanged("IsArtistSelectorEnabled");
            }
        }

        public bool IsAlbumSelectorEnabled
        {
            get { return _isAlbumSelectorEnabled; }
            set
            {
                _isAlbumSelectorEnabled = value;
                RaisePropertyChanged("IsAlbumSelectorEnabled");
            }
        }

        public bool IsArtistPickerFocused
        {
            get { return _isArtistPickerFocused; }
            set
            {
                _isArtistPickerFocused = value;
                RaisePropertyChanged("IsArtistPickerFocused");
            }
        }

        public bool IsAlbumPickerFocused
        {
            get { return _isAlbumPickerFocused; }
            set
            {
                _isAlbumPickerFocused = value;
                RaisePropertyChanged("IsAlbumPickerFocused");
            }
        }

        #endregion

        /// <summary>
        /// The subscriptions let the flags of shown tracks follow playlist changes made anywhere;
        /// the null selections below only raise notifications and start no loads.
        /// </summary>
        public BrowserViewModel(IMusicService musicService, IStorageService storageService)
        {
            _musicService = musicService;
            _storageService = storageService;

            _musicService.PlaylistItemsAdded += OnPlaylistItemAdded;
            _musicService.PlaylistItemRemoved += OnPlaylistItemRemoved;

            Genres = new ObservableCollection<string>();
            Artists = new ObservableCollection<string>();
            Albums = new ObservableCollection<string>();
            SelectedGenre = null;
            SelectedArtist = null;
            SelectedAlbum = null;
            Tracks = new ObservableCollection<TrackViewModel>();
            IsAlbumInfoVisible = false;

            // Adds each shown track not flagged as queued to the "Queue" playlist, one at a time
            // and awaiting each add, so items go in in album order; tracks whose flag
            // OnPlaylistItemAdded has already cleared are skipped.
            AddAlbumToPlaylistCommand = new RelayCommand(async () =>
            {
                foreach(var track in Tracks.Where(x => x.IsTrackNotInQueue))
                {
                    await _musicService.AddToPlaylist(track.FromTrackViewModel("Queue"));
                }
            });

            GoToNextAlbumCommand = new RelayCommand(async () =>
            {
                // Steps through the list GetAlbums returns without an artist argument, not through
                // the Albums picker, and finds the shown album by matching both its album and
                // artist names.
                var albums = await _musicService.GetAlbums();
                // FindIndex returns -1 when no album is shown or the current album is not in the
                // list, so the next command then starts from index 0.
                var albumIndex = albums.FindIndex(x => AlbumInfo != null && x.Album == AlbumInfo.Album && x.Artist == AlbumInfo.Artist);
                // Wraps round: from the last album the next one is the first. With 5 albums, index
                // 4 goes to index 0. With no albums, as after a cache clear, the shown one stays.
                if (albumIndex + 1 < albums.Count)
                {
                    // LoadAlbum replaces AlbumInfo, so the next press works out its index from the
                    // album just shown.
                    await LoadAlbum(albums[albumIndex + 1].Artist, albums[albumIndex + 1].Album);

                }
                else if (albums.Count > 0)
                {
                    await LoadAlbum(albums[0].Artist, albums[0].Album);
                }
            });

            GoToPreviousAlbumCommand = new RelayCommand(async () =>
            {
                var albums = await _musicService.GetAlbums();
                // The same match as in the next command, so both commands agree on where the shown
                // album sits.
                var albumIndex = albums.FindIndex(x => AlbumInfo != null && x.Album == AlbumInfo.Album && x.Artist == AlbumInfo.Artist);
                // Wraps the other way: from index 0, or from -1 when none is shown or found, it
                // goes to the last album, index Count - 1; with no albums the shown one stays.
                if (albumIndex > 0)
                {
                    await LoadAlbum(albums[albumIndex - 1].Artist, albums[albumIndex - 1].Album);

                }
                else if (albums.Count > 0)
                {
                    await LoadAlbum(albums[albums.Count - 1].Artist, albums[albums.Count - 1].Album);
                }
            });
        }

        #region Private Methods

        /// <summary>
        /// Incoming items are matched to shown tracks by FilePath; items for tracks not on the
        /// current album are ignored, and a match sets only the flag of that item's own playlist.
        /// </summary>
        private void OnPlaylistItemAdded(MusicService sender, PlaylistItemsAddedEventArgs args)
        {
            // Via AddAlbumToPlaylistCommand only "Queue" is added,    
            // but also "Favorites" should be valid.
            foreach (var playlistItem in args.PlaylistItems.Where(x => x.PlaylistName == "Favorites" || x.PlaylistName == "Queue"))
            {
                var track = Tracks.FirstOrDefault(x => x.FilePath == playlistItem.FilePath);
                if (track != null)
                {
                    if (playlistItem.PlaylistName == "Favorites")
                    {
                        track.IsTrackFavorite = true;
                    }
                    else if (playlistItem.PlaylistName == "Queue")
                    {
                        track.IsTrackNotInQueue = false;
                    }
                }
            }
        }

        private void OnPlaylistItemRemoved(MusicService sender, PlaylistItemRemovedEventArgs args)
        {
            // A clear-all event names only the playlist, so the matching flag is reset on every
            // shown track at once.
            if (args.AllItemsRemoved)
            {
                if (args.PlaylistName == "Favorites")
                {
                    foreach (var track in Tracks)
                    {
                        track.IsTrackFavorite = false;
                    }
                }
                else if (args.PlaylistName == "Queue")
                {
                    foreach (var track in Tracks)
                    {
                        track.IsTrackNotInQueue = true;
                    }
                }
            }
            else
            {
                // PlaylistItem is only read when AllItemsRemoved is false.
                var track = Tracks.FirstOrDefault(x => x.FilePath == args.PlaylistItem.FilePath);
                if (track != null)
                {
                    // Items of playlists other than "Favorites" and "Queue" find no branch and
                    // change nothing.
                    if (args.PlaylistItem.PlaylistName == "Favorites")
                    {
                        track.IsTrackFavorite = false;
                    }
                    else if (args.PlaylistItem.PlaylistName == "Queue")
                    {
                        track.IsTrackNotInQueue = true;
                    }
                }
            }
        }

        #endregion

        #region	Public Methods

        /// <summary>
        /// Clears first, so a repeat call rebuilds the list instead of appending; the
        /// Resources.TextAll entry always comes first, ahead of the service's genres.
        /// </summary>
        public async Task Init()
        {
            Genres.Clear();
            Genres.Add(Resources.TextAll);
            foreach (var genre in await _musicService.GetGenres())
            {
                Genres.Add(genre);
            }
        }

        private async Task LoadArtists(string genre)
        {
            Artists.Clear();
            // The TextAll entry becomes null before the call, so the service never receives the
            // display text as a genre name.
            foreach (var artist in await _musicService.GetArtists(genre == Resources.TextAll ? null : genre))
            {
                Artists.Add(artist);
            }
        }

        private async Task LoadAlbums(string artist)
        {
            Albums.Clear();
            // Only album names are kept, since SelectedAlbum is a plain string and the artist for
            // LoadAlbum comes from SelectedArtist.
            foreach (var album in await _musicService.GetAlbums(artist))
            {
                Albums.Add(album.Album);
            }
        }

        /// <summary>
        /// Shared by the album picker and the next and previous commands. If the artist and album
        /// pair has no tracks, nothing changes: AlbumInfo, its visibility and Tracks all keep the
        /// previous album.
        /// </summary>
        public async Task LoadAlbum(string artist, string album)
        {
            var tracks = await _musicService.GetPlaylistTracksByArtistAndAlbum(artist, album);
            if (tracks.Count > 0)
            {
                var firstTrack = tracks.First();
                // Every summary field, and the album art lookup, comes from the first track. A
                // Year of 0 becomes null, while a Year such as 1999 is kept as 1999.
                AlbumInfo = new AlbumInfoViewModel
                {
                    Genre = firstTrack.Genre,
                    Artist = firstTrack.Artist,
                    Album = firstTrack.Album,
                    Year = firstTrack.Year > 0 ? (uint?)firstTrack.Year : null,
                    AlbumArt = await _storageService.GetAlbumArt(firstTrack.FilePath)
                };
                // The list is replaced only after the summary and its art have loaded, so the old
                // tracks stay shown until then.
                Tracks.Clear();
                foreach (var trackViewModel in tracks.Select(x => TrackViewModel.FromTrack(_musicService, x)))
                {
                    Tracks.Add(trackViewModel);
                }
            }
        }

        #endregion
    }
}
