/*
 * Holds one speaking log row as init-only values, fixed once the object is built.
 */
namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 스피킹 로그 원본 엔티티 (speaking_study.db speaking_log 테이블)
/// </summary>
public class SpeakingLogEntry
{
    public int SentenceId { get; init; }
    public string Step { get; init; } = "";
    public string RecognizedText { get; init; }
    /// <summary>
    /// Null leaves match rate, correctness or mastery unrecorded for a step.
    /// </summary>
    public int? MatchRate { get; init; }
    public bool? IsCorrect { get; init; }
    public int? MasteryBefore { get; init; }
    public int? MasteryAfter { get; init; }
    public string AnsweredAt { get; init; } = "";
}
