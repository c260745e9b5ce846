namespace Odyssey.WPF.Common.Models.Content.Writing;

/// <summary>
/// 작문용 단어 테이블
/// </summary>
public class WritingWordItem
{
  /// <summary>단어 ID (PK, SERIAL - 참조용)</summary>
  public int WordId { get; set; }

  /// <summary>문헌 ID (PK)</summary>
  public int UnitId { get; set; }

  /// <summary>단어 번호 (PK, 1~15)</summary>
  public int WordNo { get; set; }

  /// <summary>영어 단어</summary>
  public string Word { get; set; } = "";

  /// <summary>한글 뜻</summary>
  public string Meaning { get; set; } = "";

  /// <summary>이미지</summary>
  public string? Img { get; set; }

  /// <summary>활성 여부</summary>
  public int IsActive { get; set; }

  /// <summary>생성일시</summary>
  public string CreatedDt { get; set; } = "";
}
