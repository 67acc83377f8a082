/*
 * Holds the current play mode and picks the next playlist item, given an item count and a mode.
 */
using Velneria.Jukebox.Models;
using System.Threading.Tasks;

namespace Velneria.Jukebox.Services
{
    public interface IPlayModeService
    {
        PlayMode PlayMode { get; set; }

        Task<PlaylistItem> GetNextPlaylistItem(int playlistItemCount, PlayMode playMode);
    }
}
