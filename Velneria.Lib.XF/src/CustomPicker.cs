using Xamarin.Forms;

namespace Velneria.Lib.XF
{
    /// <summary>
    /// A picker that the platform renderer draws in the app's own style.
    /// </summary>
    public class CustomPicker : Picker
    {
    }
}
