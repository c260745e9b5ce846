namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// Holds a speaking day's score and counts, plus a list of old and new level pairs for upgrades.
/// </summary>
public class SpeakingResultSummary
{
    public int DayNo        { get; init; }
    public int Score        { get; init; }
    public int CorrectCount { get; init; }
    public int TotalCount   { get; init; }

    public List<(int oldLevel, int newLevel)> GradeUpgrades { get; init; } = new();
}
