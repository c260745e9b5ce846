/*
 * Holds one grammar unit result with first and final scores, total and correct counts, and a
 * completion time kept as a string.
 */
namespace Odyssey.WPF.Common.Models.Result;

public class GrammarResultPending
{
    public long ResultId { get; set; }
    public int StudentId { get; set; }
    public int UnitNo { get; set; }
    public int ScoreFirst { get; set; }
    public int ScoreFinal { get; set; }
    public int TotalCount { get; set; }
    public int CorrectCount { get; set; }
    public string CompletedAt { get; set; } = "";
}
