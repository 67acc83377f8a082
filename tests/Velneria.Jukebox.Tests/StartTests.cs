/*
 * Starts the app on a freshly written library and checks what a first start and a later start each
 * show.
 */
using System.Linq;
using System.Threading.Tasks;
using Velneria.Jukebox.Models;
using Velneria.Lib.XF.Services;
using Xunit;

namespace Velneria.Jukebox.Tests
{
    public class StartTests : AppTestEnvironment
    {
        [Fact]
        public async Task AFirstStartOnAnEmptyCacheOpensTheSettingsAndFillsTheCache()
        {
            WriteLibrary();

            await StartWithCache();

            // On an empty cache, the start opens tab 5 and asks to update the cache; after that,
            // the five tracks are read with their tags.
            Assert.Same(Locator.Main.Tabs[5], ((Xamarin.Forms.TabbedPage)App.MainPage).CurrentPage);
            Assert.Contains("Alert: Update cache", Output);
            Assert.Equal(5, await Music.GetTrackCount());
            var alpha = (await Music.GetTracks("Band A", "Album One")).First();
            // Alpha's tags come through as Rock, year 2001 and track 1, with the file path it was
            // written to.
            Assert.Equal(("Rock", "Alpha", 2001u, 1u, PathOf(Library.Alpha)), (alpha.Genre, alpha.Title, alpha.Year, alpha.TrackNumber, alpha.FilePath));
            Assert.Equal(new[] { "All", "Jazz", "Rock" }, Locator.Browser.Genres.OrderBy(x => x));
        }

        [Fact]
        public async Task ALaterStartShowsTheTopQueueItemInThePlayer()
        {
            WriteLibrary();
            await StartWithCache();
            await AddTo(Playlists.Queue, Library.Alpha);
            // Every 30th start asks for a store review.
            Assert.DoesNotContain("Store: review requested", Output);
            // The first start above did not ask for a review; with the counter set to 29, the next
            // start is due to ask.
            new SettingsService().SetValue("ApplicationStartCounter", 29);

            await Start();

            await WaitUntil(() => Locator.Player.TrackInfo != null);
            Assert.Equal(("Band A", "Album One", "Alpha"), (Locator.Player.TrackInfo.Artist, Locator.Player.TrackInfo.Album, Locator.Player.TrackInfo.CurrentTitle));
            Assert.NotNull(Locator.Player.AlbumArt1 ?? Locator.Player.AlbumArt2);
            // The later start stays on tab 0 and shows the queue's top track.
            Assert.Same(Locator.Main.Tabs[0], ((Xamarin.Forms.TabbedPage)App.MainPage).CurrentPage);
            await WaitUntil(() => Output.Contains("Store: review requested"));
        }
    }
}
