/*
 * Holds one grammar review question: its tag code and difficulty, an optional direction and
 * example, up to five optional choices, four optional comment fields numbered 2 to 5, and the
 * answer stored as text.
 */
namespace Odyssey.WPF.Common.Models.Content.Grammar;

/// <summary>
/// 그래마 복습 문항 — CONTENT_GRAMMAR_REVIEW_LIST 매핑.
/// </summary>
public class GrammarReviewItem
{
    public int    ReviewId   { get; set; }
    public string TagCode    { get; set; } = "";
    public int    Difficulty { get; set; }
    public int    CNum       { get; set; }
    public string? Direction  { get; set; }
    public string? Example    { get; set; }
    public string? Choice1    { get; set; }
    public string? Choice2    { get; set; }
    public string? Choice3    { get; set; }
    public string? Choice4    { get; set; }
    public string? Choice5    { get; set; }
    public string? Comment2   { get; set; }
    public string? Comment3   { get; set; }
    public string? Comment4   { get; set; }
    public string? Comment5   { get; set; }
    public string? Answer     { get; set; }
}
