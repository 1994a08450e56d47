using System;
using System.Globalization;
using Xamarin.Forms;

namespace Lanvelio.Converters
{
    /// <summary>
    /// Shows a whole number in an entry; text that is not a whole number is read back as 0.
    /// </summary>
    public class StringToInt32Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return int.TryParse(value as string, NumberStyles.Integer, culture, out int result) ? result : 0;
        }
    }
}
