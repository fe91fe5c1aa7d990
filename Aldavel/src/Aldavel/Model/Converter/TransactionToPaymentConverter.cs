/*
 * Maps a decimal to true when it is zero or positive, and maps a bool back to the int 1 or -1; any
 * other input gives false or 0.
 */
using System;
using System.Globalization;

namespace Aldavel.Model.Converter;

public class TransactionToPaymentConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is decimal)
        {
            return 0 <= (decimal)value;
        }
        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool)
        {
            return (bool)value ? 1 : -1;
        }
        return 0;
    }
}
