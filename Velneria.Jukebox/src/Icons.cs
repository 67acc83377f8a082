/*
 * Holds the icon glyphs as string constants, one code point each, numbered consecutively from
 * U+E900 within the Unicode Private Use Area, so they only render as icons in a font that maps
 * those code points. The fields are static but not readonly, so any code can reassign them at
 * runtime.
 */
namespace Velneria.Jukebox
{
    public static class Icons
    {
        public static string NavFavorites = "\uE900";
        public static string NavFind = "\uE901";
        public static string NavMusicLibrary = "\uE902";
        public static string NavSettings = "\uE903";
        public static string NavNowPlaying = "\uE904";
        public static string NavQueue = "\uE905";
        public static string ArrowLeft = "\uE906";
        public static string ArrowRight = "\uE907";
        public static string ArrowUpRight = "\uE908";
        public static string FileLoad = "\uE909";
        public static string FileSave = "\uE90A";
        public static string Pause = "\uE90B";
        public static string Play = "\uE90C";
        public static string Plus = "\uE90D";
        public static string Remove = "\uE90E";
        public static string Shuffle = "\uE90F";
        public static string Star = "\uE910";
        public static string Trash = "\uE911";
        public static string SkipNext = "\uE912";
        public static string Find = "\uE913";
    }
}
