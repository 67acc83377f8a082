/*
 * Runs a search in the started app, then checks the tracks found and the favorite and queue
 * buttons on one result row.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Velneria.Jukebox.Tests
{
    public class SearchTests : AppTestEnvironment
    {
        [Fact]
        public async Task ASearchListsTheMatchingTracksAndTheirButtonsSetTheirFlags()
        {
            WriteLibrary();
            await StartWithCache();
            var search = Locator.Search;

            await OnMain(() => search.SearchText = "alb");
            await OnMain(() => search.SearchTracksCommand.Execute(null));
            // "alb" matches the two album names of Band A, so three tracks are found.
            await WaitUntil(() => search.Tracks.Count == 3);
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, search.Tracks.Select(x => x.Title).OrderBy(x => x));

            // An empty text leaves the results.
            await OnMain(() => search.SearchText = "");
            await OnMain(() => search.SearchTextEnteredCommand.Execute(null));
            Assert.Equal(3, search.Tracks.Count);

            var track = search.Tracks[0];
            await OnMain(() => track.ToggleTrackFavoriteCommand.Execute(null));
            await OnMain(() => track.AddTrackToQueueCommand.Execute(null));
            // Both commands finish later, so the two flags are awaited together.
            await WaitUntil(() => track.IsTrackFavorite && !track.IsTrackNotInQueue);
        }
    }
}
