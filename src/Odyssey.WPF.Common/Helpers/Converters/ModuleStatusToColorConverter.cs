/*
 * Picks a text or row-background brush for a ModuleStatusRow. Convert reads the parameter to
 * decide which half of the pair from GetColors to return, and GetColors checks the row's status
 * flags before falling back to score bands. All fourteen brushes are shared statics frozen in the
 * static constructor, so the same instances serve every binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Odyssey.WPF.Common.Models.Diagnosis;

namespace Odyssey.WPF.Common.Helpers.Converters;

/// <summary>
/// 모듈별 학습 상태 → 색상 컨버터.
/// ConverterParameter="Background"면 배경 색상 반환 (행 배경용).
/// </summary>
public class ModuleStatusToColorConverter : IValueConverter
{
    // ─── 글씨 색 ─────────────────────────────────────
    private static readonly SolidColorBrush Red     = new(Color.FromRgb(243, 139, 168));
    private static readonly SolidColorBrush Yellow  = new(Color.FromRgb(249, 226, 175));
    private static readonly SolidColorBrush Green   = new(Color.FromRgb(166, 227, 161));
    private static readonly SolidColorBrush Gray    = new(Color.FromRgb(108, 112, 134));
    private static readonly SolidColorBrush White   = new(Color.FromRgb(205, 214, 244));
    private static readonly SolidColorBrush Blue    = new(Color.FromRgb(137, 180, 250));
    private static readonly SolidColorBrush DeepBlue = new(Color.FromRgb(116, 199, 236));

    // ─── 배경 색 (진함) ───────────────────────────────
    private static readonly SolidColorBrush RedBg      = new(Color.FromRgb(92,  30,  42));
    private static readonly SolidColorBrush YellowBg   = new(Color.FromRgb(92,  78,  30));
    private static readonly SolidColorBrush GreenBg    = new(Color.FromRgb(30,  78,  42));
    private static readonly SolidColorBrush GrayBg     = new(Color.FromRgb(49,  50,  68));
    private static readonly SolidColorBrush WhiteBg    = new(Color.FromRgb(69,  71,  90));
    private static readonly SolidColorBrush BlueBg     = new(Color.FromRgb(30,  58,  92));
    private static readonly SolidColorBrush DeepBlueBg = new(Color.FromRgb(30,  74,  92));

    /// <summary>
    /// Freezing makes the shared brushes read-only, which WPF requires before a Freezable can be
    /// used from threads other than the one that created it.
    /// </summary>
    static ModuleStatusToColorConverter()
    {
        Red.Freeze();
        Yellow.Freeze();
        Green.Freeze();
        Gray.Freeze();
        White.Freeze();
        Blue.Freeze();
        DeepBlue.Freeze();
        RedBg.Freeze();
        YellowBg.Freeze();
        GreenBg.Freeze();
        GrayBg.Freeze();
        WhiteBg.Freeze();
        BlueBg.Freeze();
        DeepBlueBg.Freeze();
    }

    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A non-row value gets the gray text brush, even when the Background parameter was given.
        if (value is not ModuleStatusRow row) return Gray;
        // The comparison is exact and case-sensitive, so any other parameter, including null,
        // selects the text brush.
        bool isBg = parameter is string p && p == "Background";
        var (font, bg) = GetColors(row);
        return isBg ? bg : font;
    }

    private static (SolidColorBrush font, SolidColorBrush bg) GetColors(ModuleStatusRow row)
    {
        // Order settles overlaps: the flags are checked before the score, so an in-progress row
        // with BestScore 95 is still blue. The score is used only when all four flags are false;
        // for example 80 gives green, 79 yellow and 59 red.
        if (row.IsReStudying)   return (DeepBlue, DeepBlueBg);
        if (row.IsInProgress)   return (Blue, BlueBg);
        if (row.IsNotStarted)   return (White, WhiteBg);
        if (row.IsReStudy)      return (Gray, GrayBg);
        if (row.BestScore >= 80) return (Green, GreenBg);
        if (row.BestScore >= 60) return (Yellow, YellowBg);
        return (Red, RedBg);
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
