/*
 * Row model for one track in a list, carrying display metadata, favorite and queue flags, and
 * commands that change playlist membership through the music service. Instances come only from the
 * two static factories. These copy fields from a PlaylistItem or a Track and map a zero year or
 * track number to null. The commands never set the flags themselves; they call the service. The
 * flags change only when something outside sets them, as SearchViewModel does in its playlist
 * event handlers.
 */
using Velneria.Jukebox.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using Velneria.Jukebox.Extensions;
using Velneria.Jukebox.Models;

using Microsoft.AppCenter.Analytics;

namespace Velneria.Jukebox.ViewModels
{
    public class TrackViewModel : ViewModelBase
    {
        #region Private members
        readonly IMusicService _musicService;
        #endregion

        #region Public properties
        public uint? TrackNumber { get; set; }
        public string Genre { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public string Title { get; set; }
        public uint? Year { get; set; }
        public float Duration { get; set; }
        public string FilePath { get; set; }
        public RelayCommand AddTrackToQueueCommand { get; set; }
        public RelayCommand ToggleTrackFavoriteCommand { get; set; }
        public RelayCommand RemoveTrackFromFavoritesCommand { get; set; }

        #region Member Properties
        #region IsTrackNotInQueue
        /// <summary>
        /// Stored inverted: true means the track is not in the Queue playlist, so a flag left at
        /// its default false reads as queued.
        /// </summary>
        bool _isTrackNotInQueue;

        public bool IsTrackNotInQueue
        {
            get
            {
                return _isTrackNotInQueue;
            }
            set
            {
                _isTrackNotInQueue = value;
                RaisePropertyChanged("IsTrackNotInQueue");
            }
        }
        #endregion

        #region IsTrackFavorite
        bool _isTrackFavorite;

        public bool IsTrackFavorite
        {
            get
            {
                return _isTrackFavorite;
            }
            set
            {
                _isTrackFavorite = value;
                RaisePropertyChanged("IsTrackFavorite");
            }
        }
        #endregion

        #region Position
        int _position;
        
        public int Position
        {
            get
            {
                return _position;
            }

            set
            {
                _position = value;
                RaisePropertyChanged("Position");
            }
        }
        #endregion
        #endregion

        #region Other Properties
        /// <summary>
        /// Concatenates even when a part is null, which then counts as an empty string: Artist "A"
        /// with Album null gives "A - ". No change notification is raised for this property.
        /// </summary>
        public string ArtistAndAlbum
        {
            get
            {
                return Artist + " - " + Album;
            }
        }
        #endregion
        #endregion

        #region Con-/Destructor
        private TrackViewModel(IMusicService musicService)
        {
            _musicService = musicService;
            // Each command builds a playlist item from this row's current fields through
            // FromTrackViewModel, using the target playlist name.
            AddTrackToQueueCommand = new RelayCommand(async () =>
            {
                await _musicService.AddToPlaylist(this.FromTrackViewModel("Queue"));                
            });
            ToggleTrackFavoriteCommand = new RelayCommand(async () =>
            {
                Analytics.TrackEvent("TrackToggleFavorite");
                // Chooses add or remove from the flag's value at the moment the command runs. If
                // the flag has not been updated since a previous toggle, the same request is sent
                // again.
                if (!_isTrackFavorite)
                    await _musicService.AddToPlaylist(this.FromTrackViewModel("Favorites"));
                else
                    await _musicService.RemoveFromPlaylist(this.FromTrackViewModel("Favorites"));
            });
            RemoveTrackFromFavoritesCommand = new RelayCommand(async () =>
            {
                await _musicService.RemoveFromPlaylist(this.FromTrackViewModel("Favorites"));                
            });
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Leaves TrackNumber null and both flags false; by the inverted meaning of
        /// IsTrackNotInQueue, the row reads as queued and not a favorite.
        /// </summary>
        public static TrackViewModel FromPlaylistItem(IMusicService musicService, PlaylistItem playlistItem)
        {
            return new TrackViewModel(musicService)
            {
                Genre = playlistItem.Genre,
                Artist = playlistItem.Artist,
                Album = playlistItem.Album,
                Title = playlistItem.Title,
                Year = playlistItem.Year > 0 ? playlistItem.Year : (uint?)null,
                Duration = playlistItem.Duration,
                FilePath = playlistItem.FilePath
            };
        }

        public static TrackViewModel FromTrack(IMusicService musicService, Track track)
        {
            // Only a PlaylistTrack carries playlist names. For a plain Track, or for null names,
            // the comparison with true yields false, which gives IsTrackNotInQueue true and
            // IsTrackFavorite false.
            var isTrackMarkedInQueue = (track as PlaylistTrack)?.PlaylistNames?.Contains("Queue") == true;
            var isTrackInFavorites = (track as PlaylistTrack)?.PlaylistNames?.Contains("Favorites") == true;
            return new TrackViewModel(musicService)
            {
                Genre = track.Genre,
                Artist = track.Artist,
                Album = track.Album,
                TrackNumber = track.TrackNumber > 0 ? track.TrackNumber : (uint?)null,
                Title = track.Title,
                Year = track.Year > 0 ? track.Year : (uint?)null,
                Duration = track.Duration,
                FilePath = track.FilePath,
                IsTrackNotInQueue = !isTrackMarkedInQueue,
                IsTrackFavorite = isTrackInFavorites
            };
        }
        #endregion
    }
}
