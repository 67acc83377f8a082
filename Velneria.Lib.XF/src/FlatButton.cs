using Xamarin.Forms;

namespace Velneria.Lib.XF
{
    /// <summary>
    /// A button without a frame; IsHighlighted marks it, for example as an active toggle.
    /// </summary>
    public class FlatButton : Button
    {
        public static readonly BindableProperty IsHighlightedProperty =
            BindableProperty.Create(nameof(IsHighlighted), typeof(bool), typeof(FlatButton), false);

        public bool IsHighlighted
        {
            get => (bool)GetValue(IsHighlightedProperty);
            set => SetValue(IsHighlightedProperty, value);
        }
    }
}
