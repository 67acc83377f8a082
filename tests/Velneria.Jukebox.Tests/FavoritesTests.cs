/*
 * Drives the Favorites screen of the running app: the list stays sorted, a row can be removed, a
 * file can be imported and the list cleared, and favorites are exported through the genre dialog.
 * The constructor writes the sample library and starts the app, blocking on Wait because a
 * constructor cannot await. Commands are run through OnMain, and their effects are awaited with
 * WaitUntil because they finish later.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Velneria.Jukebox.Models;
using Velneria.Jukebox.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace Velneria.Jukebox.Tests
{
    public class FavoritesTests : AppTestEnvironment
    {
        public FavoritesTests()
        {
            WriteLibrary();
            StartWithCache().Wait();
        }

        [Fact]
        public async Task FavoritesStaySortedByArtistAlbumAndTitleAndOneCanBeRemoved()
        {
            await AddTo(Playlists.Favorites, Library.Delta, Library.Gamma, Library.Alpha);
            var favorites = Locator.Favorites;
            // The tracks were added as Delta, Gamma, Alpha but show by artist, album and title, so
            // Band A's two albums come before Band B's.
            Assert.Equal(new[] { "Alpha", "Gamma", "Delta" }, favorites.Tracks.Select(x => x.Title));

            // Index 1 is Gamma. The removal finishes asynchronously, so the test waits for the
            // count, then reloads from the store to see that the removal stuck.
            await OnMain(() => favorites.Tracks[1].RemoveTrackFromFavoritesCommand.Execute(null));

            await WaitUntil(() => favorites.Tracks.Count == 2);
            await OnMain(() => favorites.UpdateTracks());
            Assert.Equal(new[] { "Alpha", "Delta" }, favorites.Tracks.Select(x => x.Title));
        }

        [Fact]
        public async Task ImportingAFileAddsItsTracksAndClearingTakesAYes()
        {
            var file = Path.Combine(Root, "favorites.m3u");
            // One line is Beta's full path and the other is only the tail of Delta's path; the
            // New: 2 count shows both were taken.
            File.WriteAllLines(file, new[] { PathOf(Library.Beta), "Blue/01 Delta.wav" });
            // The replies go in prompt order: the file to open, then an empty reply for the alert
            // that follows.
            Answer(file, "");

            await OnMain(() => Locator.Favorites.ImportPlaylistCommand.Execute(null));

            await WaitUntil(() => Output.Contains("Alert: Favorites imported"));
            Assert.Contains("New: 2\nExisting: 0\nFailed: 0", Output);
            Assert.Equal(new[] { "Beta", "Delta" }, Locator.Favorites.Tracks.Select(x => x.Title));

            Answer("y");
            await OnMain(() => Locator.Favorites.ClearPlaylistCommand.Execute(null));
            await WaitUntil(() => Locator.Favorites.Tracks.Count == 0);
        }

        [Fact]
        public async Task ExportWritesAllFavoritesOrOneGenreThroughTheDialog()
        {
            await AddTo(Playlists.Favorites, Library.Delta, Library.Alpha);
            var all = Path.Combine(MusicFolder, "all.m3u");
            var jazz = Path.Combine(MusicFolder, "jazz.m3u");

            await Export("All", all);
            Assert.Contains("(jukebox-one-favorites.m3u)", Output);
            // All paths lie under the music folder, so they are written relative to it.
            Assert.Equal(new[] { "Band A/Album One/01 Alpha.wav", "Band B/Blue/01 Delta.wav" }, File.ReadAllText(all).Split('\n').OrderBy(x => x));

            // The jazz file starts with both lines. The single line left after the export shows
            // the file was overwritten, not appended to.
            File.WriteAllText(jazz, File.ReadAllText(all));
            await Export("Jazz", jazz);
            Assert.Contains("(jukebox-one-jazz-favorites.m3u)", Output);
            Assert.Equal("Band B/Blue/01 Delta.wav", File.ReadAllText(jazz));
            // An empty popup stack shows the dialog closed itself after each export.
            Assert.Empty(PopupNavigation.PopupStack);
        }

        /// <summary>
        /// Opens the export dialog, checks its genre list, picks a genre and presses the primary
        /// button. Output is split on the alert text: two pieces mean one export alert so far and
        /// three mean two, so the Jazz call must come after the All call, as in the test above.
        /// </summary>
        private async Task Export(string genre, string path)
        {
            await OnMain(() => Locator.Favorites.ExportPlaylistCommand.Execute(null));
            await WaitUntil(() => PopupNavigation.PopupStack.Count == 1);
            var dialog = (ExportPlaylistDialog)PopupNavigation.PopupStack[0];
            var viewModel = (ExportPlaylistDialogViewModel)dialog.BindingContext;
            Assert.Equal(new[] { "All", "Jazz", "Rock" }, viewModel.Genres);
            viewModel.SelectedGenre = genre;
            Answer(path, "");

            await OnMain(() => dialog.FindByName<Button>("PrimaryButton").SendClicked());

            await WaitUntil(() => Output.Split("Alert: Favorites exported").Length == (genre == "All" ? 2 : 3));
        }
    }
}
