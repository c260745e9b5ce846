/*
 * Holds one grammar question row: up to five choice slots, per-slot tags and comments, and an
 * answer string. Two computed properties classify the item by CNum, and GetChoices gathers the
 * filled choice slots. CNum 1–3 counts as multiple choice and 4–5 as short answer, while any other
 * value, such as 0, is neither.
 */
namespace Odyssey.WPF.Common.Models.Content.Grammar;

/// <summary>
/// 그래마 퀴즈 문항.
/// </summary>
public class GrammarItem
{
    public int    GrammarId  { get; set; }
    public int    CNum       { get; set; }
    public int    GroupNo    { get; set; }
    public int    QueNo      { get; set; }
    public string TagCode    { get; set; } = "";
    public string? Direction  { get; set; }
    public string? Example    { get; set; }
    public string? Choice1    { get; set; }
    public string? Choice2    { get; set; }
    public string? Choice3    { get; set; }
    public string? Choice4    { get; set; }
    public string? Choice5    { get; set; }
    public string? Tag2       { get; set; }
    public string? Tag3       { get; set; }
    public string? Tag4       { get; set; }
    public string? Tag5       { get; set; }
    public string? Comment2   { get; set; }
    public string? Comment3   { get; set; }
    public string? Comment4   { get; set; }
    public string? Comment5   { get; set; }
    public string? Answer     { get; set; }
    public string  DelFlag    { get; set; } = "N";
    public string? RegDate    { get; set; }

    /// <summary>CNum ≤ 3 → 객관식</summary>
    public bool IsMultipleChoice => CNum is >= 1 and <= 3;

    /// <summary>CNum == 4 or 5 → 서술형</summary>
    public bool IsShortAnswer => CNum is 4 or 5;

    /// <summary>객관식 보기 목록 (빈 값 제외)</summary>
    public System.Collections.Generic.List<string> GetChoices()
    {
        // Slots keep their order but blank ones are skipped, so with Choice2 empty the list starts
        // Choice1, Choice3, and list indexes no longer match slot numbers.
        var list = new System.Collections.Generic.List<string>();
        if (!string.IsNullOrWhiteSpace(Choice1)) list.Add(Choice1);
        if (!string.IsNullOrWhiteSpace(Choice2)) list.Add(Choice2);
        if (!string.IsNullOrWhiteSpace(Choice3)) list.Add(Choice3);
        if (!string.IsNullOrWhiteSpace(Choice4)) list.Add(Choice4);
        if (!string.IsNullOrWhiteSpace(Choice5)) list.Add(Choice5);
        return list;
    }
}
