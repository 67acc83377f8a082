/*
 * Drives the settings screen of the running app. It covers updating the cache with its progress
 * bar, clearing the cache after a confirmation, showing the cache counts, choosing a theme that
 * survives a restart, and rating the app. The constructor only writes the library, and each test
 * starts the app itself.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using Velneria.Jukebox.Models;
using Velneria.Lib.XF;
using Xamarin.Forms;
using Xunit;

namespace Velneria.Jukebox.Tests
{
    public class SettingsTests : AppTestEnvironment
    {
        public SettingsTests()
        {
            WriteLibrary();
        }

        [Fact]
        public async Task UpdatingTheCacheShowsProgressThenReloadsTheGenresAndReadiesThePlayer()
        {
            await StartWithCache();
            // A sixth track in a new genre, so the update must find it and add Folk to the
            // browser.
            WriteTrack(Path.Combine(MusicFolder, "Band C", "Folk.wav"), new Track { Genre = "Folk", Artist = "Band C", Album = "Green", Title = "Zeta" });
            Answer("");

            await OnMain(() =>
            {
                Locator.Settings.UpdateCacheCommand.Execute(null);
                // This check runs in the same main-thread call, so the bar must be visible as soon
                // as the update begins.
                Assert.True(Locator.Settings.IsProgressBarVisible);
            });
            await WaitUntil(() => !Locator.Settings.IsProgressBarVisible && Locator.Browser.Genres.Contains("Folk"));
            // Three pieces mean the alert text now appears twice in Output.
            Assert.Equal(3, Output.Split("Alert: Cache updated").Length);
            // 6 / 6 is the five library tracks plus the new Folk track, with the progress at 1.0.
            Assert.Equal((1.0, "6 / 6"), (Locator.Settings.ProgressBarProgress, Locator.Settings.ProgressBarStatus));
            // The view on tab 5 shows the same values, so the bar on screen follows the view
            // model.
            var progressBarView = ((Grid)((ContentView)Locator.Main.Tabs[5].Content).Content).Children.OfType<ProgressBarView>().Single();
            Assert.Equal((1.0, "6 / 6"), (progressBarView.Progress, progressBarView.Status));
            Assert.True(Locator.Player.IsPlayPauseButtonEnabled);
            Assert.Equal(6, await Music.GetTrackCount());
        }

        [Fact]
        public async Task TheCacheIsClearedOnlyAfterAYes()
        {
            await StartWithCache();

            Answer("n");
            await OnMain(() => Locator.Settings.ClearCacheCommand.Execute(null));
            await WaitUntil(() => Output.Contains("Alert: Clear cache"));
            Assert.Equal(5, await Music.GetTrackCount());

            Answer("y");
            await OnMain(() => Locator.Settings.ClearCacheCommand.Execute(null));
            // Once the tracks are gone, the genres list shrinks to a single entry.
            await WaitUntil(() => Locator.Browser.Genres.Count == 1);
            Assert.Equal(0, await Music.GetTrackCount());
        }

        [Fact]
        public async Task CacheInfoShowsTheCounts()
        {
            await StartWithCache();
            await AddTo(Playlists.Favorites, Library.Alpha);
            Answer("");

            await OnMain(() => Locator.Settings.ShowCacheInfoCommand.Execute(null));

            await WaitUntil(() => Output.Contains("Alert: Cache info"));
            // 5 tracks over three albums (Album One, Album Two and Blue), plus the one favorite
            // added above.
            Assert.Contains("Tracks: 5\nAlbums: 3\nFavorites: 1\nCache file size: ", Output);
            Assert.Matches(@"Cache file size: 0\.\d+ MB", Output);
        }

        [Fact]
        public async Task TheChosenThemeIsAppliedKeptAndAppliedAgainAtTheNextStart()
        {
            await StartWithCache();
            // These are the radio buttons in the first child of the settings tab; index 2 is the
            // dark theme, as the checks below show.
            var themes = ((StackLayout)((Grid)((ContentView)Locator.Main.Tabs[5].Content).Content).Children[0]).Children.OfType<RadioButton>().ToList();

            await OnMain(() => themes[2].IsChecked = true);

            Assert.Equal((false, false, true), (Locator.Settings.IsThemeSystemSelected, Locator.Settings.IsThemeLightSelected, Locator.Settings.IsThemeDarkSelected));
            Assert.Equal(OSAppTheme.Dark, App.UserAppTheme);
            Assert.Equal(AppCompatDelegate.ModeNightYes, AppCompatDelegate.DefaultNightMode);

            // Night mode is reset to follow the system, so the restart has to set dark mode again
            // from the stored choice.
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightFollowSystem;
            await Start();

            Assert.Equal(OSAppTheme.Dark, App.UserAppTheme);
            Assert.Equal(AppCompatDelegate.ModeNightYes, AppCompatDelegate.DefaultNightMode);
            Assert.True(Locator.Settings.IsThemeDarkSelected);
        }

        [Fact]
        public async Task RatingTheAppOpensTheStoresReviewPage()
        {
            await StartWithCache();

            await OnMain(() => Locator.Settings.RateAppCommand.Execute(null));

            Assert.Contains("Store: review page opened", Output);
        }
    }
}
