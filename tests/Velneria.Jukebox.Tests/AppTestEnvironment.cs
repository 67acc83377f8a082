using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using GalaSoft.MvvmLight.Ioc;
using Velneria.Jukebox.Droid;
using Velneria.Jukebox.Models;
using Velneria.Jukebox.Services;
using Velneria.Jukebox.ViewModels;
using Velneria.Lib.XF.Services;
using Xamarin.Forms;
using Xunit;

namespace Velneria.Jukebox.Tests
{
    /// <summary>
    /// Starts the app as the program does (MainActivity through the Android stand-in), on a
    /// music folder of small tagged audio files. Dialogs and pickers read their answers from the
    /// console's input, and what the app prints is kept.
    /// </summary>
    public class AppTestEnvironment : TestEnvironment
    {
        private readonly StringWriter _output = new StringWriter();

        public AppTestEnvironment()
        {
            Console.SetOut(TextWriter.Synchronized(_output));
        }

        public string Output => _output.ToString();

        public override void Dispose()
        {
            // A track still playing would end in the next test, and the app's pending work is
            // let finish.
            OnMain(() =>
            {
                if (SimpleIoc.Default.IsRegistered<IPlayerService>())
                {
                    SimpleIoc.Default.GetInstance<IPlayerService>().Player.Pause();
                }
            }).Wait();
            OnMain(() => { }).Wait();
            base.Dispose();
        }

        /// <summary>
        /// What a user does runs on the app's main thread.
        /// </summary>
        public static Task OnMain(Action action) => ActivityThread.RunOnMainThread(() =>
        {
            action();
            return Task.CompletedTask;
        });

        public static Task OnMain(Func<Task> action) => ActivityThread.RunOnMainThread(action);

        /// <summary>
        /// Polls until the condition holds on the main thread, for work that the app runs there
        /// or in the background.
        /// </summary>
        public static async Task WaitUntil(Func<bool> condition)
        {
            var holds = false;
            for (var i = 0; i < 200 && !holds; i++)
            {
                await OnMain(() => holds = condition());
                if (!holds)
                {
                    await Task.Delay(50);
                }
            }
            Assert.True(holds, "timed out");
        }

        public App App => (App)Application.Current;

        public ViewModelLocator Locator => App.Locator;

        public IMusicService Music => SimpleIoc.Default.GetInstance<IMusicService>();

        /// <summary>
        /// The lines that the next dialogs and pickers read.
        /// </summary>
        public void Answer(params string[] lines)
        {
            Console.SetIn(TextReader.Synchronized(new StringReader(string.Join(Environment.NewLine, lines) + Environment.NewLine)));
        }

        /// <summary>
        /// Starts the app and waits until its main page has loaded, which ends by counting the
        /// start.
        /// </summary>
        public async Task Start(params string[] answers)
        {
            var starts = new SettingsService().GetValue<int>("ApplicationStartCounter");
            SimpleIoc.Default.Reset();
            Answer(answers);
            ActivityThread.StartMainActivity(typeof(MainActivity).Assembly);
            await WaitUntil(() => new SettingsService().GetValue<int>("ApplicationStartCounter") > starts);
        }

        /// <summary>
        /// A first start on an empty cache, which fills it from the music folder.
        /// </summary>
        public async Task StartWithCache()
        {
            await Start("", "");
            await WaitUntil(() => Output.Contains("Alert: Cache updated") && Locator.Browser.Genres.Count > 1);
        }

        /// <summary>
        /// Adds the library's tracks, as the cache holds them, to a playlist.
        /// </summary>
        public Task AddTo(string playlistName, params Track[] tracks) => OnMain(async () =>
        {
            foreach (var track in tracks)
            {
                await Music.AddToPlaylist(PlaylistItem.FromTrack(await Music.GetTrack(Path.GetFileName(track.FilePath)), playlistName));
            }
        });

        public string PathOf(Track track) => Path.Combine(MusicFolder, track.FilePath.Substring("/music/".Length));

        /// <summary>
        /// The library's tracks as files, of the given length; Alpha has a picture.
        /// </summary>
        public void WriteLibrary(double seconds = 1)
        {
            foreach (var track in Library.Tracks)
            {
                WriteTrack(PathOf(track), track, seconds, track == Library.Alpha);
            }
        }

        /// <summary>
        /// An 8 kHz mono WAV file of silence, tagged by TagLib.
        /// </summary>
        public static void WriteTrack(string path, Track track, double seconds = 1, bool withPicture = false)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var samples = (int)(8000 * seconds);
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF"u8);
                writer.Write(36 + samples);
                writer.Write("WAVEfmt "u8);
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(8000);
                writer.Write(8000);
                writer.Write((short)1);
                writer.Write((short)8);
                writer.Write("data"u8);
                writer.Write(samples);
                writer.Write(Enumerable.Repeat((byte)128, samples).ToArray());
            }
            if (track == null)
            {
                return;
            }
            using (var file = TagLib.File.Create(path))
            {
                var tag = file.GetTag(TagLib.TagTypes.Id3v2, true);
                tag.Genres = new[] { track.Genre };
                tag.Performers = new[] { track.Artist };
                tag.Album = track.Album;
                tag.Year = track.Year;
                tag.Track = track.TrackNumber;
                tag.Title = track.Title;
                if (withPicture)
                {
                    tag.Pictures = new TagLib.IPicture[] { new TagLib.Picture(new TagLib.ByteVector(new byte[] { 1, 2, 3 })) };
                }
                file.Save();
            }
        }
    }
}
