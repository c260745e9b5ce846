/*
 * Holds one reading unit result record: ids, times kept as strings, completion and sent flags
 * stored as ints, nullable values for six steps, and a nullable final score.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class ReadingResult
{
    public int ResultId { get; set; }
    public int StudentId { get; set; }
    public int AcademyId { get; set; }
    public int CourseId { get; set; }
    public int UnitNo { get; set; }
    public string StartedAt { get; set; } = "";
    public string? CompletedAt { get; set; }
    public int IsCompleted { get; set; }

    /// <summary>
    /// Step 2 holds a pass value rather than a score, and every step value is nullable.
    /// </summary>
    public int? Step1Score { get; set; }
    public int? Step2Passed { get; set; }
    public int? Step3Score { get; set; }
    public int? Step4Score { get; set; }
    public int? Step5Score { get; set; }
    public int? Step6Score { get; set; }

    public int? ScoreFinal { get; set; }
    public int IsSent { get; set; }
    public string? SentAt { get; set; }

    public string CreatedAt { get; set; } = "";
}
