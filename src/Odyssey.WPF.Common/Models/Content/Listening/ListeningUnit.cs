/*
 * Settable row holder for a listening unit. IsActive is an int that starts at 1, and CreatedDt is
 * kept as a string rather than a date.
 */
namespace Odyssey.WPF.Common.Models.Content.Listening;

/// <summary>
/// Listening 유닛(워크시트 단위) — Odyssey_Content.Listening_Unit 매핑.
/// </summary>
public class ListeningUnit
{
    public int    UnitId      { get; set; }
    public int    CourseId    { get; set; }
    public int    UnitNo      { get; set; }
    public string UnitTitle   { get; set; } = "";
    public string? Description { get; set; }
    public int    IsActive    { get; set; } = 1;
    public string CreatedDt   { get; set; } = "";
}
