using System;

namespace Odyssey.WPF.Common.Models.Content.Speaking;

/// <summary>
/// Speaking 문장 DTO - 서버 DB 응답 모델
/// </summary>
public class SpeakingSentence
{
  /// <summary>문장 ID (PK)</summary>
  public int SentenceId { get; set; }

  /// <summary>문헌 ID (FK)</summary>
  public int UnitId { get; set; }

  /// <summary>문장 번호</summary>
  public int SentenceNo { get; set; }

  /// <summary>영어 문장</summary>
  public string SentenceEn { get; set; } = "";

  /// <summary>한글 문장</summary>
  public string SentenceKo { get; set; } = "";

  /// <summary>상황 질문</summary>
  public string SituationQuestion { get; set; } = "";

  /// <summary>비디오 클립 URL</summary>
  public string VideoClipUrl { get; set; }

  /// <summary>오디오 클립 URL</summary>
  public string AudioClipUrl { get; set; }

  /// <summary>생성 시간</summary>
  public DateTime CreatedAt { get; set; }

  /// <summary>단어 수 (자동 계산)</summary>
  public int WordCount
  {
    get
    {
      if (string.IsNullOrWhiteSpace(SentenceEn)) return 0;
      // Splits on the space character only, so tabs and newlines do not separate words. Repeated
      // spaces add no empty words. For example, "It's  a pen" gives 3.
      return SentenceEn.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
    }
  }
}
