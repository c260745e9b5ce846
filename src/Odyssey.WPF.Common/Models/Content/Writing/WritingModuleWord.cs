namespace Odyssey.WPF.Common.Models.Content.Writing;


/// <summary>
/// 모듈용 단어 테이블
/// </summary>
public class WritingModuleWord
{
  /// <summary>모듈 번호 (PK)</summary>
  public int ModuleNo { get; set; }

  /// <summary>단어</summary>
  public string Word { get; set; } = "";

  /// <summary>대체 표현</summary>
  public string WordRepl { get; set; } = "";

  /// <summary>단어 목록 (콤마 구분)</summary>
  public string Words { get; set; } = "";
}
