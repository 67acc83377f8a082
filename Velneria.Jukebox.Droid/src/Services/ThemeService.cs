/*
 * Maps the Xamarin.Forms theme onto AppCompat's default night mode. Light forces day, Dark forces
 * night, and any other value, such as Unspecified, follows the system setting.
 */
using AndroidX.AppCompat.App;
using Velneria.Jukebox.Services;
using Xamarin.Forms;

namespace Velneria.Jukebox.Droid.Services
{
    /// <summary>
    /// Sets the night mode of the app's native parts to the chosen theme.
    /// </summary>
    public class ThemeService : IThemeService
    {
        public void SetTheme(OSAppTheme oSAppTheme)
        {
            switch (oSAppTheme)
            {
                case OSAppTheme.Light:
                    AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
                    break;
                case OSAppTheme.Dark:
                    AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightYes;
                    break;
                default:
                    // Unspecified lands here, which undoes an earlier Light or Dark choice.
                    AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightFollowSystem;
                    break;
            }
        }
    }
}
