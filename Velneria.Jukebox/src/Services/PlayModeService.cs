/*
 * Picks the next item to play for the current play mode. Shuffle modes fill a "Shuffle" playlist
 * in the music service from a randomly reordered track set, then step through it with a stored
 * index. NoShuffle instead walks forward from the top queue item through its album and then the
 * following albums. The last mode, the last genre, artist and album, and the index are read from
 * settings in the constructor and written back at the end of every GetNextPlaylistItem call.
 * Because of that saved state, a shuffle list is rebuilt only when the mode, or the value it
 * filters on, changes.
 */
using Velneria.Jukebox.Extensions;
using Velneria.Jukebox.Models;
using Velneria.Lib.XF.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velneria.Jukebox.Services
{
    public class PlayModeService : IPlayModeService
    {
        private readonly IMusicService _musicService;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// One Random instance, reused for every rebuild of the shuffle list.
        /// </summary>
        private Random _random = new Random();
        /// <summary>
        /// Null until a mode has run or been restored from settings. Null forces a rebuild in every
        /// shuffle mode.
        /// </summary>
        private PlayMode? _lastPlayMode;
        private string _lastGenre;
        private string _lastArtist;
        private string _lastAlbum;
        /// <summary>
        /// Position in the "Shuffle" playlist of the last item returned. Each rebuild resets it to
        /// 0.
        /// </summary>
        private int _currentTrackIndex;

        /// <summary>
        /// Loaded from the "PlayMode" setting. GetNextPlaylistItem does not read this property; it
        /// acts on its own playMode argument.
        /// </summary>
        public PlayMode PlayMode { get; set; }

        public PlayModeService(IMusicService musicService, ISettingsService settingsService)
        {
            _musicService = musicService;
            _settingsService = settingsService;
            // A missing or unparseable setting falls back to NoShuffle.
            if (Enum.TryParse(_settingsService.GetValue<string>("PlayMode"), out PlayMode playMode))
            {
                PlayMode = playMode;
            }
            else
            {
                PlayMode = PlayMode.NoShuffle;
            }

            // If this setting does not parse, _lastPlayMode stays null, so the next shuffle
            // request rebuilds its list.
            if (Enum.TryParse(_settingsService.GetValue<string>("PlayModeLastMode"), out PlayMode lastPlayMode))
            {
                _lastPlayMode = lastPlayMode;
            }
            _lastGenre = _settingsService.GetValue<string>("PlayModeLastGenre");
            _lastArtist = _settingsService.GetValue<string>("PlayModeLastArtist");
            _lastAlbum = _settingsService.GetValue<string>("PlayModeLastAlbum");
            _currentTrackIndex = _settingsService.GetValue<int>("PlayModeCurrentTrackIndex");
        }

        /// <summary>
        /// Returns the next item, labelled with the "Queue" playlist, or null when nothing can be
        /// found. Afterwards it saves the mode state so that a restart resumes at the same point in
        /// the shuffle list.
        /// </summary>
        public async Task<PlaylistItem> GetNextPlaylistItem(int playlistItemCount, PlayMode playMode)
        {
            PlaylistItem item = null;

            // A count of zero forces ShuffleAll, which is the one shuffle mode that needs no top
            // queue item.
            if (playlistItemCount == 0)
            {
                playMode = PlayMode.ShuffleAll;
            }

            PlaylistItem topQueueItem = null;
            // Only modes that filter on the top queue item, or take its genre, fetch it.
            // ShuffleAll and ShufflePlaylist do not.
            if (playMode == PlayMode.ShuffleGenre || playMode == PlayMode.ShuffleArtist || playMode == PlayMode.ShuffleAlbum || playMode == PlayMode.ShuffleGenrePlaylist)
            {
                topQueueItem = await _musicService.GetTopQueueItem();
            }

            switch (playMode)
            {
                case PlayMode.NoShuffle:
                    item = await GetPlaylistItemNoShuffle();
                    _lastPlayMode = PlayMode.NoShuffle;
                    break;
                case PlayMode.ShuffleAll:
                    // Staying in ShuffleAll keeps the existing list and index. Switching into it
                    // rebuilds the list.
                    if (!_lastPlayMode.HasValue || _lastPlayMode.Value != PlayMode.ShuffleAll)
                    {
                        await InitShuffleAll();
                        _lastPlayMode = PlayMode.ShuffleAll;
                    }
                    item = await GetPlaylistItemShuffle();
                    break;
                case PlayMode.ShuffleGenre:
                    // Also rebuilds when the top queue item's genre differs from the genre the
                    // list was built from. For example, if the list was built for "Jazz" and the
                    // top item is now "Rock", the list is rebuilt from Rock tracks and the index
                    // drops back to 0.
                    if (!_lastPlayMode.HasValue || _lastPlayMode.Value != PlayMode.ShuffleGenre ||
                                string.IsNullOrEmpty(_lastGenre) || _lastGenre != topQueueItem.Genre)
                    {
                        await InitShuffleGenre(topQueueItem);
                        _lastPlayMode = PlayMode.ShuffleGenre;
                        // Recording the genre lets the next call with the same genre skip the
                        // rebuild.
                        _lastGenre = topQueueItem.Genre;
                    }
                    item = await GetPlaylistItemShuffle();
                    break;
                case PlayMode.ShuffleArtist:
                    if (!_lastPlayMode.HasValue || _lastPlayMode.Value != PlayMode.ShuffleArtist ||
                                string.IsNullOrEmpty(_lastArtist) || _lastArtist != topQueueItem.Artist)
                    {
                        await InitShuffleArtist(topQueueItem);
                        _lastPlayMode = PlayMode.ShuffleArtist;
                        _lastArtist = topQueueItem.Artist;
                    }
                    item = await GetPlaylistItemShuffle();
                    break;
                case PlayMode.ShuffleAlbum:
                    if (!_lastPlayMode.HasValue || _lastPlayMode.Value != PlayMode.ShuffleAlbum ||
                                string.IsNullOrEmpty(_lastAlbum) || _lastAlbum != topQueueItem.Album)
                    {
                        await InitShuffleAlbum(topQueueItem);
                        _lastPlayMode = PlayMode.ShuffleAlbum;
                        _lastAlbum = topQueueItem.Album;
                    }
                    item = await GetPlaylistItemShuffle();
                    break;
                case PlayMode.ShufflePlaylist:
                    if (!_lastPlayMode.HasValue || _lastPlayMode.Value != PlayMode.ShufflePlaylist)
                    {
                        await InitShuffleFavorites();
                        _lastPlayMode = PlayMode.ShufflePlaylist;
                    }
                    item = await GetPlaylistItemShuffle();
                    break;
                case PlayMode.ShuffleGenrePlaylist:
                    // Only a change of mode triggers a rebuild here. A different genre on the top
                    // queue item keeps the existing list.
                    if (!_lastPlayMode.HasValue || _lastPlayMode.Value != PlayMode.ShuffleGenrePlaylist)
                    {
                        await InitShuffleGenreFavorites(topQueueItem);
                        _lastPlayMode = PlayMode.ShuffleGenrePlaylist;
                    }
                    item = await GetPlaylistItemShuffle();
                    break;
                // Any other value leaves item null and keeps _lastPlayMode unchanged.
                default:
                    break;
            }

            // A null _lastPlayMode is saved as an empty string, which Enum.TryParse rejects in the
            // constructor, so it is restored as null.
            _settingsService.SetValue("PlayModeLastMode", _lastPlayMode.ToString());
            _settingsService.SetValue("PlayModeLastGenre", _lastGenre);
            _settingsService.SetValue("PlayModeLastArtist", _lastArtist);
            _settingsService.SetValue("PlayModeLastAlbum", _lastAlbum);
            _settingsService.SetValue("PlayModeCurrentTrackIndex", _currentTrackIndex);

            return item;
        }

        /// <summary>
        /// Returns the track after the top queue item within its album. After the album's last
        /// track it moves to the first track of the next album, and after the last album it wraps
        /// to the first album. If the top item's artist and album pair is not in the album list, it
        /// returns null.
        /// </summary>
        private async Task<PlaylistItem> GetPlaylistItemNoShuffle()
        {
            PlaylistItem item = null;
            var topQueueItem = await _musicService.GetTopQueueItem();
            var albums = await _musicService.GetAlbums(null);
            var currentAlbumIndex = albums.FindIndex(x => x.Album == topQueueItem.Album && x.Artist == topQueueItem.Artist);
            if (currentAlbumIndex != -1)
            {
                var tracks = await _musicService.GetTracks(albums[currentAlbumIndex].Artist, albums[currentAlbumIndex].Album);
                // If no track has a matching path, FindIndex gives -1, and -1 + 1 = 0 selects the
                // album's first track.
                var currentTrackIndex = tracks.FindIndex(x => x.FilePath == topQueueItem.FilePath);
                // For example, with 10 tracks and the current one at index 9, 9 + 1 = 10 is not
                // below 10, so playback moves on to the next album.
                if (currentTrackIndex + 1 < tracks.Count)
                {
                    item = PlaylistItem.FromTrack(tracks[currentTrackIndex + 1], "Queue");
                }
                else
                {
                    if (currentAlbumIndex + 1 < albums.Count)
                    {
                        tracks = await _musicService.GetTracks(albums[currentAlbumIndex + 1].Artist, albums[currentAlbumIndex + 1].Album);
                        item = PlaylistItem.FromTrack(tracks[0], "Queue");
                    }
                    else
                    {
                        tracks = await _musicService.GetTracks(albums[0].Artist, albums[0].Album);
                        item = PlaylistItem.FromTrack(tracks[0], "Queue");
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Advances the index cyclically, then fetches that position. With 5 items, index 4 wraps
        /// to 0. Because a rebuild sets the index to 0 and this method increments before reading,
        /// the first item after a rebuild is at index 1, or at index 0 when the list has a single
        /// track.
        /// </summary>
        private async Task<PlaylistItem> GetPlaylistItemShuffle()
        {
            PlaylistItem item = null;
            var trackCount = await _musicService.GetPlaylistItemCount("Shuffle");
            if (trackCount > 0)
            {
                if (_currentTrackIndex + 1 < trackCount)
                {
                    _currentTrackIndex++;
                }
                else
                {
                    _currentTrackIndex = 0;
                }
                item = await _musicService.GetPlaylistItem("Shuffle", _currentTrackIndex);
                // Relabels the item so the caller gets a "Queue" item, not a "Shuffle" one.
                item.PlaylistName = "Queue";
            }

            return item;
        }

        /// <summary>
        /// Each Init method loads a track set, replaces the shuffle list with it and resets the
        /// index. This one passes null for all three filters.
        /// </summary>
        private async Task InitShuffleAll()
        {
            var tracks = await _musicService.GetTracks(null, null, null);
            await AddTracksToShuffleList(tracks);
            _currentTrackIndex = 0;
        }

        private async Task InitShuffleGenre(PlaylistItem topQueueItem)
        {
            // The genre of the top queue item goes in the first filter position.
            var tracks = await _musicService.GetTracks(topQueueItem.Genre, null, null);
            await AddTracksToShuffleList(tracks);
            _currentTrackIndex = 0;
        }

        private async Task InitShuffleArtist(PlaylistItem topQueueItem)
        {
            // The artist of the top queue item goes in the second filter position.
            var tracks = await _musicService.GetTracks(null, topQueueItem.Artist, null);
            await AddTracksToShuffleList(tracks);
            _currentTrackIndex = 0;
        }

        private async Task InitShuffleAlbum(PlaylistItem topQueueItem)
        {
            // Both artist and album are given, narrowing the set to a single album.
            var tracks = await _musicService.GetTracks(null, topQueueItem.Artist, topQueueItem.Album);
            await AddTracksToShuffleList(tracks);
            _currentTrackIndex = 0;
        }

        private async Task InitShuffleFavorites()
        {
            // Tracks from the "Favorites" playlist with a null genre argument.
            // InitShuffleGenreFavorites passes the top item's genre in the same call.
            var tracks = await _musicService.GetPlaylistTracksByPlaylistNameAndGenre("Favorites", null);
            await AddTracksToShuffleList(tracks);
            _currentTrackIndex = 0;
        }

        private async Task InitShuffleGenreFavorites(PlaylistItem topQueueItem)
        {
            var tracks = await _musicService.GetPlaylistTracksByPlaylistNameAndGenre("Favorites", topQueueItem.Genre);
            await AddTracksToShuffleList(tracks);
            _currentTrackIndex = 0;
        }

        /// <summary>
        /// Clears the old "Shuffle" items first so two orders never mix. It then reorders the
        /// tracks with the shared Random and stores each one as a "Shuffle" item.
        /// </summary>
        private async Task AddTracksToShuffleList(List<Track> tracks)
        {
            await _musicService.ClearPlaylistItems("Shuffle");
            tracks.Shuffle(_random);
            await _musicService.AddToPlaylist(tracks.Select(x => PlaylistItem.FromTrack(x, "Shuffle")).ToList());
        }
    }
}
