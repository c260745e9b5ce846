/*
 * Holds one speaking status for a student and sentence, set only at initialization: count, mastery
 * percent, a graduated flag, the unit it was created at, last and next review units, and
 * timestamps kept as strings.
 */
namespace Odyssey.WPF.Common.Models.Session;

public class SpeakingStatus
{
    public int     StatusId           { get; init; }
    public int     StudentId          { get; init; }
    public int     SentenceId         { get; init; }
    public int     Count              { get; init; } // 0~2
    public int     MasteryPercent     { get; init; } // count × 10
    public bool    Graduated          { get; init; }
    public int     CreatedUnitNo      { get; init; } // 학생 진도 기준
    public int?    LastReviewedUnit   { get; init; }
    public int     NextReviewUnit     { get; init; }
    public string? LastUpdatedAt      { get; init; }
    public string  CreatedAt          { get; init; } = "";
}
