namespace Odyssey.WPF.Common.Models.Diagnosis;

/// <summary>
/// 진단 요약 카드의 "오늘 할 일" 목록 항목.
/// </summary>
public class ModuleTodoItem
{
  public string Module { get; set; } = string.Empty;
  public string PositionLabel { get; set; } = string.Empty;

  /// <summary>
  /// Same code-to-label table as ModuleScoreRow and ModuleStatusRow. A new module code must be
  /// added to all three, or it shows raw.
  /// </summary>
  public string ModuleLabel => Module switch
  {
    "WORD"      => "단어",
    "GRAMMAR"   => "문법",
    "SYNTAX"    => "구문",
    "READING"   => "독해",
    "SPEAKING"  => "말하기",
    "WRITING"   => "영작",
    "LISTENING" => "듣기",
    _           => Module,
  };
}
