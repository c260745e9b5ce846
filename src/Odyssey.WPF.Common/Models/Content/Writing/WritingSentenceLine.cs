namespace Odyssey.WPF.Common.Models.Content.Writing;

/// <summary>
/// 작문용 문장 테이블
/// </summary>
public class WritingSentenceLine
{
  /// <summary>문장 ID (PK, SERIAL)</summary>
  public int SentenceId { get; set; }

  /// <summary>문헌 ID (FK)</summary>
  public int UnitId { get; set; }

  /// <summary>문항 번호</summary>
  public int QueNo { get; set; }

  /// <summary>문장 분류 (TITLE/DIAL/TEXT/BLANK/NOUNQUE/VERBQUE 등)</summary>
  public string UsageType { get; set; } = "";

  /// <summary>라인 번호</summary>
  public int LineNo { get; set; }

  /// <summary>이미지</summary>
  public string? Img { get; set; }

  /// <summary>한글 텍스트</summary>
  public string KorText { get; set; } = "";

  /// <summary>영어 텍스트</summary>
  public string EngText { get; set; } = "";

  /// <summary>활성 여부</summary>
  public int IsActive { get; set; } = 1;

  /// <summary>생성일시</summary>
  public string? CreatedDt { get; set; }
}
