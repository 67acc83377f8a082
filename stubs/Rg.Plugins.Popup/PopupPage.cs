// Stand-in for Rg.Plugins.Popup, which is not served: a popup page and the navigation that keeps
// a stack of the shown popups, sending them Appearing and Disappearing.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty HasSystemPaddingProperty =
            BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);

        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public static class PopupNavigation
    {
        static readonly List<PopupPage> Stack = new List<PopupPage>();

        public static IReadOnlyList<PopupPage> PopupStack => Stack;

        internal static void Push(PopupPage page)
        {
            Stack.Add(page);
            page.SendAppearing();
        }

        internal static void Pop()
        {
            var page = Stack[Stack.Count - 1];
            Stack.RemoveAt(Stack.Count - 1);
            page.SendDisappearing();
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;

    public static class NavigationExtensions
    {
        /// <summary>
        /// The animate argument is ignored and the task is already complete, whereas the library
        /// animates the popup and ends the task once it is shown.
        /// </summary>
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            PopupNavigation.Push(page);
            return Task.CompletedTask;
        }

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
        {
            PopupNavigation.Pop();
            return Task.CompletedTask;
        }
    }
}
