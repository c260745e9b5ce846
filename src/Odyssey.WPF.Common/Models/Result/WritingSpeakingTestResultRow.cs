/*
 * Holds one row of a writing speaking test result for display.
 */
namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// 쓰기 스피킹시험 결과 행
/// </summary>
public class WritingSpeakingTestResultRow
{
    public int RowNo { get; set; }
    public string SentenceKo { get; set; } = "";
    public string SentenceEn { get; set; } = "";
    public string RecognizedText { get; set; } = "";
    public bool IsCorrect { get; set; }
    public int Score { get; set; }

    /// <summary>
    /// Both follow IsCorrect alone: check and green when true, cross and red when false.
    /// </summary>
    public string CorrectMark => IsCorrect ? "✓" : "✗";
    public string MarkColor => IsCorrect ? "#7ED321" : "#E74C3C";
}
