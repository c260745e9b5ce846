/*
 * Holds one completed level test submission for a pending list: its code, the student's name and
 * grade, the completion time, and the final word, grammar and reading levels.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class LevelTestPendingItem
{
    public int      SubmissionId      { get; set; }
    public string   SubmissionCode    { get; set; } = string.Empty;
    public string   StudentName       { get; set; } = string.Empty;
    public string   Grade             { get; set; } = string.Empty;
    public DateTime CompletedAt       { get; set; }
    public int      WordFinalLevel    { get; set; }
    public int      GrammarFinalLevel { get; set; }
    public int      ReadingFinalLevel { get; set; }
}
