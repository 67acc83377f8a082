using Xamarin.Forms;

namespace Velneria.Lib.XF
{
    /// <summary>
    /// Focuses its view whenever IsFocused turns true. It takes its view's BindingContext, so
    /// IsFocused can be bound to the view model.
    /// </summary>
    public class FocusBehavior : Behavior<View>
    {
        public static readonly BindableProperty IsFocusedProperty =
            BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(FocusBehavior), false, propertyChanged: OnIsFocusedChanged);

        public bool IsFocused
        {
            get => (bool)GetValue(IsFocusedProperty);
            set => SetValue(IsFocusedProperty, value);
        }

        public View AssociatedObject { get; private set; }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
        }

        protected override void OnDetachingFrom(View bindable)
        {
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = AssociatedObject.BindingContext;
        }

        private static void OnIsFocusedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (FocusBehavior)bindable;
            if ((bool)newValue)
            {
                behavior.AssociatedObject?.Focus();
            }
        }
    }
}
