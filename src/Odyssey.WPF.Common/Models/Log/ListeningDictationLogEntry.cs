/*
 * Holds one dictation attempt for a sentence, keyed by LogId and tied to a result through
 * ResultId; StudentInput may be null.
 */
namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 듣기 받아쓰기 로그 원본 엔티티 (listening_log_dictation)
/// </summary>
public class ListeningDictationLogEntry
{
    public long LogId { get; set; }
    public long ResultId { get; set; }
    public int StudentId { get; set; }
    public int SentenceId { get; set; }
    public int AttemptCount { get; set; }
    public bool IsCorrect { get; set; }
    public string StudentInput { get; set; }
    public string AnsweredAt { get; set; } = "";
}
