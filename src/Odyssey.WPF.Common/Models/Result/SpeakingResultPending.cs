namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// Holds one speaking unit result: level, test mode flag, counts for steps 1 and 2, total and
/// correct counts for step 3, the final score, a mastery increase count, and start and completion
/// times.
/// </summary>
public class SpeakingResultPending
{
    public long   ResultId        { get; set; }
    public int    StudentId       { get; set; }
    public int    UnitNo          { get; set; }
    public int    Level           { get; set; }
    public bool   IsTestMode      { get; set; }
    public int    Step1Count      { get; set; }
    public int    Step2Count      { get; set; }
    public int    Step3Total      { get; set; }
    public int    Step3Correct    { get; set; }
    public int    ScoreFinal      { get; set; }
    public int    MasteryUpCount  { get; set; }
    public string StartedAt       { get; set; } = "";
    public string CompletedAt     { get; set; } = "";
}
