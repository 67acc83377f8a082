/*
 * Tests of the album browser, run against an app that was started on a freshly written music
 * folder and has filled its cache from it. Each test sets the browser's selections or runs its
 * commands on the main thread through OnMain. It then polls with WaitUntil for the lists and flags
 * that the browser fills in later work. Going by the assertions, Band A has Album One and Album
 * Two, Band B has Blue, and the albums run from Album One first to Blue last.
 */
using System.Linq;
using System.Threading.Tasks;
using Velneria.Jukebox.Models;
using Xunit;

namespace Velneria.Jukebox.Tests
{
    public class BrowserTests : AppTestEnvironment
    {
        public BrowserTests()
        {
            // The files must exist before the start, because StartWithCache waits for the cache to
            // be filled from them. Wait blocks here because a constructor cannot await.
            WriteLibrary();
            StartWithCache().Wait();
        }

        [Fact]
        public async Task GenreArtistAndAlbumPickersLeadToTheAlbumWithItsInfoArtAndFlaggedTracks()
        {
            // Beta becomes a favorite and only Alpha is queued, so the two tracks show opposite
            // flags in the last assertion: Alpha is neither a favorite nor outside the queue, and
            // Beta is both.
            await AddTo(Playlists.Favorites, Library.Beta);
            await AddTo(Playlists.Queue, Library.Alpha);
            var browser = Locator.Browser;

            await OnMain(() => browser.SelectedGenre = "Jazz");
            await WaitUntil(() => browser.Artists.SequenceEqual(new[] { "Band B" }));
            await OnMain(() => browser.SelectedGenre = "All");
            // OrderBy is needed because the test does not rely on the order in which the browser
            // lists the artists.
            await WaitUntil(() => browser.Artists.OrderBy(x => x).SequenceEqual(new[] { "Band A", "Band B" }));
            await OnMain(() => browser.SelectedArtist = "Band A");
            await WaitUntil(() => browser.Albums.SequenceEqual(new[] { "Album One", "Album Two" }));
            await OnMain(() => browser.SelectedAlbum = "Album One");

            await WaitUntil(() => browser.Tracks.Count == 2);
            Assert.Equal(("Band A", "Album One", 2001u), (browser.AlbumInfo.Artist, browser.AlbumInfo.Album, browser.AlbumInfo.Year));
            // WriteLibrary gives only Alpha a picture, and Alpha is on Album One, so this album
            // has art.
            Assert.NotNull(browser.AlbumInfo.AlbumArt);
            Assert.Equal(new[] { ("Alpha", false, false), ("Beta", true, true) }, browser.Tracks.Select(x => (x.Title, x.IsTrackFavorite, x.IsTrackNotInQueue)));
        }

        [Fact]
        public async Task NextAndPreviousAlbumWrapRound()
        {
            var browser = Locator.Browser;
            await OnMain(() => browser.LoadAlbum("Band B", "Blue"));
            // No polling follows LoadAlbum, because its work is done when OnMain's task ends. The
            // commands below only start work, so their results are waited for.
            Assert.Null(browser.AlbumInfo.Year);

            await OnMain(() => browser.GoToNextAlbumCommand.Execute(null));
            // Next from Blue, the last album, wraps to Album One, the first; previous then wraps
            // back to Blue.
            await WaitUntil(() => browser.AlbumInfo.Album == "Album One");

            await OnMain(() => browser.GoToPreviousAlbumCommand.Execute(null));
            await WaitUntil(() => browser.AlbumInfo.Album == "Blue");
            Assert.Equal(new[] { "Delta", "Epsilon" }, browser.Tracks.Select(x => x.Title));
        }

        [Theory]
        [InlineData(true, "Album One")]
        [InlineData(false, "Blue")]
        public async Task BeforeAnAlbumIsShownNextGoesToTheFirstAlbumAndPreviousToTheLast(bool next, string album)
        {
            var browser = Locator.Browser;

            await OnMain(() => (next ? browser.GoToNextAlbumCommand : browser.GoToPreviousAlbumCommand).Execute(null));

            // The ?. allows for AlbumInfo still being null while the command's work runs, since no
            // album was shown before it.
            await WaitUntil(() => browser.AlbumInfo?.Album == album);
        }

        [Fact]
        public async Task NextAndPreviousAlbumKeepTheShownAlbumOnceTheCacheIsCleared()
        {
            var browser = Locator.Browser;
            await OnMain(() => browser.LoadAlbum("Band B", "Blue"));
            // The y takes the accept button of the alert that the clear-cache command raises.
            // Genres dropping to one entry shows that the cache is empty, since StartWithCache
            // waited for more than one.
            Answer("y");
            await OnMain(() => Locator.Settings.ClearCacheCommand.Execute(null));
            await WaitUntil(() => browser.Genres.Count == 1);

            await OnMain(() => browser.GoToNextAlbumCommand.Execute(null));
            await OnMain(() => browser.GoToPreviousAlbumCommand.Execute(null));

            // With no albums left, next and previous have nothing to move to, so Blue stays shown.
            // The assertion runs on the main thread so that it reads the browser's state where the
            // commands changed it.
            await OnMain(() => Assert.Equal("Blue", browser.AlbumInfo.Album));
        }

        [Fact]
        public async Task AddingTheAlbumQueuesItsUnqueuedTracksAndATracksButtonsSetItsFlags()
        {
            await AddTo(Playlists.Queue, Library.Beta);
            var browser = Locator.Browser;
            await OnMain(() => browser.LoadAlbum("Band A", "Album One"));

            await OnMain(() => browser.AddAlbumToPlaylistCommand.Execute(null));

            await WaitUntil(() => browser.Tracks.All(x => !x.IsTrackNotInQueue));
            // Beta was queued first and only the unqueued Alpha was added, so Beta appears once
            // and ahead of Alpha.
            Assert.Equal(new[] { "Beta", "Alpha" }, (await Music.GetPlaylistItems(Playlists.Queue, PlaylistOrder.DateInserted)).Select(x => x.Title));

            await OnMain(() => browser.Tracks[0].ToggleTrackFavoriteCommand.Execute(null));
            await WaitUntil(() => browser.Tracks[0].IsTrackFavorite);
            await OnMain(() => browser.Tracks[0].ToggleTrackFavoriteCommand.Execute(null));
            await WaitUntil(() => !browser.Tracks[0].IsTrackFavorite);
            // The next line checks the flag without polling, so Beta's IsTrackNotInQueue must
            // already be true when the awaited clear ends.
            await OnMain(async () => await Music.ClearPlaylistItems(Playlists.Queue));
            Assert.True(browser.Tracks[1].IsTrackNotInQueue);
            await OnMain(() => browser.Tracks[1].AddTrackToQueueCommand.Execute(null));
            await WaitUntil(() => !browser.Tracks[1].IsTrackNotInQueue);
        }
    }
}
