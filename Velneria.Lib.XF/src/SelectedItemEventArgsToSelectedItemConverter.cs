/*
 * Unwraps a SelectedItemChangedEventArgs into its SelectedItem, so a binding receives the item
 * itself; converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Velneria.Lib.XF
{
    public class SelectedItemEventArgsToSelectedItemConverter : IValueConverter
    {
        /// <summary>
        /// Any other value becomes null through as, and reading SelectedItem on it throws
        /// NullReferenceException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (value as SelectedItemChangedEventArgs).SelectedItem;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotImplementedException();
    }
}
