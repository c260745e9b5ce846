namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 쓰기 스피킹 로그 원본 엔티티 (log_write_speaking 테이블)
/// </summary>
public class WritingLogSpeakingEntry
{
    /// <summary>
    /// Has no LogId; WritingLogSpeakingSendItem adds one alongside these fields.
    /// </summary>
    public int StudentId { get; set; }
    public int SentenceId { get; set; }
    public int ExamStep { get; set; }
    public int IsCorrect { get; set; }
    public int Score { get; set; }
    public string RecognizedText { get; set; }
    public int? MatchRate { get; set; }
    public string AnsweredAt { get; set; } = "";
}
