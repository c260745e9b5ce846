/*
 * Holds one answered level test question: level, batch and phase, the question and its answers
 * (question text and correct answer may be null), correctness, an optional time spent, and the
 * answer time.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class LevelTestDetailLogItem
{
    public int Level { get; set; }
    public int BatchNo { get; set; }
    public string Phase { get; set; } = string.Empty;
    public int QuestionId { get; set; }
    public string? QuestionText { get; set; }
    public string? CorrectAnswer { get; set; }
    public string StudentAnswer { get; set; } = string.Empty;
    public bool IsCorrect { get; set; }
    public int? TimeSpentSec { get; set; }
    public DateTime AnsweredAt { get; set; }
}
