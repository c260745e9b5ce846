using System;
using System.Linq;

namespace Odyssey.WPF.Common.Models.Content.Syntax;

/// <summary>
/// 구문용 영작 문장 (SyntaxSentence와 동일한 청크 분리 방식)
/// </summary>
public class SyntaxReviewSentence
{
  /// <summary>문장 ID (PK, SERIAL)</summary>
  public int SentenceId { get; set; }

  /// <summary>문헌 ID (FK → sx_unit)</summary>
  public int UnitId { get; set; }

  /// <summary>태그 코드</summary>
  public string TagCode { get; set; } = "";

  /// <summary>영어 문장</summary>
  public string EngText { get; set; } = "";

  /// <summary>영어 청크 (/로 분리)</summary>
  public string EngChunk { get; set; } = "";

  /// <summary>한글 해석</summary>
  public string KorText { get; set; } = "";

  /// <summary>한글 청크</summary>
  public string KorChunk { get; set; } = "";

  /// <summary>구문 분석 정답 청크 (/로 분리)</summary>
  public string SyntaxChunk { get; set; } = "";

  /// <summary>난이도 (NULL=미설정)</summary>
  public int? Difficulty { get; set; }

  /// <summary>활성 여부</summary>
  public int IsActive { get; set; } = 1;

  /// <summary>개설일시</summary>
  public string CreatedDt { get; set; } = "";

  /// <summary>
  /// 영어 청크 분리 메서드
  /// </summary>
  public string[] GetEngChunks()
  {
    return SplitChunks(EngChunk);
  }

  /// <summary>
  /// 한글 청크를 분리하는 메서드
  /// </summary>
  public string[] GetKorChunks()
  {
    return SplitChunks(KorChunk);
  }

  /// <summary>
  /// 구문 청크 분리 (정답 1개)
  /// </summary>
  public string[] GetSyntaxChunks()
  {
    return SplitChunks(SyntaxChunk);
  }

  /// <summary>
  /// / 구분자로 문장을 청크로 분리
  /// </summary>
  private static string[] SplitChunks(string text)
  {
    // Null, empty or whitespace-only text gives an empty array, so callers can rely on Length
    // without a null check.
    if (string.IsNullOrWhiteSpace(text))
    {
      return Array.Empty<string>();
    }

    // RemoveEmptyEntries drops the "" between adjacent slashes, and Where drops segments that are
    // blank after Trim. For example, "I / like /  / apples/" gives ["I","like","apples"]. Chunk
    // positions therefore line up across Eng, Kor and Syntax only if each has the same number of
    // non-blank segments.
    return text
      .Split('/', StringSplitOptions.RemoveEmptyEntries)
      .Select(c => c.Trim())
      .Where(c => c.Length > 0)
      .ToArray();
  }
}
