/*
 * Shows an element only when the bound int equals the int parsed from the string
 * ConverterParameter: value 2 with "2" gives Visible, with "3" Collapsed. A non-int value or a
 * missing or non-numeric parameter collapses it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Odyssey.WPF.Common.Helpers.Converters
{
    /// <summary>
    /// Step 번호와 파라미터를 비교해 Visibility 반환.
    /// </summary>
    public class StepToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int step && parameter is string stepStr && int.TryParse(stepStr, out int targetStep))
                return step == targetStep ? Visibility.Visible : Visibility.Collapsed;

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
