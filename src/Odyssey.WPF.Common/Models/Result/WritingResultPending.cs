/*
 * Holds one writing result with both writing and speaking score sets; nullable first and final
 * scores allow a result without those scores.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class WritingResultPending
{
    public long ResultId { get; set; }
    public int StudentId { get; set; }
    public string StartedAt { get; set; } = "";
    public string CompletedAt { get; set; } = "";
    public int UnitNo { get; set; }
    /// <summary>
    /// Step passes are stored as ints, not bools; no range is enforced here.
    /// </summary>
    public int Step1Passed { get; set; }
    public int Step2Passed { get; set; }
    public int Step3Passed { get; set; }
    public int? WriteScoreFirst { get; set; }
    public int? WriteScoreFinal { get; set; }
    public int WriteTotalCount { get; set; }
    public int WriteCorrectCount { get; set; }
    public int? SpeakScoreFirst { get; set; }
    public int? SpeakScoreFinal { get; set; }
    public int SpeakTotalCount { get; set; }
    public int SpeakCorrectCount { get; set; }
}
