using System;
using System.Globalization;
using Xamarin.Forms;

namespace Lanvelio.Converters
{
    /// <summary>
    /// True when a list holds at least one item.
    /// </summary>
    public class CountToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int count && count > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
