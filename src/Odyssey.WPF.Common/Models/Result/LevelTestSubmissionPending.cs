/*
 * Holds one level test submission record with academy and submission codes, the student profile,
 * the start level, nullable final levels per area, and times kept as strings.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class LevelTestSubmissionPending
{
    public long SubmissionId { get; set; }
    public string AcademyCode { get; set; } = "";
    public string SubmissionCode { get; set; } = "";
    public string StudentName { get; set; } = "";
    public string Grade { get; set; } = "";
    public string StudyPeriod { get; set; } = "";
    public string SelfLevel { get; set; } = "";
    public int StartLevel { get; set; }
    /// <summary>
    /// Each final level may be null, so a reader has to handle a missing value for each area
    /// separately.
    /// </summary>
    public int? WordFinalLevel { get; set; }
    public int? GrammarFinalLevel { get; set; }
    public int? ReadingFinalLevel { get; set; }
    public string StartedAt { get; set; } = "";
    public string? CompletedAt { get; set; }
}
