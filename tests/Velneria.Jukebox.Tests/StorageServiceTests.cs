/*
 * Checks the Android storage service and the file wrapper against real files under the test music
 * folder. It covers counting audio files, reading their genres and tags in pages, reading album
 * art, and reading and overwriting a playlist file. xUnit creates a new instance for each test, so
 * each one gets its own StorageService.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Plugin.CurrentActivity;
using Velneria.Jukebox.Droid.Services;
using Velneria.Jukebox.Droid.Wrappers;
using Xunit;

namespace Velneria.Jukebox.Tests
{
    public class StorageServiceTests : AppTestEnvironment
    {
        private readonly StorageService _storage = new StorageService();

        [Fact]
        public async Task TracksAreTheAudioFilesSortedByPathWithTheirTagsInPages()
        {
            WriteLibrary(2);
            WriteTrack(Path.Combine(MusicFolder, "Loose.wav"), null);
            File.WriteAllText(Path.Combine(MusicFolder, "Band A", "cover.jpg"), "not audio");

            // The five library tracks plus the untagged Loose.wav make six; cover.jpg is not
            // counted.
            Assert.Equal(6, _storage.GetTotalTracks());
            var genres = _storage.GetTrackGenres();
            // Sorted by path: Band A's three, Band B's two, then the untagged file.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, genres.Keys.OrderBy(x => x));
            Assert.Equal("Jazz", genres[3]);

            // Starting at index 2 and asking for up to 10 gives indices 2 to 5, which is only four
            // tracks; index 1 with a count of 1 below gives Beta alone.
            var page = _storage.GetTracksWithProperties(genres, 2, 10);
            Assert.Equal(new[] { "Gamma", "Delta", "Epsilon", "Loose" }, page.Select(x => x.Title));
            Assert.Equal(("Rock", "Band A", "Album Two", 2005u, 1u, 2f), (page[0].Genre, page[0].Artist, page[0].Album, page[0].Year, page[0].TrackNumber, page[0].Duration));
            Assert.Null(page[3].Genre);
            Assert.Equal("Beta", Assert.Single(_storage.GetTracksWithProperties(genres, 1, 1)).Title);
            Assert.Equal("Delta", (await _storage.CreateTrackFromFilePath(PathOf(Library.Delta))).Title);
        }

        [Fact]
        public async Task AlbumArtIsTheFilesPictureOrNull()
        {
            WriteLibrary();

            Assert.NotNull(await _storage.GetAlbumArt(PathOf(Library.Alpha)));
            Assert.Null(await _storage.GetAlbumArt(PathOf(Library.Beta)));
            // A file that does not exist gives null instead of an error.
            Assert.Null(await _storage.GetAlbumArt(Path.Combine(MusicFolder, "missing.wav")));
        }

        [Fact]
        public async Task FileWrapperReadsLinesAndOverwritesTheFileInItsFolder()
        {
            CrossCurrentActivity.Current.Init(new Activity(), null);
            var path = Path.Combine(Root, "list.m3u");
            File.WriteAllText(path, "a.wav\nb.wav\n");
            // The wrapper takes an Android URI built from the file path.
            var file = new FileWrapper(Android.Net.Uri.Parse(new System.Uri(path).AbsoluteUri));

            // The folder is the file's own folder with a trailing slash.
            Assert.Equal(Root + "/", file.FolderPath);
            // The final newline adds no empty line.
            Assert.Equal(new[] { "a.wav", "b.wav" }, await file.ReadLinesAsync());
            await file.WriteTextAsync("c.wav");
            // The write replaces the whole file rather than appending to it.
            Assert.Equal("c.wav", File.ReadAllText(path));
        }
    }
}
