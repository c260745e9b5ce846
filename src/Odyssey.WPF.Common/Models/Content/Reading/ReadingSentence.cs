using System.Text.Json;

namespace Odyssey.WPF.Common.Models.Content.Reading;

/// <summary>
/// Reading 문장 — 전역 SentenceId (UnitId는 FK, QueNo는 유닛 내 순번).
/// EngChunk / KorChunk / SyntaxChunk 는 JSON 배열 문자열 (예: ["chunk1","chunk2"]).
/// </summary>
public class ReadingSentence
{
    public int      SentenceId  { get; set; }
    public int      UnitId      { get; set; }
    public int      QueNo       { get; set; }           // Reading_Syntax.QueNo (유닛 내 순번)
    public string   EngText     { get; set; } = "";
    public string   EngChunk    { get; set; } = "";     // JSON 배열
    public string   KorText     { get; set; } = "";
    public string   KorChunk    { get; set; } = "";     // JSON 배열
    public string   SyntaxChunk { get; set; } = "";     // JSON 배열
    public double?  AudioStart  { get; set; }
    public double?  AudioEnd    { get; set; }
    public int      IsActive    { get; set; } = 1;
    public string   CreatedDt   { get; set; } = "";

    /// <summary>EngChunk JSON → string[] 변환</summary>
    public string[] GetEngChunks() => DeserializeArray(EngChunk);

    /// <summary>KorChunk JSON → string[] 변환</summary>
    public string[] GetKorChunks() => DeserializeArray(KorChunk);

    /// <summary>SyntaxChunk JSON → string[] 변환</summary>
    public string[] GetSyntaxChunks() => DeserializeArray(SyntaxChunk);

    /// <summary>WordPlus JSON 배열 문자열 (DB: Reading_Sentence.WordPlus)</summary>
    public string WordPlus { get; set; }

    /// <summary>
    /// WordPlus has no initializer and may be null. DeserializeArray treats null like blank.
    /// </summary>
    public string[] GetWordPlus() => DeserializeArray(WordPlus);

    /// <summary>
    /// Null, blank, malformed JSON and the literal "null" all yield an empty array, so callers
    /// never receive null.
    /// </summary>
    private static string[] DeserializeArray(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) return [];
        try
        {
            // For example, ["a","b"] becomes a two-element array, while "null" deserializes to
            // null and becomes empty.
            return JsonSerializer.Deserialize<string[]>(json) ?? [];
        }
        catch (JsonException)
        {
            return [];
        }
    }
}
