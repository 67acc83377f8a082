/*
 * Stores a jukebox's music library and named playlists in a SQLite file under the user's local
 * application data folder, using Dapper for every query. The constructor builds the schema once,
 * when the file is absent: a Tracks table, a PlaylistItems table, and a TrackSearch full-text
 * table that triggers keep in step with Tracks. Every method opens its own short-lived connection
 * from the shared connection string, so calls share no state beyond the database file. Tracks and
 * playlist entries are linked only by equal FilePath values. The PlaylistTrack queries join on
 * these values to report which playlists hold each track.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.Sqlite;
using Velneria.Jukebox.Models;

namespace Velneria.Jukebox.Services
{
    public class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Set once in the constructor; each method opens a fresh connection from it.
        /// </summary>
        private string _connectionString;
        public DatabaseService()
        {
            var databaseFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Jukebox.sqlite");
            _connectionString = $"Data Source={databaseFilePath}";
            // The schema script runs only when the file does not exist yet, and an existing file
            // is used as it is. Because the whole script sits between BEGIN TRANSACTION and
            // COMMIT, the tables, triggers and indexes are created as one unit.
            if (!File.Exists(databaseFilePath))
            {
                using (var db = new SqliteConnection(_connectionString))
                {
                    // Declaring Id as INTEGER PRIMARY KEY makes it the SQLite rowid. The triggers
                    // copy it into TrackSearch's rowid, so each full-text row shares its track's
                    // Id and can be joined back, updated or deleted by it.
                    db.Execute(@"
BEGIN TRANSACTION;
CREATE TABLE IF NOT EXISTS `Tracks` (
	`Id`	INTEGER PRIMARY KEY,
	`Album`	TEXT,
	`Artist`	TEXT,
	`Duration`	REAL NOT NULL,
	`FilePath`	TEXT,
	`Genre`	TEXT,
	`Title`	TEXT,
	`TrackNumber`	INTEGER NOT NULL,
	`Year`	INTEGER NOT NULL
);
CREATE TABLE IF NOT EXISTS `PlaylistItems` (
	`Id`	INTEGER PRIMARY KEY,
	`Album`	TEXT,
	`Artist`	TEXT,
	`Duration`	REAL NOT NULL,
	`FilePath`	TEXT,
	`Genre`	TEXT,
	`Inserted`	TEXT NOT NULL,
	`PlaylistName`	TEXT,
	`Title`	TEXT,
	`Year`	INTEGER NOT NULL
);
CREATE VIRTUAL TABLE TrackSearch USING fts4(Artist, Album, Title);
CREATE TRIGGER AfterTrackSearchInsert AFTER INSERT ON Tracks BEGIN
  INSERT INTO TrackSearch (rowid, Artist, Album, Title)
  VALUES(new.id, new.Artist, new.Album, new.Title);
END;
CREATE TRIGGER AfterTrackSearchArtistUpdate UPDATE ON Tracks BEGIN
  UPDATE TrackSearch SET Artist = new.Artist, Album = new.Album, Title = new.Title WHERE rowid = old.id;
END;
CREATE TRIGGER AfterTrackSearchDelete AFTER DELETE ON Tracks BEGIN
    DELETE FROM TrackSearch WHERE rowid = old.id;
END;
CREATE INDEX IF NOT EXISTS `IX_Tracks_Genre` ON `Tracks` (
	`Genre`
);
CREATE INDEX IF NOT EXISTS `IX_Tracks_Artist_Album` ON `Tracks` (
	`Artist`,
    `Album`
);
CREATE INDEX IF NOT EXISTS `IX_Tracks_FilePath` ON `Tracks` (
	`FilePath`
);
CREATE INDEX IF NOT EXISTS `IX_PlaylistItems_Inserted` ON `PlaylistItems` (
	`Inserted`
);
CREATE INDEX IF NOT EXISTS `IX_PlaylistItems_Artist_Album_Title` ON `PlaylistItems` (
	`Artist`,
	`Album`,
	`Title`
);
CREATE INDEX IF NOT EXISTS `IX_PlaylistItems_FilePath` ON `PlaylistItems` (
	`FilePath`
);
CREATE INDEX IF NOT EXISTS `IX_PlaylistItems_PlaylistName` ON `PlaylistItems` (
	`PlaylistName`
);
COMMIT;");
                }
            }
        }

        public async Task AddPlaylistItem(PlaylistItem playlistItem)
        {
            await AddPlaylistItems(new List<PlaylistItem> { playlistItem });
        }

        public async Task AddPlaylistItems(List<PlaylistItem> playlistItems)
        {
            // Stamps every item with the local time before insertion, which also changes the
            // caller's objects; the stamps are taken one by one in list order.
            playlistItems.ForEach(x => { x.Inserted = DateTime.Now; });
            using (var db = new SqliteConnection(_connectionString))
            {
                // BeginTransaction needs an open connection, unlike Dapper's plain calls, which
                // open a closed connection themselves.
                db.Open();
                var transaction = db.BeginTransaction();
                // Dapper runs the INSERT once per list element, binding each item's properties by
                // name; Id is omitted, so SQLite assigns it. The transaction makes the batch
                // commit as one unit instead of one commit per row.
                await db.ExecuteAsync(@"
INSERT INTO PlaylistItems (PlaylistName, Inserted, FilePath, Genre, Artist, Album, Title, Duration, Year)
VALUES (@PlaylistName, @Inserted, @FilePath, @Genre, @Artist, @Album, @Title, @Duration, @Year)", playlistItems, transaction);
                transaction.Commit();
            }
        }

        public async Task RemovePlaylistItem(PlaylistItem playlistItem)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                // Only the Id property of the passed item is used to find the row; its other
                // fields need not match.
                await db.ExecuteAsync(@"DELETE FROM PlaylistItems WHERE Id = @Id", playlistItem);
            }
        }

        public async Task<List<PlaylistItem>> GetPlaylistItems(string playlistName, string playlistOrder)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                string orderBy = string.Empty;
                // Only these fixed clauses are ever appended to the SQL text. Any other value,
                // including null, leaves orderBy empty, and the rows come back in whatever order
                // SQLite produces.
                switch (playlistOrder)
                {
                    case "DateInserted":
                        orderBy = "ORDER BY Inserted ASC";
                        break;
                    case "ArtistAlbumTitle":
                        orderBy = "ORDER BY Artist, Album, Title ASC";
                        break;
                    case "FilePath":
                        orderBy = "ORDER BY FilePath ASC";
                        break;
                }

                // Example: playlistOrder "FilePath" gives "... WHERE PlaylistName = @PlaylistName
                // ORDER BY FilePath ASC"; the playlist name itself is always a bound parameter.
                var playlistItems = await db.QueryAsync<PlaylistItem>("SELECT * FROM PlaylistItems WHERE PlaylistName = @PlaylistName " + orderBy, new { PlaylistName = playlistName });
                return playlistItems.ToList();
            }
        }

        public async Task<PlaylistItem> GetPlaylistItem(string playlistName, string filePath)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                var playlistItems = await db.QueryAsync<PlaylistItem>("SELECT * FROM PlaylistItems WHERE PlaylistName = @PlaylistName AND FilePath = @FilePath",
                    new { PlaylistName = playlistName, FilePath = filePath });
                // Null when no entry of that playlist has exactly that path; if there are
                // duplicates, the first row returned wins.
                return playlistItems.FirstOrDefault();
            }
        }

        public async Task<PlaylistItem> GetPlaylistItem(string playlistName, int index)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                // index is a zero-based offset over the playlist's rows, with no ORDER BY. For a
                // playlist of 3 items, index 3 returns no row and the method yields null.
                var playlistItems = await db.QueryAsync<PlaylistItem>("SELECT * FROM PlaylistItems WHERE PlaylistName = @PlaylistName LIMIT 1 OFFSET @Index",
                    new { PlaylistName = playlistName, Index = index });
                return playlistItems.FirstOrDefault();
            }
        }

        public async Task<int> GetPlaylistItemCount(string playlistName)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                var playlistItemCount = await db.ExecuteScalarAsync<int>("SELECT Count(*) FROM PlaylistItems WHERE PlaylistName = @PlaylistName", new { PlaylistName = playlistName });
                return playlistItemCount;
            }
        }

        public async Task<PlaylistItem> GetTopPlaylistItem(string playlistName)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                // Picks the row with the smallest Inserted value, i.e. the entry stamped earliest
                // by AddPlaylistItems; null for an empty or unknown playlist.
                var playlistItems = await db.QueryAsync<PlaylistItem>("SELECT * FROM PlaylistItems WHERE PlaylistName = @PlaylistName ORDER BY Inserted ASC LIMIT 1",
                    new { PlaylistName = playlistName });
                return playlistItems.FirstOrDefault();
            }
        }

        public async Task ClearPlaylistItems(string playlistName)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                await db.ExecuteAsync("DELETE FROM PlaylistItems WHERE PlaylistName = @PlaylistName", new { PlaylistName = playlistName });
                // VACUUM rebuilds the file to reclaim the space freed by the delete; it runs as
                // its own statement, outside any transaction.
                await db.ExecuteAsync("VACUUM");
            }
        }

        public async Task<List<string>> GetGenres()
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                // Distinct non-null genre strings, with no ORDER BY.
                var genres = await db.QueryAsync<string>("SELECT DISTINCT Genre FROM Tracks WHERE Genre IS NOT NULL");
                return genres.ToList();
            }
        }

        public async Task<List<string>> GetArtists(string genre)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                // A null or empty genre lists every artist; otherwise only artists having at least
                // one track of exactly that genre.
                if (string.IsNullOrEmpty(genre))
                {
                    var artists = await db.QueryAsync<string>("SELECT DISTINCT Artist FROM Tracks WHERE Artist IS NOT NULL");
                    return artists.ToList();
                }
                else
                {
                    var artists = await db.QueryAsync<string>("SELECT DISTINCT Artist FROM Tracks WHERE Artist IS NOT NULL AND Genre = @Genre", new { Genre = genre });
                    return artists.ToList();
                }                
            }
        }

        public async Task<List<ArtistAlbumYear>> GetAlbums(string artist)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                // Returns distinct Album/Artist pairs sorted by artist, then year, then album; a
                // null or empty artist covers the whole library.
                if (string.IsNullOrEmpty(artist))
                {
                    var albums = await db.QueryAsync<ArtistAlbumYear>("SELECT DISTINCT Album, Artist FROM Tracks ORDER BY Artist, Year, Album");
                    return albums.ToList();
                }
                else
                {
                    var albums = await db.QueryAsync<ArtistAlbumYear>("SELECT DISTINCT Album, Artist FROM Tracks WHERE Artist = @Artist ORDER BY Artist, Year, Album", new { Artist = artist });
                    return albums.ToList();
                }
            }
        }

        public async Task<Track> GetTrack(string partialFilePath)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                // The leading % makes this a suffix match: "Rock/01.mp3" matches
                // "/music/Rock/01.mp3". Any % or _ in the argument also acts as a LIKE wildcard,
                // and SQLite's LIKE ignores ASCII case by default. Returns null when nothing
                // matches.
                var track = await db.QueryFirstOrDefaultAsync<Track>("SELECT * FROM Tracks WHERE FilePath LIKE @PartialFilePath LIMIT 1", new { PartialFilePath = "%" + partialFilePath });
                return track;
            }
        }

        public async Task<List<Track>> GetTracks(string artist, string album)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                // Exact match on both fields; a null argument matches no rows, because "= NULL" is
                // never true in SQL.
                var tracks = await db.QueryAsync<Track>("SELECT * FROM Tracks WHERE Artist = @Artist AND Album = @Album",
                    new { Artist = artist, Album = album });
                return tracks.ToList();
            }
        }

        public async Task<List<Track>> GetTracks(string genre, string artist, string album)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                // Branches are tried in order. A genre wins and ignores artist and album; an
                // artist alone gives all of its tracks; artist plus album narrows to one album.
                // Anything else, including an album without an artist, returns the whole Tracks
                // table.
                if (!string.IsNullOrEmpty(genre))
                {
                    var tracks = await db.QueryAsync<Track>("SELECT * FROM Tracks WHERE Genre = @Genre",
                        new { Genre = genre });
                    return tracks.ToList();
                }
                else if (!string.IsNullOrEmpty(artist) && string.IsNullOrEmpty(album))
                {
                    var tracks = await db.QueryAsync<Track>("SELECT * FROM Tracks WHERE Artist = @Artist",
                        new { Artist = artist });
                    return tracks.ToList();
                }
                else if (!string.IsNullOrEmpty(artist) && !string.IsNullOrEmpty(album))
                {
                    var tracks = await db.QueryAsync<Track>("SELECT * FROM Tracks WHERE Artist = @Artist AND Album = @Album",
                        new { Artist = artist, Album = album });
                    return tracks.ToList();
                }
                else
                {
                    var tracks = await db.QueryAsync<Track>("SELECT * FROM Tracks");
                    return tracks.ToList();
                }
            }
        }

        public async Task<int> GetTrackCount()
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                var trackCount = await db.ExecuteScalarAsync<int>("SELECT Count(*) FROM Tracks");
                return trackCount;
            }
        }

        public async Task<int> GetAlbumCount()
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                // Counts distinct Album/Artist pairs, so two artists who each have an album called
                // "Live" count as 2.
                var albumCount = await db.ExecuteScalarAsync<int>("SELECT Count(*) FROM (SELECT DISTINCT Album, Artist FROM Tracks)");
                return albumCount;
            }
        }

        public async Task<List<PlaylistTrack>> GetPlaylistTracksByPlaylistNameAndGenre(string playlistName, string genre)
        {
            // An empty genre drops to the playlist-only query. An empty playlistName with any
            // genre matches no branch and throws ArgumentException.
            return await GetPlaylistTracks(null, null, playlistName, genre, null, null);
        }

        public async Task<List<PlaylistTrack>> GetPlaylistTracksByArtistAndAlbum(string artist, string album)
        {
            return await GetPlaylistTracks(artist, album, null, null, null, null);
        }

        public async Task<List<PlaylistTrack>> GetPlaylistTracksBySearchText(string searchText, int limit)
        {
            // limit always has a value here, so only an empty searchText fails, with
            // ArgumentException.
            return await GetPlaylistTracks(null, null, null, null, searchText, limit);
        }

        private async Task<List<PlaylistTrack>> GetPlaylistTracks(string artist, string album, string playlistName, string genre, string searchText, int? limit)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                IEnumerable<PlaylistTrack> dbtracks = null;
                // The first satisfied branch wins, so artist and album together take precedence
                // over the playlist filters. The search branch appends * to the text for an FTS4
                // prefix match over Artist, Album and Title. Its LIMIT counts joined rows, so
                // grouping can leave fewer tracks than the limit.
                if (!string.IsNullOrEmpty(artist) && !string.IsNullOrEmpty(album))
                {
                    // The LEFT JOIN on FilePath yields one row per playlist entry sharing the
                    // track's path, or a single row with a null PlaylistName when the track is in
                    // no playlist. The TrackNumber order survives the grouping below.
                    dbtracks = await db.QueryAsync<PlaylistTrack>(@"
SELECT Tracks.*, PlaylistItems.PlaylistName
FROM Tracks
LEFT JOIN PlaylistItems ON Tracks.FilePath = PlaylistItems.FilePath
WHERE Tracks.Artist = @Artist AND Tracks.Album = @Album
ORDER BY Tracks.TrackNumber", new { Artist = artist, Album = album });
                }
                else if (!string.IsNullOrEmpty(playlistName) && !string.IsNullOrEmpty(genre))
                {
                    // Filtering on PlaylistItems.PlaylistName drops the rows with no playlist
                    // match. Only tracks in that playlist come back, and each one's names list
                    // holds just this playlist's name.
                    dbtracks = await db.QueryAsync<PlaylistTrack>(@"
SELECT Tracks.*, PlaylistItems.PlaylistName
FROM Tracks
LEFT JOIN PlaylistItems ON Tracks.FilePath = PlaylistItems.FilePath
WHERE PlaylistItems.PlaylistName = @PlaylistName AND Tracks.Genre = @Genre", new { PlaylistName = playlistName, Genre = genre });
                }
                else if (!string.IsNullOrEmpty(playlistName))
                {
                    dbtracks = await db.QueryAsync<PlaylistTrack>(@"
SELECT Tracks.*, PlaylistItems.PlaylistName
FROM Tracks
LEFT JOIN PlaylistItems ON Tracks.FilePath = PlaylistItems.FilePath
WHERE PlaylistItems.PlaylistName = @PlaylistName", new { PlaylistName = playlistName });
                }
                else if (!string.IsNullOrEmpty(searchText) && limit.HasValue)
                {
                    // use FTS4 syntax
                    dbtracks = await db.QueryAsync<PlaylistTrack>(@"
SELECT Tracks.*, PlaylistItems.PlaylistName
FROM TrackSearch
LEFT JOIN Tracks ON Tracks.rowid = TrackSearch.rowid
LEFT JOIN PlaylistItems ON Tracks.FilePath = PlaylistItems.FilePath
WHERE TrackSearch MATCH @SearchText
LIMIT @Limit", new { SearchText = $"{ searchText }*", Limit = limit.Value });
                }
                else
                {
                    // Reached when no branch has all its arguments, e.g. only a genre, or a
                    // searchText without a limit.
                    throw new ArgumentException("Parameter combination not valid");
                }

                var playlistTracks = new List<PlaylistTrack>();
                // Collapses the joined rows to one PlaylistTrack per track Id. GroupBy keeps
                // groups in order of first appearance, so the query's ordering is preserved.
                foreach (var group in dbtracks.GroupBy(x => x.Id))
                {
                    // Collects the group's non-empty playlist names. For example, track 7 in
                    // "Party" and "Chill" arrives as two rows and leaves with PlaylistNames
                    // ["Party", "Chill"], while a track in no playlist gets an empty list.
                    var trackPlaylistNames = group.Where(x => x.Id == group.Key).Select(x => x.PlaylistName).Where(x => !string.IsNullOrEmpty(x)).ToList();
                    // The first row for that Id stands for the track; its single PlaylistName
                    // field keeps that row's value.
                    var track = dbtracks.First(x => x.Id == group.Key);
                    track.PlaylistNames = trackPlaylistNames;
                    playlistTracks.Add(track);
                }

                return playlistTracks;
            }
        }

        public async Task AddTrack(Track track)
        {
            await AddTracks(new List<Track> { track });
        }

        public async Task AddTracks(List<Track> tracks)
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                db.Open();
                var transaction = db.BeginTransaction();
                // Follows the same batched pattern as AddPlaylistItems. The insert trigger adds
                // each new track to TrackSearch inside this transaction, so the search index
                // commits together with the rows.
                await db.ExecuteAsync(@"
INSERT INTO Tracks (Genre, Artist, Album, Year, TrackNumber, Title, Duration, FilePath)
VALUES (@Genre, @Artist, @Album, @Year, @TrackNumber, @Title, @Duration, @FilePath)", tracks, transaction);
                transaction.Commit();
            }
        }

        public async Task ClearTracks()
        {
            using (var db = new SqliteConnection(_connectionString))
            {
                // The delete trigger fires for every row and empties TrackSearch as well, while
                // PlaylistItems are left untouched; VACUUM then shrinks the file.
                await db.ExecuteAsync("DELETE FROM Tracks");
                await db.ExecuteAsync("VACUUM");
            }
        }
    }
}
