namespace Odyssey.WPF.Common.Models.Content.Speaking;

/// <summary>
/// Speaking 문헌 DTO - 서버 DB 응답 모델
/// </summary>
public class SpeakingUnit
{
  /// <summary>문헌 ID (PK)</summary>
  public int UnitId { get; set; }

  /// <summary>코스 ID (FK)</summary>
  public int CourseId { get; set; }

  /// <summary>문헌 번호 (순서)</summary>
  public int UnitNo { get; set; }

  /// <summary>문헌 제목</summary>
  public string UnitTitle { get; set; } = "";

  /// <summary>Pattern 여부 (0=일반, 1=Pattern)</summary>
  public int IsTest { get; set; }

  /// <summary>설명</summary>
  public string? Description { get; set; }

  /// <summary>생성 일시</summary>
  public string? CreatedDt { get; set; }
}
