/*
 * Holds one writing answer row; IsCorrect is an int here, not a bool.
 */
namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 쓰기 학습 로그 원본 엔티티 (log_write 테이블)
/// </summary>
public class WritingLogEntry
{
    public long LogId { get; set; }
    public long ResultId { get; set; }
    public int StudentId { get; set; }
    public int SentenceId { get; set; }
    public int ExamStep { get; set; }
    public int IsCorrect { get; set; }
    public int Score { get; set; }
    /// <summary>
    /// Defaults to empty text, never null, while StudentAnswer may stay null.
    /// </summary>
    public string GradingSource { get; set; } = "";
    public string StudentAnswer { get; set; }
    public string AnsweredAt { get; set; } = "";
}
