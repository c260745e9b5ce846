namespace Odyssey.WPF.Common.Models.Domain;

/// <summary>
/// 반 정보
/// </summary>
public class ClassInfo
{
    /// <summary>
    /// 반 ID
    /// </summary>
    public int ClassId { get; set; }

    /// <summary>
    /// 조직 코드
    /// </summary>
    public string AcademyCode { get; set; } = string.Empty;

    /// <summary>
    /// 반 이름
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// 수업 요일 (예: M,W,F 또는 월,수,금)
    /// </summary>
    public string ScheduleDays { get; set; } = string.Empty;

    /// <summary>
    /// 시스템 반 여부 (1: 시스템, 0: 일반)
    /// </summary>
    public bool IsSystem { get; set; }

    /// <summary>
    /// 표시 순서
    /// </summary>
    public int SortOrder { get; set; }

    /// <summary>
    /// 생성 일시
    /// </summary>
    public string CreatedAt { get; set; } = string.Empty;

    /// <summary>
    /// 학생 수
    /// </summary>
    public int StudentCount { get; set; }
}
