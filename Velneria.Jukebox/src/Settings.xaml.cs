/*
 * Shows the settings view, bound to the app locator's SettingsViewModel; the locator must exist
 * before this view is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velneria.Jukebox
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings : ContentView
    {
        public Settings()
        {
            InitializeComponent();
            // The XAML's compiled bindings expect a SettingsViewModel.
            BindingContext = ((App)Application.Current).Locator.Settings;
        }
    }
}
