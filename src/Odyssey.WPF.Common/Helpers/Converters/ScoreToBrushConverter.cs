/*
 * Colors a score by the last integer found in the value's text. Convert turns the value into a
 * string, takes the final regex match of an optional minus sign followed by digits, and maps it to
 * one of four shared frozen brushes using the 80 and 60 thresholds.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Media;

namespace Odyssey.WPF.Common.Helpers.Converters;

/// <summary>
/// 점수 문자열에서 마지막 숫자를 추출하여 상담일지 기준 색상 브러시로 변환.
///   80 이상 초록 / 60 이상~80 미만 주황 / 60 미만 빨강
/// 점수 문자열 빈 값 / 숫자 없음 → Gray.
/// </summary>
public class ScoreToBrushConverter : IValueConverter
{
    private static readonly SolidColorBrush GoodBrush     = new((Color)ColorConverter.ConvertFromString("#A6E3A1")!);
    private static readonly SolidColorBrush MidBrush      = new((Color)ColorConverter.ConvertFromString("#F9E2AF")!);
    private static readonly SolidColorBrush BadBrush      = new((Color)ColorConverter.ConvertFromString("#F38BA8")!);
    private static readonly SolidColorBrush FallbackBrush = new((Color)ColorConverter.ConvertFromString("#A6ADC8")!);

    static ScoreToBrushConverter()
    {
        GoodBrush.Freeze();
        MidBrush.Freeze();
        BadBrush.Freeze();
        FallbackBrush.Freeze();
    }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is null) return FallbackBrush;
        string s = value.ToString()!;
        if (string.IsNullOrWhiteSpace(s)) return FallbackBrush;

        // Only the last match counts: "72 / 85" yields 85 and the good brush, while "-5" parses as
        // a negative score and gets the bad brush.
        var matches = Regex.Matches(s, @"-?\d+");
        if (matches.Count == 0) return FallbackBrush;
        // A digit run too long for int fails TryParse and returns the fallback brush instead of
        // throwing.
        if (!int.TryParse(matches[^1].Value, out int score)) return FallbackBrush;
        if (score >= 80) return GoodBrush;
        if (score >= 60) return MidBrush;
        return BadBrush;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
