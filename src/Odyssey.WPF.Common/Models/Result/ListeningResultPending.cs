namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// Holds one listening unit result: pass values for three steps, nullable first and final scores,
/// total and correct counts, and start and completion times kept as strings.
/// </summary>
public class ListeningResultPending
{
    public long ResultId { get; set; }
    public int StudentId { get; set; }
    public int UnitNo { get; set; }
    public int Step1Passed { get; set; }
    public int Step2Passed { get; set; }
    public int Step3Passed { get; set; }
    public int? ScoreFirst { get; set; }
    public int? ScoreFinal { get; set; }
    public int TotalCount { get; set; }
    public int CorrectCount { get; set; }
    public string StartedAt { get; set; } = "";
    public string CompletedAt { get; set; } = "";
}
