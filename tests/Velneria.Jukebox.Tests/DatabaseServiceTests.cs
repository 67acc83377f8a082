/*
 * Tests the track store directly against the sample library. They check which tracks a search text
 * finds, how many it returns, and how a lookup by artist and album reports the playlists that hold
 * each track. Each test first loads the library into a fresh DatabaseService.
 */
using System.Linq;
using System.Threading.Tasks;
using Velneria.Jukebox.Models;
using Velneria.Jukebox.Services;
using Xunit;

namespace Velneria.Jukebox.Tests
{
    public class DatabaseServiceTests : TestEnvironment
    {
        private readonly DatabaseService _database;

        public DatabaseServiceTests()
        {
            _database = new DatabaseService();
        }

        [Fact]
        public async Task SearchMatchesTheStartOfArtistAlbumOrTitleUpToTheLimit()
        {
            await _database.AddTracks(Library.Tracks);

            // "alb" hits Alpha, Beta and Gamma through their album names, and "blu" hits Delta and
            // Epsilon through the album Blue. The titles are sorted here, so the store's own order
            // is not what is checked.
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, (await _database.GetPlaylistTracksBySearchText("alb", 20)).Select(x => x.Title).OrderBy(x => x));
            Assert.Equal(new[] { "Delta", "Epsilon" }, (await _database.GetPlaylistTracksBySearchText("blu", 20)).Select(x => x.Title).OrderBy(x => x));
            Assert.Equal("Gamma", Assert.Single(await _database.GetPlaylistTracksBySearchText("gam", 20)).Title);
            // "lpha" lies inside the title Alpha but not at the start of any field, so nothing
            // matches.
            Assert.Empty(await _database.GetPlaylistTracksBySearchText("lpha", 20));
            Assert.Equal(2, (await _database.GetPlaylistTracksBySearchText("alb", 2)).Count);
        }

        [Fact]
        public async Task EachTrackComesOnceWithTheNamesOfThePlaylistsHoldingIt()
        {
            await _database.AddTracks(Library.Tracks);
            await _database.AddPlaylistItems(new[] { Playlists.Queue, Playlists.Favorites }.Select(x => PlaylistItem.FromTrack(Library.Alpha, x)).ToList());

            var tracks = await _database.GetPlaylistTracksByArtistAndAlbum("Band A", "Album One");

            Assert.Equal(new[] { "Alpha", "Beta" }, tracks.Select(x => x.Title));
            // Alpha sits in two playlists yet appears once, with both names on it. The names are
            // sorted first, so their stored order does not matter.
            Assert.Equal(new[] { Playlists.Favorites, Playlists.Queue }, tracks[0].PlaylistNames.OrderBy(x => x));
            Assert.Empty(tracks[1].PlaylistNames);
        }
    }
}
