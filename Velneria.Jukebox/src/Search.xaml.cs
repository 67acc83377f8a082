/*
 * Loads the view's XAML layout, then binds it to the Search object from the running App's Locator.
 */
using Xamarin.Forms;

namespace Velneria.Jukebox
{
    public partial class Search : ContentView
    {
        public Search()
        {
            InitializeComponent();
            // The cast fails unless Application.Current is an App instance.
            BindingContext = ((App)Application.Current).Locator.Search;
        }
    }
}
