namespace Odyssey.WPF.Common.Models.Content.Syntax;

/// <summary>
/// 구문용 정답 한글 해석
/// </summary>
public class SyntaxKorAnswer
{
  /// <summary>정답 ID (PK, SERIAL)</summary>
  public int Seq { get; set; }

  /// <summary>문장 ID (FK)</summary>
  public int SentenceId { get; set; }

  /// <summary>청크 인덱스</summary>
  public int ChunkIdx { get; set; }

  /// <summary>한글 해석</summary>
  public string KorInput { get; set; } = "";

  /// <summary>생성일시</summary>
  public string CreatedDt { get; set; } = "";
}
