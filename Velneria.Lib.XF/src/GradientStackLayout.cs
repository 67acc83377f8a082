using Xamarin.Forms;

namespace Velneria.Lib.XF
{
    /// <summary>
    /// A stack layout that the platform renderer draws over a dark gradient, so that white text
    /// stays readable on top of album art.
    /// </summary>
    public class GradientStackLayout : StackLayout
    {
    }
}
