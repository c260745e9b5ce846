/*
 * Row model for one module's best diagnosis score; its derived properties turn the module code and
 * score into Korean display labels.
 */
namespace Odyssey.WPF.Common.Models.Diagnosis;

/// <summary>
/// 진단 요약 카드의 모듈별 점수 한 줄 모델.
/// 진단 모듈 7종(단어/문법/구문/독해/Speaking/Writing/Listening).
/// </summary>
public class ModuleScoreRow
{
  public string Module { get; set; } = string.Empty;
  public int BestScore { get; set; }
  public int AttemptCount { get; set; }
  public string PositionLabel { get; set; } = string.Empty;

  public bool IsReStudy => AttemptCount >= 2;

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

  /// <summary>
  /// BestScore 80 with one attempt shows "80점"; a second attempt switches it to "재학습" whatever the
  /// score.
  /// </summary>
  public string ScoreLabel => IsReStudy ? "재학습" : $"{BestScore}점";
}
