/*
 * Holds one reading unit result: student, course and unit, nullable values for six steps with step
 * 2 a pass value, a nullable final score, and the completion time.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class ReadingResultPending
{
    public long ResultId { get; set; }
    public int StudentId { get; set; }
    public int CourseId { get; set; }
    public int UnitNo { get; set; }
    public int? Step1Score { get; set; }
    public int? Step2Passed { get; set; }
    public int? Step3Score { get; set; }
    public int? Step4Score { get; set; }
    public int? Step5Score { get; set; }
    public int? Step6Score { get; set; }
    public int? ScoreFinal { get; set; }
    public string CompletedAt { get; set; } = "";
}
