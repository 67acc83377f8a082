/*
 * Checks the queue screen of the started app. Items keep the order they were added in, with
 * positions numbered from 1, and removing the top renumbers the rest. A file import reports its
 * counts, and the queue is cleared only after a yes. The constructor writes the library and starts
 * the app, blocking on Wait because a constructor cannot await.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velneria.Jukebox.Models;
using Xunit;

namespace Velneria.Jukebox.Tests
{
    public class QueueTests : AppTestEnvironment
    {
        public QueueTests()
        {
            WriteLibrary();
            StartWithCache().Wait();
        }

        [Fact]
        public async Task TheQueueKeepsInsertionOrderWithPositionsAsItemsComeAndGo()
        {
            await AddTo(Playlists.Queue, Library.Delta, Library.Alpha, Library.Beta);
            var queue = Locator.Queue;
            Assert.Equal(new[] { ("Delta", 1), ("Alpha", 2), ("Beta", 3) }, queue.QueueItems.Select(x => (x.Title, x.Position)));

            await OnMain(async () => await Music.RemoveTopPlaylistItem());

            // Delta went in first, so it goes, and the rest move up to 1 and 2 at once. Reloading
            // with UpdateTracks gives the same list, so the in-place change matches the store.
            Assert.Equal(new[] { ("Alpha", 1), ("Beta", 2) }, queue.QueueItems.Select(x => (x.Title, x.Position)));
            await OnMain(() => queue.UpdateTracks());
            Assert.Equal(new[] { ("Alpha", 1), ("Beta", 2) }, queue.QueueItems.Select(x => (x.Title, x.Position)));
        }

        [Fact]
        public async Task ImportingAQueueFileShowsTheCountsAndClearingTakesAYes()
        {
            await AddTo(Playlists.Queue, Library.Alpha);
            var file = Path.Combine(MusicFolder, "queue.m3u");
            // The header and the blank line are skipped. Alpha is already queued (existing), Delta
            // and Epsilon are new, and the missing file fails, which gives 2, 1 and 1.
            File.WriteAllLines(file, new[] { "#EXTM3U", "Band A/Album One/01 Alpha.wav", "Band B/Blue/01 Delta.wav", "", "Band B/Blue/02 Epsilon.wav", "Band C/missing.wav" });
            Answer(file, "");

            await OnMain(() => Locator.Queue.ImportQueueCommand.Execute(null));

            // The test also waits for the progress bar to go, so the list is read only after the
            // import has ended.
            await WaitUntil(() => Output.Contains("Alert: Queue imported") && !Locator.Queue.IsProgressBarVisible);
            Assert.Contains("New: 2\nExisting: 1\nFailed: 1", Output);
            Assert.Equal(new[] { "Alpha", "Delta", "Epsilon" }, Locator.Queue.QueueItems.Select(x => x.Title));

            Answer("n");
            await OnMain(() => Locator.Queue.ClearQueueCommand.Execute(null));
            await WaitUntil(() => Output.Contains("Alert: Clear queue"));
            // A no leaves all three items in place.
            Assert.Equal(3, Locator.Queue.QueueItems.Count);
            Answer("y");
            await OnMain(() => Locator.Queue.ClearQueueCommand.Execute(null));
            await WaitUntil(() => Locator.Queue.QueueItems.Count == 0);
            Assert.Equal(0, await Music.GetPlaylistItemCount(Playlists.Queue));
        }
    }
}
