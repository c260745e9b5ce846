/*
 * Maps a bool binding to one of two strings for an expand/collapse marker. Convert gets the pair
 * from ParseParameter and picks the first only when the value is a boxed true, so null or any
 * non-bool value shows the collapsed string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Odyssey.WPF.Common.Helpers.Converters;

/// <summary>
/// bool → 아코디언 화살표 변환.
/// ConverterParameter: "EXPANDED|COLLAPSED" (예: "▲|▼").
/// 파라미터가 없으면 기본 "▼|▶" 사용.
/// </summary>
public class BoolToArrowConverter : IValueConverter
{
    private const string DefaultExpanded  = "▼";
    private const string DefaultCollapsed = "▶";

    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        var (expanded, collapsed) = ParseParameter(parameter);

        return value is bool b && b ? expanded : collapsed;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();

    private static (string, string) ParseParameter(object? parameter)
    {
        if (parameter is string s && s.Contains('|'))
        {
            var parts = s.Split('|');
            // Exactly one '|' is needed: "a|b|c" splits into three parts and falls back to the
            // defaults, while "|" alone yields two empty strings.
            if (parts.Length == 2) return (parts[0], parts[1]);
        }
        return (DefaultExpanded, DefaultCollapsed);
    }
}
