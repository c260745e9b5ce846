namespace Odyssey.WPF.Common.Models.Content.Grammar;

/// <summary>
/// 문법 해설 문장 — CONTENT_GRAMMAR_EXPL_SENTENCE 매핑.
/// </summary>
public class GrammarExplSentence
{
    public int    UnitId   { get; set; }
    public int    LineNo   { get; set; }
    public string? LineType { get; set; }
    /// <summary>
    /// Sentence starts as an empty string, while LineType may stay null.
    /// </summary>
    public string Sentence { get; set; } = "";
}
