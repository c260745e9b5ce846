/*
 * Holds one level-test answer as read from storage, and a send shape with the same answer fields
 * minus SubmissionId; neither type converts to the other.
 */
namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 레벨테스트 로그 원본 엔티티
/// </summary>
public class LevelTestLogEntry
{
    public long LogId { get; set; }
    public long SubmissionId { get; set; }
    public int Level { get; set; }
    public int BatchNo { get; set; }
    public int QuestionId { get; set; }
    public string StudentAnswer { get; set; }
    public bool IsCorrect { get; set; }
    public string Phase { get; set; } = string.Empty;
    /// <summary>
    /// Nullable, so an answer with no recorded time stays distinct from zero seconds.
    /// </summary>
    public int? TimeSpentSec { get; set; }
    public string AnsweredAt { get; set; } = string.Empty;
}

/// <summary>
/// 레벨테스트 로그 전송용 아이템 (submission_id 제외)
/// </summary>
public class LevelTestLogSendItem
{
    public long LogId { get; set; }
    public int Level { get; set; }
    public int BatchNo { get; set; }
    public int QuestionId { get; set; }
    public string StudentAnswer { get; set; }
    public bool IsCorrect { get; set; }
    /// <summary>
    /// Phase and AnsweredAt start as empty text, as in the source entry, so they are never null by
    /// default.
    /// </summary>
    public string Phase { get; set; } = "";
    public int? TimeSpentSec { get; set; }
    public string AnsweredAt { get; set; } = "";
}
