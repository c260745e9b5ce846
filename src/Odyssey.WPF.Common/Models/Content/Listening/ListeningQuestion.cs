/*
 * Holds one listening question: its unit and question number, an optional direction and audio clip
 * URL, up to five optional options, and the answer as an integer.
 */
namespace Odyssey.WPF.Common.Models.Content.Listening;

/// <summary>
/// Listening 문항 — Odyssey_Content.Listening_List 매핑.
/// </summary>
public class ListeningQuestion
{
    public int    ListId       { get; set; }
    public int    UnitId       { get; set; }
    public int    QueNo        { get; set; }
    public string? Direction    { get; set; }
    public string? AudioClipUrl { get; set; }
    public string? Option1      { get; set; }
    public string? Option2      { get; set; }
    public string? Option3      { get; set; }
    public string? Option4      { get; set; }
    public string? Option5      { get; set; }
    public int    Answer       { get; set; }
    /// <summary>
    /// A new object starts as active (1); the flag is an int, not a bool.
    /// </summary>
    public int    IsActive     { get; set; } = 1;
    public string CreatedDt    { get; set; } = "";
}
