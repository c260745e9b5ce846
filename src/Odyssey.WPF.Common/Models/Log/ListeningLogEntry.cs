/*
 * Holds one listening answer, tied to a result through ResultId and located by ListId and QueNo.
 */
namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 듣기 학습 로그 원본 엔티티
/// </summary>
public class ListeningLogEntry
{
    public long LogId { get; set; }
    public long ResultId { get; set; }
    public int StudentId { get; set; }
    public int ListId { get; set; }
    public int QueNo { get; set; }
    public string StudentAnswer { get; set; }
    public bool IsCorrect { get; set; }
    /// <summary>
    /// Defaults to 1 when nothing assigns it.
    /// </summary>
    public int ExamStep { get; set; } = 1;
    public string AnsweredAt { get; set; } = "";
}
