/*
 * Holds the genre list and chosen genre that the favorites export dialog binds to.
 */
using Velneria.Lib.XF;
using System.Collections.Generic;

namespace Velneria.Jukebox.ViewModels
{
    public class ExportPlaylistDialogViewModel : ValidationViewModelBase
    {
        public List<string> Genres { get; set; } = new List<string>();
        public string SelectedGenre { get; set; }
    }
}
