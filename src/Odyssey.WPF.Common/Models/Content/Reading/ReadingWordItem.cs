/*
 * Settable holder for one reading-unit word with its meaning, optional part of speech and audio,
 * and a WordType string defaulting to SINGLE. The nullable SentenceId, WordIndex and Decomp stay
 * null unless a caller fills them.
 */
namespace Odyssey.WPF.Common.Models.Content.Reading;

public class ReadingWordItem
{
    public int     WordId     { get; set; }
    public int     UnitId     { get; set; }
    public int     WordNo     { get; set; }
    public string  Word       { get; set; } = "";
    public string  Meaning    { get; set; } = "";
    public string? Pos        { get; set; }   // 품사 (noun, verb, adj...)
    public string  WordType   { get; set; } = "SINGLE";  // SINGLE/PHRASE/IDIOM/COLLOCATION
    public string? AudioUrl   { get; set; }
    public int     IsActive   { get; set; } = 1;
    public string  CreatedDt  { get; set; } = "";

    // 컨텍스트 연동 (Word 테이블에서 조인)
    public int?    SentenceId { get; set; }
    public int?    WordIndex  { get; set; }
    public string? Decomp     { get; set; }
}
