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
            WriteLibrary();
            StartWithCache().Wait();
        }

        [Fact]
        public async Task GenreArtistAndAlbumPickersLeadToTheAlbumWithItsInfoArtAndFlaggedTracks()
        {
            await Music.AddToPlaylist(PlaylistItem.FromTrack(await Music.GetTrack("02 Beta.wav"), Playlists.Favorites));
            await Music.AddToPlaylist(PlaylistItem.FromTrack(await Music.GetTrack("01 Alpha.wav"), Playlists.Queue));
            var browser = Locator.Browser;

            browser.SelectedGenre = "Jazz";
            await WaitUntil(() => browser.Artists.SequenceEqual(new[] { "Band B" }));
            browser.SelectedGenre = "All";
            await WaitUntil(() => browser.Artists.OrderBy(x => x).SequenceEqual(new[] { "Band A", "Band B" }));
            browser.SelectedArtist = "Band A";
            await WaitUntil(() => browser.Albums.SequenceEqual(new[] { "Album One", "Album Two" }));
            browser.SelectedAlbum = "Album One";

            await WaitUntil(() => browser.Tracks.Count == 2);
            Assert.Equal(("Band A", "Album One", 2001u), (browser.AlbumInfo.Artist, browser.AlbumInfo.Album, browser.AlbumInfo.Year));
            Assert.NotNull(browser.AlbumInfo.AlbumArt);
            Assert.Equal(new[] { ("Alpha", false, false), ("Beta", true, true) }, browser.Tracks.Select(x => (x.Title, x.IsTrackFavorite, x.IsTrackNotInQueue)));
        }

        [Fact]
        public async Task NextAndPreviousAlbumWrapRound()
        {
            var browser = Locator.Browser;
            await browser.LoadAlbum("Band B", "Blue");
            Assert.Null(browser.AlbumInfo.Year);

            browser.GoToNextAlbumCommand.Execute(null);
            await WaitUntil(() => browser.AlbumInfo.Album == "Album One");

            browser.GoToPreviousAlbumCommand.Execute(null);
            await WaitUntil(() => browser.AlbumInfo.Album == "Blue");
            Assert.Equal(new[] { "Delta", "Epsilon" }, browser.Tracks.Select(x => x.Title));
        }

        [Fact]
        public async Task AddingTheAlbumQueuesItsUnqueuedTracksAndATracksButtonsSetItsFlags()
        {
            await Music.AddToPlaylist(PlaylistItem.FromTrack(await Music.GetTrack("02 Beta.wav"), Playlists.Queue));
            var browser = Locator.Browser;
            await browser.LoadAlbum("Band A", "Album One");

            browser.AddAlbumToPlaylistCommand.Execute(null);

            await WaitUntil(() => browser.Tracks.All(x => !x.IsTrackNotInQueue));
            Assert.Equal(new[] { "Beta", "Alpha" }, (await Music.GetPlaylistItems(Playlists.Queue, PlaylistOrder.DateInserted)).Select(x => x.Title));

            browser.Tracks[0].ToggleTrackFavoriteCommand.Execute(null);
            await WaitUntil(() => browser.Tracks[0].IsTrackFavorite);
            browser.Tracks[0].ToggleTrackFavoriteCommand.Execute(null);
            await WaitUntil(() => !browser.Tracks[0].IsTrackFavorite);
            await Music.ClearPlaylistItems(Playlists.Queue);
            Assert.True(browser.Tracks[1].IsTrackNotInQueue);
            browser.Tracks[1].AddTrackToQueueCommand.Execute(null);
            await WaitUntil(() => !browser.Tracks[1].IsTrackNotInQueue);
        }
    }
}
