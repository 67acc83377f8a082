using Xamarin.Forms;

namespace Velneria.Lib.XF
{
    /// <summary>
    /// A list whose rows are not kept selected: a tapped row is deselected at once.
    /// </summary>
    public class NonSelectableListView : ListView
    {
        public NonSelectableListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
            ItemSelected += (sender, args) => SelectedItem = null;
        }
    }
}
