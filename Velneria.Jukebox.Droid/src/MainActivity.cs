/*
 * Starts the Android app: it initializes the current-activity plugin and Xamarin.Forms, registers
 * the Android implementations of the platform services in the shared container, and then loads the
 * shared App. It also hands the document picker's result back to the storage service.
 */
using Android.App;
using Android.Content;
using Android.OS;
using GalaSoft.MvvmLight.Ioc;
using Plugin.CurrentActivity;
using Velneria.Jukebox.Droid.Services;
using Velneria.Jukebox.Services;

namespace Velneria.Jukebox.Droid
{
    [Activity(Label = "Jukebox", MainLauncher = true)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // This runs before any service is resolved, because the media player and storage
            // services read the current activity from this plugin.
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // The platform services, which the shared code's locator resolves.
            SimpleIoc.Default.Register<IStorageService, StorageService>();
            SimpleIoc.Default.Register<IMediaPlayerService, MediaPlayerService>();
            SimpleIoc.Default.Register<IThemeService, ThemeService>();

            // Registration has to come first, because App's constructor resolves IThemeService
            // from the same container.
            LoadApplication(new App());
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The document picked for an import or export goes back to the storage service.
            ((StorageService)SimpleIoc.Default.GetInstance<IStorageService>()).OnDocumentPicked(resultCode, data);
        }
    }
}
