/*
 * Plain data holder for one answer text, keyed by AnswerId and linked by GrammarId.
 */
namespace Odyssey.WPF.Common.Models.Content.Grammar;

/// <summary>
/// 비객관식(서술형) 정답.
/// </summary>
public class GrammarAnswer
{
    public int    AnswerId   { get; set; }
    public int    GrammarId  { get; set; }
    public string AnswerText { get; set; } = "";
}
