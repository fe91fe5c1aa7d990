/*
 * Binds visibility inverted from a bool: true collapses the element and false shows it.
 * ConvertBack returns true for any value other than Visible, including Hidden.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Aldavel.ViewModel.Tables
{
    public class InverseBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Visibility)value != Visibility.Visible;
        }
    }
}
