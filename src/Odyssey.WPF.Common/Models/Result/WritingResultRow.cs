/*
 * Holds one writing result row with writing scores only, plus IsSent and SentAt.
 */
namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// 쓰기 학습 결과 데이터
/// </summary>
public class WritingResultRow
{
    public int ResultId { get; set; }
    public int StudentId { get; set; }
    public string StartedAt { get; set; } = "";
    public int UnitNo { get; set; }
    public int Step1Passed { get; set; }
    public int Step2Passed { get; set; }
    public int Step3Passed { get; set; }
    public int? WriteScoreFirst { get; set; }
    public int? WriteScoreFinal { get; set; }
    public int WriteTotalCount { get; set; }
    public int WriteCorrectCount { get; set; }
    /// <summary>
    /// Nullable string annotations mark CompletedAt and SentAt as possibly null, unlike the
    /// empty-text defaults elsewhere.
    /// </summary>
    public string? CompletedAt { get; set; }
    public int IsSent { get; set; }
    public string? SentAt { get; set; }
}
