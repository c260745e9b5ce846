namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 쓰기 로그 전송용 아이템 (MiniServer POST target_db='log_write' 형식)
/// </summary>
public class WritingLogSendItem
{
    /// <summary>
    /// Declared int, narrower than the long LogId on WritingLogEntry.
    /// </summary>
    public int LogId { get; set; }
    public int StudentId { get; set; }
    public int SentenceId { get; set; }
    public int ExamStep { get; set; }
    /// <summary>
    /// IsCorrect stays an int flag, as it is in the entry.
    /// </summary>
    public int IsCorrect { get; set; }
    public int Score { get; set; }
    public string GradingSource { get; set; } = "";
    public string StudentAnswer { get; set; }
    public string AnsweredAt { get; set; } = "";
}
