/*
 * Adds a typed GetValue to Xamarin.Forms bindable objects, which casts the stored property value
 * to T, so a wrong T fails at the cast.
 */
using Xamarin.Forms;

namespace Velneria.Jukebox.Extensions
{
    public static class BindableObjectExtensions
    {
        public static T GetValue<T>(this BindableObject bindableObject, BindableProperty property)
        {
            return (T)bindableObject.GetValue(property);
        }
    }
}
