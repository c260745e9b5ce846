namespace Odyssey.WPF.Common.Models.Content.Common;

/// <summary>
/// 형태 출제 어휘 1건 — EN_KOR_MORPH / KOR_MORPH 의 WORD + GroupId + GroupName 조인.
/// RandomType=77 의미 문제의 distractor 합류 및 OX 문제의 mutateWord 참조용.
/// </summary>
public class MorphEntry
{
    /// <summary>EN=SEQ, KOR=WORD_NO</summary>
    public int    Seq       { get; set; }

    /// <summary>FK → KOR_MEANING_GROUP 또는 ENG_MEANING_GROUP.GROUP_ID (0=기본, 1=직접입력, ≥10=그룹)</summary>
    public int    GroupId   { get; set; }

    /// <summary>KOR 모듈은 'KOR', EN 모듈은 'B' (NULL → WordType 폴백)</summary>
    public string Type      { get; set; } = "";

    /// <summary>'아르바이트' or 'midday snack' 등</summary>
    public string Word      { get; set; } = "";

    /// <summary>'기본값' or 그룹명</summary>
    public string GroupName { get; set; } = "";
}
