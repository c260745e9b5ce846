namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// Holds one word session result: level, unit, session type, total and correct counts, first and
/// final scores, the completion time, and an Inning that starts at 1.
/// </summary>
public class WordResultPending
{
    public long ResultId { get; set; }
    public int StudentId { get; set; }
    public int Level { get; set; }
    public int UnitNo { get; set; }
    public string SessionType { get; set; } = "";
    public int TotalCount { get; set; }
    public int CorrectCount { get; set; }
    public int ScoreFinal { get; set; }
    public int ScoreFirst { get; set; }
    public string CompletedAt { get; set; } = "";
    public int Inning { get; set; } = 1;
}
