/*
 * Settable row holder for one grammar level-test question: id, level, batch and question numbers,
 * type, direction, question text and primary answer. Its strings default to empty rather than
 * null.
 */
namespace Odyssey.WPF.Common.Models.Content.LevelTest;

/// <summary>
/// LevelTest_Grammar 테이블 한 행 — Odyssey_Content 의 Grammar 레벨테스트 항목.
/// </summary>
public class LevelTestGrammarItem
{
    public int    GrammarId       { get; set; }
    public int    Level           { get; set; }
    public int    BatchNo         { get; set; }
    public int    QuestionNo      { get; set; }
    public string QuestionType    { get; set; } = string.Empty;
    public string Direction       { get; set; } = string.Empty;
    public string QuestionText    { get; set; } = string.Empty;
    public string PrimaryAnswer   { get; set; } = string.Empty;
}
