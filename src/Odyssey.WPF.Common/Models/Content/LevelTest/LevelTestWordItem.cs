namespace Odyssey.WPF.Common.Models.Content.LevelTest;

/// <summary>
/// LevelTest_Word 테이블 한 행 — Odyssey_Content 의 Word 단계 문항.
/// AllowedMeanings 는 같은 Level 의 모든 PrimaryMeaning + NULL 1개.
/// </summary>
public class LevelTestWordItem
{
    public int    WordId          { get; set; }
    public int    Level           { get; set; }
    public string Word            { get; set; } = string.Empty;
    public string PrimaryMeaning  { get; set; } = string.Empty;
    /// <summary>
    /// AllowedMeanings starts as an empty list, so it is not null unless a setter replaces it.
    /// </summary>
    public List<string> AllowedMeanings { get; set; } = [];
}
