/*
 * Settable row holder for a reading unit with optional PDF, image and audio URLs and a sentence
 * count. IsActive is an int defaulting to 1, and CreatedDt is stored as text.
 */
namespace Odyssey.WPF.Common.Models.Content.Reading;

/// <summary>
/// Reading 유닛 — Odyssey_Content.Reading_Unit 매핑.
/// </summary>
public class ReadingUnit
{
    public int    UnitId        { get; set; }
    public int    CourseId      { get; set; }
    public int    UnitNo        { get; set; }
    public string UnitTitle     { get; set; } = "";
    public string? PdfUrl       { get; set; }
    public string? ImageUrl     { get; set; }
    public string? AudioUrl     { get; set; }
    public int    TotalSentences { get; set; }
    public int    IsActive      { get; set; } = 1;
    public string CreatedDt     { get; set; } = "";
}
