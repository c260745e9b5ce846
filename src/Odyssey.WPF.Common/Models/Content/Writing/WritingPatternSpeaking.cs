namespace Odyssey.WPF.Common.Models.Content.Writing;

/// <summary>
/// 작문 패턴 말하기 문장 테이블
/// </summary>
public class WritingPatternSpeaking
{
  /// <summary>말하기문장 ID (PK, SERIAL)</summary>
  public int PatternId { get; set; }

  /// <summary>전문분야 ID (FK → w_course)</summary>
  public int CourseId { get; set; }

  /// <summary>문헌 ID (FK → w_unit)</summary>
  public int UnitId { get; set; }

  /// <summary>문장 번호</summary>
  public int SentenceNo { get; set; }

  /// <summary>영어 문장</summary>
  public string SentenceEn { get; set; } = "";

  /// <summary>한글 문장</summary>
  public string SentenceKo { get; set; } = "";

  /// <summary>TTS 생성 mp3 파일명</summary>
  public string AudioClipUrl { get; set; } = "";

  /// <summary>활성 여부</summary>
  public int IsActive { get; set; }
}
