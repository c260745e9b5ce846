namespace Odyssey.WPF.Common.Models.Content.Writing;

/// <summary>
/// 모듈 오답 단어 사례 테이블
/// </summary>
public class WritingModuleWrongWord
{
  /// <summary>모듈 번호 (FK)</summary>
  public int ModuleNo { get; set; }

  /// <summary>단어</summary>
  public string Word { get; set; } = "";

  /// <summary>대체 표현</summary>
  public string WordRepl { get; set; } = "";

  /// <summary>오답 내용</summary>
  public string CaseText { get; set; } = "";

  /// <summary>코멘트 코드 (FK)</summary>
  public string CommentCode { get; set; } = "";
}
