/*
 * Content view whose bindings come from the app-wide locator's favorites object.
 */
using Velneria.Lib.XF;
using Xamarin.Forms;

namespace Velneria.Jukebox
{
    public partial class Favorites : ContentView
    {
        public Favorites()
        {
            InitializeComponent();
            // The cast throws if the running application is not an App.
            BindingContext = ((App)Application.Current).Locator.Favorites;
        }
    }
}
