using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Velneria.Jukebox.Models;
using Velneria.Jukebox.Wrappers;
using Xunit;

// The tests share static state (environment variables, SimpleIoc.Default, the console).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velneria.Jukebox.Tests
{
    /// <summary>
    /// A fresh app data folder (XDG_DATA_HOME) and external storage with a Music folder
    /// (EXTERNAL_STORAGE) for one test.
    /// </summary>
    public class TestEnvironment : IDisposable
    {
        public TestEnvironment()
        {
            Root = Directory.CreateTempSubdirectory("jukebox-tests-").FullName;
            DataFolder = Directory.CreateDirectory(Path.Combine(Root, "data")).FullName;
            MusicFolder = Directory.CreateDirectory(Path.Combine(Root, "storage", "Music")).FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", Path.Combine(Root, "storage"));
            SimpleIoc.Default.Reset();
        }

        public string Root { get; }
        public string DataFolder { get; }
        public string MusicFolder { get; }

        public virtual void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// The library most tests use: two albums of Band A (Rock) and one of Band B (Jazz, no year).
    /// </summary>
    public static class Library
    {
        public static readonly Track Alpha = new Track { Genre = "Rock", Artist = "Band A", Album = "Album One", Year = 2001, TrackNumber = 1, Title = "Alpha", Duration = 1, FilePath = "/music/Band A/Album One/01 Alpha.wav" };
        public static readonly Track Beta = new Track { Genre = "Rock", Artist = "Band A", Album = "Album One", Year = 2001, TrackNumber = 2, Title = "Beta", Duration = 1, FilePath = "/music/Band A/Album One/02 Beta.wav" };
        public static readonly Track Gamma = new Track { Genre = "Rock", Artist = "Band A", Album = "Album Two", Year = 2005, TrackNumber = 1, Title = "Gamma", Duration = 1, FilePath = "/music/Band A/Album Two/01 Gamma.wav" };
        public static readonly Track Delta = new Track { Genre = "Jazz", Artist = "Band B", Album = "Blue", TrackNumber = 1, Title = "Delta", Duration = 1, FilePath = "/music/Band B/Blue/01 Delta.wav" };
        public static readonly Track Epsilon = new Track { Genre = "Jazz", Artist = "Band B", Album = "Blue", TrackNumber = 2, Title = "Epsilon", Duration = 1, FilePath = "/music/Band B/Blue/02 Epsilon.wav" };

        // Beta is stored before Alpha, so that album order has to come from the track numbers.
        public static List<Track> Tracks => new List<Track> { Beta, Alpha, Gamma, Delta, Epsilon };
    }

    /// <summary>
    /// A playlist file held in memory.
    /// </summary>
    public class MemoryFile : IFileWrapper
    {
        public string FolderPath { get; set; } = "/music/";
        public List<string> Lines { get; set; } = new List<string>();
        public string Text { get; private set; }

        public Task<List<string>> ReadLinesAsync() => Task.FromResult(Lines.ToList());

        public Task WriteTextAsync(string content)
        {
            Text = content;
            return Task.CompletedTask;
        }
    }
}
