/*
 * Holds one student's mastery of a grammar tag and its review unit schedule.
 */
namespace Odyssey.WPF.Common.Models.Mastery;

/// <summary>
/// 문법 숙달도 (outbox 수신용)
/// </summary>
public class GrammarMastery
{
    public long MasteryId { get; set; }
    public int StudentId { get; set; }
    public string TagCode { get; set; } = "";
    public int Mastery { get; set; }
    public int NextReviewUnit { get; set; }
    /// <summary>
    /// Nullable, unlike NextReviewUnit.
    /// </summary>
    public int? LastReviewedUnit { get; set; }
}
