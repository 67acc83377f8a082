/*
 * Checks how PlayModeService picks the next item for each play mode from the queue's top item,
 * using the shuffle list kept in the Shuffle playlist. QueueOnly makes one track the whole queue.
 * NextTitle asks for the next item given the queue count and checks that the item is meant for the
 * queue. ShuffleIds reads the shuffle list's ids in insertion order, so a rebuilt list shows up as
 * new ids.
 */
using System.Linq;
using System.Threading.Tasks;
using Velneria.Jukebox.Models;
using Velneria.Jukebox.Services;
using Velneria.Lib.XF.Services;
using Xunit;

namespace Velneria.Jukebox.Tests
{
    public class PlayModeServiceTests : TestEnvironment
    {
        private readonly MusicService _music;
        private readonly PlayModeService _playMode;

        public PlayModeServiceTests()
        {
            var database = new DatabaseService();
            database.AddTracks(Library.Tracks).Wait();
            _music = new MusicService(database, null);
            _playMode = new PlayModeService(_music, new SettingsService());
        }

        private async Task QueueOnly(Track track)
        {
            await _music.ClearPlaylistItems(Playlists.Queue);
            await _music.AddToPlaylist(PlaylistItem.FromTrack(track, Playlists.Queue));
        }

        private async Task<string> NextTitle(PlayMode playMode)
        {
            var item = await _playMode.GetNextPlaylistItem(await _music.GetPlaylistItemCount(Playlists.Queue), playMode);
            Assert.Equal(Playlists.Queue, item.PlaylistName);
            return item.Title;
        }

        private async Task<long?[]> ShuffleIds() => (await _music.GetPlaylistItems(Playlists.Shuffle, PlaylistOrder.DateInserted)).Select(x => x.Id).ToArray();

        [Fact]
        public async Task NoShuffleTakesTheNextTrackOfTheAlbumThenTheNextAlbumAndWrapsRound()
        {
            await QueueOnly(Library.Alpha);
            // Alpha goes to Beta on the same album, Beta (the last of Album One) goes to Gamma on
            // Album Two, and Epsilon (the last in the library) wraps to Alpha.
            Assert.Equal("Beta", await NextTitle(PlayMode.NoShuffle));
            await QueueOnly(Library.Beta);
            Assert.Equal("Gamma", await NextTitle(PlayMode.NoShuffle));
            await QueueOnly(Library.Epsilon);
            Assert.Equal("Alpha", await NextTitle(PlayMode.NoShuffle));
        }

        [Fact]
        public async Task AnEmptyQueueShufflesAllAndTheListIsDealtFromItsSecondItemRoundAndOnAfterARestart()
        {
            // With the queue empty, even NoShuffle shuffles the whole library, and the first title
            // dealt is the list's second item, shuffled[1].
            var first = await NextTitle(PlayMode.NoShuffle);

            var shuffled = (await _music.GetPlaylistItems(Playlists.Shuffle, PlaylistOrder.DateInserted)).Select(x => x.Title).ToList();
            Assert.Equal(Library.Tracks.Select(x => x.Title).OrderBy(x => x), shuffled.OrderBy(x => x));
            Assert.Equal(shuffled[1], first);
            // i runs from 2 to 5, so the titles are shuffled[2], [3], [4] and then shuffled[0];
            // after the last item, dealing wraps to the start.
            for (var i = 2; i < 6; i++)
            {
                Assert.Equal(shuffled[i % 5], await NextTitle(PlayMode.ShuffleAll));
            }

            // The mode, its list and the position are kept, so a new start goes on dealing.
            var restarted = new PlayModeService(_music, new SettingsService());
            // The last title dealt was shuffled[0], so shuffled[1] is next in turn, and a fresh
            // service given a queue count of zero returns it.
            Assert.Equal(shuffled[1], (await restarted.GetNextPlaylistItem(0, PlayMode.ShuffleAll)).Title);
        }

        [Fact]
        public async Task ShuffleGenreIsRebuiltWhenTheTopItemsGenreChangesButTheGenreFavoritesAreNot()
        {
            await QueueOnly(Library.Alpha);
            await NextTitle(PlayMode.ShuffleGenre);
            var rockIds = await ShuffleIds();
            // Alpha is Rock, and the three Rock tracks fill the list.
            Assert.Equal(3, rockIds.Length);

            await QueueOnly(Library.Gamma);
            await NextTitle(PlayMode.ShuffleGenre);
            // Gamma is also Rock, so the same ids come back: the list was kept, not rebuilt.
            Assert.Equal(rockIds, await ShuffleIds());

            await QueueOnly(Library.Delta);
            // Delta is Jazz, so the list is rebuilt from the two Jazz tracks.
            Assert.Contains(await NextTitle(PlayMode.ShuffleGenre), new[] { "Delta", "Epsilon" });

            await _music.AddToPlaylist(new[] { Library.Alpha, Library.Delta }.Select(x => PlaylistItem.FromTrack(x, Playlists.Favorites)).ToList());
            // Delta is the only Jazz favorite. It still comes after Alpha, a Rock track, becomes
            // the top, so the genre-favorites list is not rebuilt.
            Assert.Equal("Delta", await NextTitle(PlayMode.ShuffleGenrePlaylist));
            await QueueOnly(Library.Alpha);
            Assert.Equal("Delta", await NextTitle(PlayMode.ShuffleGenrePlaylist));
        }
    }
}
