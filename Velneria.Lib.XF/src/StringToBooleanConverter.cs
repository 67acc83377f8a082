/*
 * Turns a bound string into true when it has at least one character, so whitespace still counts as
 * content; converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Velneria.Lib.XF
{
    public class StringToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// The direct cast throws InvalidCastException for a value that is not a string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            string.IsNullOrEmpty((string)value) ? false : true;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotImplementedException();
    }
}
