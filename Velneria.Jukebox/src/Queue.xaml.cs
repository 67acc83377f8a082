/*
 * Builds the XAML-defined view, then binds it to the app locator's Queue object.
 */
using Velneria.Jukebox.ViewModels;
using Xamarin.Forms;


namespace Velneria.Jukebox
{
    public partial class Queue
    {
        public Queue()
        {
            InitializeComponent();

            // Application.Current must be an App, or the cast throws.
            BindingContext = ((App)Application.Current).Locator.Queue;
        }
    }
}
