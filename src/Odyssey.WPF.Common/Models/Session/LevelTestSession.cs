/*
 * Holds the state of one level test: academy and submission codes, the student profile and start
 * level, the final level per area, a nullable completion time, and a list of log entries.
 */
using Odyssey.WPF.Common.Models.Log;

namespace Odyssey.WPF.Common.Models.Session;

public class LevelTestSession
{
    public string AcademyCode     { get; set; } = string.Empty;
    public string SubmissionCode  { get; set; } = string.Empty;
    public string StudentName     { get; set; } = string.Empty;
    public string Grade           { get; set; } = string.Empty;
    public string StudyPeriod     { get; set; } = string.Empty;
    public string SelfLevel       { get; set; } = string.Empty;
    public string StartedAt       { get; set; } = string.Empty;
    public int    StartLevel      { get; set; }

    /// <summary>
    /// 측정 완료 후 상담 화면에서 Response에 사용.
    /// 측정 중(화면 1)에는 0.
    /// </summary>
    public long   SubmissionId    { get; set; }
    public int    WordFinalLevel    { get; set; }
    public int    GrammarFinalLevel { get; set; }
    public int    ReadingFinalLevel { get; set; }
    public string? CompletedAt      { get; set; }   // 상담 화면에서 조회용

    /// <summary>
    /// Logs is get-only, so entries are added to this one list and the list itself cannot be
    /// replaced.
    /// </summary>
    public List<LevelTestLogEntry> Logs { get; } = new();
}
