namespace Odyssey.WPF.Common.Models.Content.LevelTest;

/// <summary>
/// LevelTest_Reading 테이블 한 행 — Odyssey_Content 의 Reading 단계 문장별 항목.
/// </summary>
public class LevelTestReadingItem
{
    public int    ReadingId          { get; set; }
    public int    Level              { get; set; }
    /// <summary>
    /// Both text fields start as empty strings rather than null.
    /// </summary>
    public string Sentence           { get; set; } = string.Empty;
    public string PrimaryTranslation { get; set; } = string.Empty;
}
