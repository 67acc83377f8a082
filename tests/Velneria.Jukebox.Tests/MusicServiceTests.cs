/*
 * Exercises MusicService over a DatabaseService that holds the sample library. Every
 * PlaylistItemsAdded and PlaylistItemRemoved event is recorded in a list, so each test can check
 * what was raised and with which arguments. The tests cover adding, removing and clearing items,
 * dropping the oldest queue item, and reading and writing M3U-style lines through MemoryFile,
 * whose folder decides how paths are written.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velneria.Jukebox.Models;
using Velneria.Jukebox.Services;
using Xunit;

namespace Velneria.Jukebox.Tests
{
    public class MusicServiceTests : TestEnvironment
    {
        private readonly MusicService _music;
        private readonly List<PlaylistItemsAddedEventArgs> _added = new List<PlaylistItemsAddedEventArgs>();
        private readonly List<PlaylistItemRemovedEventArgs> _removed = new List<PlaylistItemRemovedEventArgs>();

        public MusicServiceTests()
        {
            var database = new DatabaseService();
            database.AddTracks(Library.Tracks).Wait();
            _music = new MusicService(database, null);
            _music.PlaylistItemsAdded += (sender, args) => _added.Add(args);
            _music.PlaylistItemRemoved += (sender, args) => _removed.Add(args);
        }

        [Fact]
        public async Task AddRemoveAndClearRaiseTheirEvents()
        {
            var items = new List<PlaylistItem> { PlaylistItem.FromTrack(Library.Alpha, Playlists.Queue), PlaylistItem.FromTrack(Library.Alpha, Playlists.Favorites) };
            await _music.AddToPlaylist(items);
            // Assert.Same shows that one event carries the very list passed in, rather than one
            // event per item.
            Assert.Same(items, Assert.Single(_added).PlaylistItems);

            // The item handed in has no Id: the stored one of that playlist and path goes.
            await _music.RemoveFromPlaylist(PlaylistItem.FromTrack(Library.Alpha, Playlists.Favorites));
            var removed = Assert.Single(_removed);
            Assert.Equal(Playlists.Favorites, removed.PlaylistName);
            Assert.NotNull(removed.PlaylistItem.Id);
            Assert.Equal(Library.Alpha.FilePath, removed.PlaylistItem.FilePath);
            Assert.Equal(0, await _music.GetPlaylistItemCount(Playlists.Favorites));
            Assert.Equal(1, await _music.GetPlaylistItemCount(Playlists.Queue));

            await _music.ClearPlaylistItems(Playlists.Queue);
            // Index 1 is used because the single removal above sits at index 0; the clear adds one
            // event flagged AllItemsRemoved.
            Assert.True(_removed[1].AllItemsRemoved);
            Assert.Equal(Playlists.Queue, _removed[1].PlaylistName);
            Assert.Equal(0, await _music.GetPlaylistItemCount(Playlists.Queue));
        }

        [Fact]
        public async Task RemoveTopPlaylistItemRemovesTheOldestQueueItem()
        {
            await _music.AddToPlaylist(PlaylistItem.FromTrack(Library.Gamma, Playlists.Queue));
            await _music.AddToPlaylist(PlaylistItem.FromTrack(Library.Delta, Playlists.Queue));

            await _music.RemoveTopPlaylistItem();

            // Gamma was added first, so it is the one removed, and Delta becomes the top.
            Assert.Equal(Library.Gamma.FilePath, Assert.Single(_removed).PlaylistItem.FilePath);
            Assert.Equal(Library.Delta.FilePath, (await _music.GetTopQueueItem()).FilePath);
        }

        [Fact]
        public async Task ImportCountsNewExistingAndFailedEntriesAndAddsTheNewOnes()
        {
            await _music.AddToPlaylist(PlaylistItem.FromTrack(Library.Alpha, Playlists.Favorites));
            // Five lines give only three counted entries, because the #EXTM3U header and the empty
            // line are skipped. The relative Alpha line matches the favorite already stored, the
            // absolute Gamma path is new, and missing.wav fails.
            var file = new MemoryFile { Lines = { "#EXTM3U", "", "Album One/01 Alpha.wav", "/music/Band A/Album Two/01 Gamma.wav", "missing.wav" } };
            var progress = new List<double>();

            var result = await _music.ImportPlaylistItems(Playlists.Favorites, file, (value, text) => progress.Add(value));

            // The tuple reads (new, existing, failed), here (1, 1, 1).
            Assert.Equal((1, 1, 1), (result.Item1, result.Item2, result.Item3));
            // _added[0] is the setup add, so _added[1] is the import, and it holds only the new
            // Gamma item.
            Assert.Equal(Library.Gamma.FilePath, Assert.Single(_added[1].PlaylistItems).FilePath);
            Assert.Equal(2, await _music.GetPlaylistItemCount(Playlists.Favorites));
            Assert.Equal(1.0, progress.Last());
        }

        [Fact]
        public async Task ExportWritesPathsRelativeToTheFileFolderAndCanTakeOneGenre()
        {
            var outside = new Track { Genre = "Rock", Artist = "Band C", Album = "Elsewhere", Title = "Zeta", FilePath = "/other/Zeta.wav" };
            // The track goes in through a second DatabaseService instance; the export count of 3
            // shows _music sees it, so both reach the same store.
            await new DatabaseService().AddTrack(outside);
            await _music.AddToPlaylist(new[] { Library.Alpha, Library.Delta, outside }.Select(x => PlaylistItem.FromTrack(x, Playlists.Favorites)).ToList());

            var all = new MemoryFile();
            Assert.Equal(3, (await _music.ExportPlaylistItems(Playlists.Favorites, null, all, (value, text) => { })).Item1);
            // With the default MemoryFile folder, library paths come out relative, while Zeta,
            // which lies outside that folder, keeps its absolute path.
            Assert.Equal(new[] { "/other/Zeta.wav", "Band A/Album One/01 Alpha.wav", "Band B/Blue/01 Delta.wav" }, all.Text.Split('\n').OrderBy(x => x));

            var jazz = new MemoryFile { FolderPath = "/music/Band B/" };
            await _music.ExportPlaylistItems(Playlists.Favorites, "Jazz", jazz, (value, text) => { });
            // With the folder set to Band B, only the Jazz track Delta is written, relative to
            // that folder and with no line break after it.
            Assert.Equal("Blue/01 Delta.wav", jazz.Text);
        }
    }
}
