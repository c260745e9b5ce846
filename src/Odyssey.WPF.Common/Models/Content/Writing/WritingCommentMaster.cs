namespace Odyssey.WPF.Common.Models.Content.Writing;

/// <summary>
/// 코멘트 마스터 테이블
/// </summary>
public class WritingCommentMaster
{
  /// <summary>코멘트 코드 (PK, 예: WC00001)</summary>
  public string CommentCode { get; set; } = "";

  /// <summary>코멘트 텍스트</summary>
  public string CommentText { get; set; } = "";

  /// <summary>TTS mp3 파일명</summary>
  public string? Mp3FileName { get; set; }
}
