namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 쓰기 스피킹 로그 전송용 아이템 (MiniServer POST target_db='log_write_speaking' 형식)
/// </summary>
public class WritingLogSpeakingSendItem
{
    /// <summary>
    /// LogId is the one field the speaking entry lacks; all the others match by name and type.
    /// </summary>
    public int LogId { get; set; }
    public int StudentId { get; set; }
    public int SentenceId { get; set; }
    public int ExamStep { get; set; }
    public int IsCorrect { get; set; }
    public int Score { get; set; }
    public string RecognizedText { get; set; }
    public int? MatchRate { get; set; }
    public string AnsweredAt { get; set; } = "";
}
