namespace Odyssey.WPF.Common.Models.Content.Syntax;

/// <summary>
/// 구문용 도우미 테이블
/// </summary>
public class SyntaxHelper
{
  /// <summary>도우미 ID (PK, SERIAL)</summary>
  public int HelperId { get; set; }

  /// <summary>코스(Course) ID</summary>
  public int CourseId { get; set; }

  /// <summary>문헌(Unit) ID</summary>
  public int? UnitId { get; set; }

  /// <summary>문장(Sentence) ID</summary>
  public int? SentenceId { get; set; }

  /// <summary>청크 인덱스 (0-based)</summary>
  public int? ChunkIdx { get; set; }

  /// <summary>청크 코드</summary>
  public string? ChunkCode { get; set; }

  /// <summary>메시지 타입 (INFO/CORRECT/INCORRECT/NUDGE)</summary>
  public string MessageType { get; set; } = "";

  /// <summary>힌트 메시지</summary>
  public string MessageText { get; set; } = "";

  /// <summary>학생 입력</summary>
  public string? StudentInput { get; set; }

  /// <summary>활성 여부</summary>
  public int IsActive { get; set; } = 1;

  /// <summary>생성일시</summary>
  public string CreatedDt { get; set; } = "";
}
