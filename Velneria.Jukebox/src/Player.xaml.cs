/*
 * Builds the XAML-declared view and binds it to the app-wide Locator's Player object.
 */
using Velneria.Jukebox.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velneria.Jukebox
{
    public partial class Player : ContentView
    {
        public Player()
        {
            InitializeComponent();
            // The cast requires the running Application to be App.
            BindingContext = ((App)Application.Current).Locator.Player;
        }
    }
}
