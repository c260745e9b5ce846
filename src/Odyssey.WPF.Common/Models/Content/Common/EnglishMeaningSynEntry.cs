namespace Odyssey.WPF.Common.Models.Content.Common;

/// <summary>
/// 영의어동사 — 영어 의미 그룹 personal 선택지.
/// RandomType=77 시 통합 풀에 합류하며 Order=0 (통박 등록 우선).
/// </summary>
public class EnglishMeaningSynEntry
{
    public int    GroupId { get; set; }
    /// <summary>
    /// Defaults to empty so a missing word never surfaces as null.
    /// </summary>
    public string Word    { get; set; } = "";
}
