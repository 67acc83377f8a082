/*
 * Applies a Xamarin.Forms OS app theme, meaning light, dark or unspecified.
 */
using Xamarin.Forms;

namespace Velneria.Jukebox.Services
{
    public interface IThemeService
    {
        void SetTheme(OSAppTheme oSAppTheme);
    }
}
