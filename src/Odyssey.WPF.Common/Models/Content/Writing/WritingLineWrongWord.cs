namespace Odyssey.WPF.Common.Models.Content.Writing;

/// <summary>
/// 작문용 문헌 오답 사례 테이블
/// </summary>
public class WritingLineWrongWord
{
  /// <summary>문장 ID (FK)</summary>
  public int SentenceId { get; set; }

  /// <summary>단어 위치 (1-based)</summary>
  public int Position { get; set; }

  /// <summary>오답 내용</summary>
  public string CaseText { get; set; } = "";

  /// <summary>코멘트 코드 (FK)</summary>
  public string CommentCode { get; set; } = "";
}
