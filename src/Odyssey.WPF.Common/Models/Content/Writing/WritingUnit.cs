namespace Odyssey.WPF.Common.Models.Content.Writing;

/// <summary>
/// 작문용 문헌 테이블
/// </summary>
public class WritingUnit
{
  /// <summary>문헌 ID (PK, SERIAL)</summary>
  public int UnitId { get; set; }

  /// <summary>전문분야 ID (FK)</summary>
  public int CourseId { get; set; }

  /// <summary>문헌 번호</summary>
  public int UnitNo { get; set; }

  /// <summary>문헌 제목</summary>
  public string UnitTitle { get; set; } = "";

  /// <summary>태그코드</summary>
  public string TagCode { get; set; } = "";

  /// <summary>동영상 URL</summary>
  public string? VideoUrl { get; set; }

  /// <summary>이미지</summary>
  public string? Img { get; set; }

  /// <summary>설명</summary>
  public string? Description { get; set; }

  /// <summary>개설일시</summary>
  public string CreatedDt { get; set; } = "";

  /// <summary>활성 여부</summary>
  public int IsActive { get; set; }
}
