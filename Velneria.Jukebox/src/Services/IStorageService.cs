/*
 * Reads the device's music library and files: the track total, genres by track index, pages of
 * tracks, tracks and album art from file paths, playlist import and export through callbacks, and
 * the database file size.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Velneria.Jukebox.Models;
using Velneria.Jukebox.Wrappers;

namespace Velneria.Jukebox.Services
{
    public interface IStorageService
    {
        int GetTotalTracks();

        Dictionary<int, string> GetTrackGenres();

        /// <summary>
        /// Reads numberOfItems tracks starting at fromTrackIndex, using the genre map that is keyed
        /// by track index.
        /// </summary>
        List<Track> GetTracksWithProperties(Dictionary<int, string> trackGenres, uint fromTrackIndex, uint numberOfItems);

        Task<Track> CreateTrackFromFilePath(string absolutePath);

        Task<ImageSource> GetAlbumArt(string absolutePath);

        void ImportPlaylist(Action<IFileWrapper> callback);

        void ImportQueue(Action<IFileWrapper> callback);

        void ExportPlaylist(string filenameWithoutExtension, Action<IFileWrapper> callback);

        long GetDatabaseFileSize();
    }
}
