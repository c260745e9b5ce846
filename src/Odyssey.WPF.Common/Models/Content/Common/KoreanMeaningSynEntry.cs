namespace Odyssey.WPF.Common.Models.Content.Common;

/// <summary>
/// 한의영동사형 — 한국어 의미 그룹 personal 선택지.
/// 다른 한글 모듈 (한의어동사) 에서 3지선다 distractor 로 사용.
/// </summary>
public class KoreanMeaningSynEntry
{
    /// <summary>KOREAN_MEANING_GROUP.GROUP_ID (0=기본값, 1=직접입력)</summary>
    public int GroupId { get; set; }

    /// <summary>동의어 (예: '생계', '벌이', '생활비')</summary>
    public string Word { get; set; } = "";
}
