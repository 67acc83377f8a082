/*
 * Runs the player screen of the started app against the media player service. It covers play,
 * pause and resume, skipping ahead and falling back to the play mode, playing on when a track
 * ends, the error path for a bad file, starring a track and opening its album, and cycling play
 * modes that survive a restart. PlayAndWaitFor treats the next button becoming enabled as the sign
 * that the new track is ready.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Velneria.Jukebox.Models;
using Velneria.Jukebox.Services;
using Velneria.Lib.XF.Services;
using Xamarin.Forms;
using Xunit;

namespace Velneria.Jukebox.Tests
{
    public class PlayerTests : AppTestEnvironment
    {
        public PlayerTests()
        {
            WriteLibrary(2);
            StartWithCache().Wait();
        }

        /// <summary>
        /// The player is looked up in the container on every access, so after Start the current
        /// player is the one read.
        /// </summary>
        private IMediaPlayerService MediaPlayer => SimpleIoc.Default.GetInstance<IPlayerService>().Player;

        private async Task PlayAndWaitFor(string title)
        {
            await OnMain(() => Locator.Player.PlayPauseCommand.Execute(null));
            // The title alone could match while the switch is still under way; the check after
            // PlayNext below shows the buttons stay disabled until it ends.
            await WaitUntil(() => Locator.Player.TrackInfo?.CurrentTitle == title && Locator.Player.IsNextButtonEnabled);
        }

        [Fact]
        public async Task PlayStartsTheTopOfTheQueueThenPausesAndResumes()
        {
            await AddTo(Playlists.Queue, Library.Alpha, Library.Beta);
            var player = Locator.Player;

            await PlayAndWaitFor("Alpha");

            Assert.Equal(("Band A", "Album One"), (player.TrackInfo.Artist, player.TrackInfo.Album));
            // The picture may land in either of the two art slots, so the test only asks that one
            // is filled.
            Assert.NotNull(player.AlbumArt1 ?? player.AlbumArt2);
            Assert.Equal((MediaPlaybackState.Playing, Icons.Pause), (MediaPlayer.PlaybackSessionPlaybackState, player.PlayPauseIcon));

            await OnMain(() => player.PlayPauseCommand.Execute(null));
            Assert.Equal((MediaPlaybackState.Paused, Icons.Play), (MediaPlayer.PlaybackSessionPlaybackState, player.PlayPauseIcon));
            var position = MediaPlayer.PlaybackSessionPositionTotalSeconds;
            // The position is unchanged after 200 ms, which shows the pause stopped playback
            // rather than only changing the icon.
            await Task.Delay(200);
            Assert.Equal(position, MediaPlayer.PlaybackSessionPositionTotalSeconds);

            await OnMain(() => player.PlayPauseCommand.Execute(null));
            Assert.Equal((MediaPlaybackState.Playing, Icons.Pause), (MediaPlayer.PlaybackSessionPlaybackState, player.PlayPauseIcon));
            Assert.Equal("Alpha", player.TrackInfo.CurrentTitle);
        }

        [Fact]
        public async Task NextPlaysTheFollowingItemAndThePlayModeWhenTheQueueRunsOut()
        {
            await AddTo(Playlists.Queue, Library.Alpha, Library.Beta);
            var player = Locator.Player;
            await PlayAndWaitFor("Alpha");

            await OnMain(() =>
            {
                player.PlayNextCommand.Execute(null);
                // This check runs inside the same main-thread call, before the switch can finish,
                // and finds all five buttons disabled.
                Assert.False(player.IsPlayPauseButtonEnabled || player.IsNextButtonEnabled || player.IsFavoriteButtonEnabled || player.IsGoToAlbumButtonEnabled || player.IsPlayModeButtonEnabled);
            });
            await WaitUntil(() => player.TrackInfo.CurrentTitle == "Beta" && player.IsPlayModeButtonEnabled);
            // The played item has left the queue, so only Beta stays.
            Assert.Equal(new[] { "Beta" }, Locator.Queue.QueueItems.Select(x => x.Title));

            // The queue runs out: with no shuffle the album goes on to the next one.
            await OnMain(() => player.PlayNextCommand.Execute(null));
            await WaitUntil(() => player.TrackInfo.CurrentTitle == "Gamma" && player.IsNextButtonEnabled);
            Assert.Equal(new[] { "Gamma" }, Locator.Queue.QueueItems.Select(x => x.Title));
            Assert.Equal(MediaPlaybackState.Playing, MediaPlayer.PlaybackSessionPlaybackState);

            // A shuffle mode deals from the list built for the top item, here its album.
            await OnMain(() => player.TogglePlayModeCommand.Execute(null));
            // One press before the loop and three inside it make four, moving from NoShuffle
            // through ShuffleAll, ShuffleGenre and ShuffleArtist to ShuffleAlbum.
            for (var i = 0; i < 3; i++)
            {
                await OnMain(() => player.TogglePlayModeCommand.Execute(null));
            }
            Assert.Equal(Resources.EnumPlayModeShuffleAlbum, player.PlayModeText);
            await OnMain(() => player.PlayNextCommand.Execute(null));
            await WaitUntil(() => player.IsNextButtonEnabled);
            // Gamma is the only track on Album Two, so the album list holds just Gamma, and Gamma
            // plays again.
            Assert.Equal("Gamma", player.TrackInfo.CurrentTitle);
            Assert.Equal(new[] { "Gamma" }, (await Music.GetPlaylistItems(Playlists.Shuffle, PlaylistOrder.DateInserted)).Select(x => x.Title));
        }

        [Fact]
        public async Task ATrackThatEndsPlaysTheNextAndTheTimeLeftCountsDown()
        {
            await AddTo(Playlists.Queue, Library.Delta, Library.Epsilon);
            await PlayAndWaitFor("Delta");

            // First the time left falls below 2, then Epsilon starts without any command.
            await WaitUntil(() => Locator.Player.DurationTimeLeft < 2);
            await WaitUntil(() => Locator.Player.TrackInfo.CurrentTitle == "Epsilon");
            Assert.Equal(MediaPlaybackState.Playing, MediaPlayer.PlaybackSessionPlaybackState);
        }

        [Fact]
        public async Task AFileThatCannotBePlayedRaisesTheTrackErrorAndDoesNotPlay()
        {
            await AddTo(Playlists.Queue, Library.Beta);
            // Beta's contents are replaced with text, leaving a file the player cannot decode.
            File.WriteAllText(PathOf(Library.Beta), "not audio");
            var errors = new List<TrackErrorEventArgs>();
            SimpleIoc.Default.GetInstance<IPlayerService>().TrackError += (sender, args) => errors.Add(args);

            await PlayAndWaitFor("Beta");

            Assert.Single(errors);
            // A single error is raised, and the player is left without a playback state and
            // showing the play icon.
            Assert.Equal((MediaPlaybackState.None, Icons.Play), (MediaPlayer.PlaybackSessionPlaybackState, Locator.Player.PlayPauseIcon));
        }

        [Fact]
        public async Task TheCurrentTrackIsStarredAndItsAlbumOpensInTheBrowser()
        {
            await AddTo(Playlists.Queue, Library.Gamma);
            var player = Locator.Player;
            await PlayAndWaitFor("Gamma");

            await OnMain(() => player.ToggleTrackFavoriteCommand.Execute(null));
            await WaitUntil(() => player.IsTrackFavorite);
            Assert.Equal("Gamma", Assert.Single(Locator.Favorites.Tracks).Title);
            await OnMain(async () => await Music.ClearPlaylistItems(Playlists.Favorites));
            // The flag is checked straight after the clear, with no player command, so the player
            // follows changes to favorites made elsewhere.
            Assert.False(player.IsTrackFavorite);

            await OnMain(() => player.GoToAlbumCommand.Execute(null));
            // Tab 1 is the browser, which opens on Gamma's album.
            await WaitUntil(() => ((TabbedPage)App.MainPage).CurrentPage == Locator.Main.Tabs[1]);
            Assert.Equal("Album Two", Locator.Browser.AlbumInfo.Album);
        }

        [Fact]
        public async Task ThePlayModeButtonCyclesTheSevenModesAndTheModeAndVolumeAreKeptAcrossStarts()
        {
            var texts = new List<string>();
            for (var i = 0; i < 7; i++)
            {
                await OnMain(() => Locator.Player.TogglePlayModeCommand.Execute(null));
                texts.Add(Locator.Player.PlayModeText);
            }
            // Starting from NoShuffle, seven presses walk through the six shuffle modes and back
            // to NoShuffle.
            Assert.Equal(new[] { Resources.EnumPlayModeShuffleAll, Resources.EnumPlayModeShuffleGenre, Resources.EnumPlayModeShuffleArtist, Resources.EnumPlayModeShuffleAlbum, Resources.EnumPlayModeShufflePlaylist, Resources.EnumPlayModeShuffleGenrePlaylist, Resources.EnumPlayModeNoShuffle }, texts);
            Assert.False(Locator.Player.IsShufflePlayMode);

            await OnMain(() => Locator.Player.TogglePlayModeCommand.Execute(null));
            // An eighth press picks ShuffleAll, and the volume is written into the settings before
            // the restart.
            new SettingsService().SetValue("Volume", 0.3);
            await Start();

            Assert.Equal((Resources.EnumPlayModeShuffleAll, true), (Locator.Player.PlayModeText, Locator.Player.IsShufflePlayMode));
            Assert.Equal(PlayMode.ShuffleAll, SimpleIoc.Default.GetInstance<IPlayModeService>().PlayMode);
            // The stored 0.3 shows as 30 on the player screen and as 0.3 on the media player.
            Assert.Equal((30, 0.3), (Locator.Player.Volume, MediaPlayer.Volume), new ToleranceComparer());
        }

        /// <summary>
        /// Compares pairs of doubles within 1e-9, because 0.3 scaled by 100 need not be exactly 30
        /// in binary. The constant hash code keeps every pair the comparer calls equal in one
        /// bucket.
        /// </summary>
        private class ToleranceComparer : IEqualityComparer<(double, double)>
        {
            public bool Equals((double, double) x, (double, double) y) => System.Math.Abs(x.Item1 - y.Item1) < 1e-9 && System.Math.Abs(x.Item2 - y.Item2) < 1e-9;
            public int GetHashCode((double, double) obj) => 0;
        }
    }
}
