using Xamarin.Forms;

namespace Velneria.Jukebox.ViewModels
{
    /// <summary>
    /// The album shown by the browser; the player's track info extends it.
    /// </summary>
    public class AlbumInfoViewModel
    {
        #region Public properties
        public string Genre { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public uint? Year { get; set; }
        public ImageSource AlbumArt { get; set; }
        #endregion
    }
}
