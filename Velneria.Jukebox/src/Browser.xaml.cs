/*
 * Builds a compiled XAML view and binds it to the browser view model held by the application's
 * locator.
 */
using Velneria.Jukebox.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velneria.Jukebox {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Browser : ContentView {
        public Browser() {
            InitializeComponent();

            // The cast needs Application.Current to be an App instance, otherwise it throws.
            BindingContext = ( (App) Application.Current ).Locator.Browser;
        }
    }
}
