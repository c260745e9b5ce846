namespace Odyssey.WPF.Common.Models.Content.Grammar;

/// <summary>
/// Grammar 유닛 (DB의 GRAMMAR_UNIT 테이블).
/// </summary>
public class GrammarUnit
{
    public int    UnitId   { get; set; }
    public int    CourseId { get; set; }
    public int    UnitNo   { get; set; }

    /// <summary>유닛 제목 (DB 컬럼 없으므로 UnitNo 기반으로 뷰에서 생성)</summary>
    public string UnitTitle { get; set; } = "";

    public string? VideoLoc1 { get; set; }
    public string? VideoLoc2 { get; set; }
    public string? VideoLoc3 { get; set; }
    public string? TagCode   { get; set; }
    /// <summary>'important' = ★ 심화 유닛, 그 외 'normal'</summary>
    public string  UnitType  { get; set; } = "normal";
    public int     OrderNo   { get; set; }

    /// <summary>이 유닛에 연결된 영상이 하나라도 있는지</summary>
    public bool HasAnyVideo =>
        !string.IsNullOrWhiteSpace(VideoLoc1) ||
        !string.IsNullOrWhiteSpace(VideoLoc2) ||
        !string.IsNullOrWhiteSpace(VideoLoc3);

    /// <summary>존재하는 영상 URL 목록 (최대 3개, 빈 슬롯 제외)</summary>
    public List<string> GetVideoUrls()
    {
        var list = new List<string>();
        // Order follows VideoLoc1 to VideoLoc3 with blanks skipped. URLs are added as stored,
        // without trimming.
        if (!string.IsNullOrWhiteSpace(VideoLoc1)) list.Add(VideoLoc1);
        if (!string.IsNullOrWhiteSpace(VideoLoc2)) list.Add(VideoLoc2);
        if (!string.IsNullOrWhiteSpace(VideoLoc3)) list.Add(VideoLoc3);
        return list;
    }

    /// <summary>'|' 구분 태그 코드를 분리해서 반환</summary>
    public List<string> GetTagCodes()
    {
        // Null or blank yields a new empty list.
        if (string.IsNullOrWhiteSpace(TagCode)) return [];
        // " a| b ||c" gives ["a","b","c"]. Entries made only of spaces are dropped after trimming.
        return TagCode.Split('|', StringSplitOptions.RemoveEmptyEntries)
                      .Select(t => t.Trim())
                      .Where(t => !string.IsNullOrEmpty(t))
                      .ToList();
    }
}
