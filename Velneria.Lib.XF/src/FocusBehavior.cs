/*
 * Moves focus to the attached view when the bindable IsFocused changes to true. A change to false
 * does nothing, and the callback runs only on a change, so a binding must reset IsFocused to false
 * before it can focus the view again.
 */
using Xamarin.Forms;

namespace Velneria.Lib.XF
{
    /// <summary>
    /// Focuses its view whenever IsFocused turns true.
    /// </summary>
    public class FocusBehavior : BehaviorBase<View>
    {
        public static readonly BindableProperty IsFocusedProperty =
            BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(FocusBehavior), false, propertyChanged: OnIsFocusedChanged);

        public bool IsFocused
        {
            get => (bool)GetValue(IsFocusedProperty);
            set => SetValue(IsFocusedProperty, value);
        }

        private static void OnIsFocusedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (FocusBehavior)bindable;
            if ((bool)newValue)
            {
                // If AssociatedObject is null, the request is dropped, not kept for later.
                behavior.AssociatedObject?.Focus();
            }
        }
    }
}
