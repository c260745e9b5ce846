namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// Holds one level test submission's identity, student profile, start level, the final level for
/// each of the word, grammar and reading areas, and its start and completion times.
/// </summary>
public class LevelTestDetailHeader
{
    public int SubmissionId { get; set; }
    public string SubmissionCode { get; set; } = string.Empty;
    public string StudentName { get; set; } = string.Empty;
    public string Grade { get; set; } = string.Empty;
    public string StudyPeriod { get; set; } = string.Empty;
    public string SelfLevel { get; set; } = string.Empty;
    public int StartLevel { get; set; }
    public int WordFinalLevel { get; set; }
    public int GrammarFinalLevel { get; set; }
    public int ReadingFinalLevel { get; set; }
    public DateTime StartedAt { get; set; }
    public DateTime CompletedAt { get; set; }
}
