/*
 * Describes one module's progress in the diagnosis details panel; the Status string drives the
 * flags, the score label and the time label, so an unrecognized status falls back to PositionLabel
 * and shows no time.
 */
using System.Text.Json.Serialization;

namespace Odyssey.WPF.Common.Models.Diagnosis;

/// <summary>
/// 전체 진단 DetailsPanel 전용 — 모듈별 진행 상태 한 줄 모델.
/// </summary>
public class ModuleStatusRow
{
  public string Module { get; set; } = string.Empty;
  public string Status { get; set; } = "NotStarted";
  public int BestScore { get; set; }
  public int AttemptCount { get; set; }
  public string PositionLabel { get; set; } = string.Empty;
  public string? CompletedAt { get; set; }
  public string? SessionStartedAt { get; set; }
  public long? ResultId { get; set; }

  /// <summary>상세보기용.</summary>
  public int Level { get; set; }
  public int UnitNo { get; set; }

  /// <summary>
  /// True only when ResultId is set and Status is Completed or ReStudy; the "or" pattern applies to
  /// Status alone, and &amp;&amp; joins it with the ResultId check.
  /// </summary>
  public bool HasDetail => ResultId.HasValue && Status is "Completed" or "ReStudy";

  public bool IsNotStarted => Status == "NotStarted";
  public bool IsCompleted => Status == "Completed";
  public bool IsReStudy => Status == "ReStudy";
  public bool IsInProgress => Status == "InProgress";
  public bool IsReStudying => Status == "ReStudying";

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

  public string ScoreLabel => Status switch
  {
    "NotStarted"   => PositionLabel,
    "InProgress"   => "학습중",
    "ReStudying"   => "재학습중",
    "ReStudy"      => "재학습",
    "Completed"    => $"{BestScore}점",
    _              => PositionLabel,
  };

  /// <summary>
  /// Active sessions show the start time with a trailing "~": a start parsing to 09:05 gives
  /// "09:05~". If parsing fails, the tilde is dropped too and the label is empty. Finished rows
  /// show the completion time without "~".
  /// </summary>
  public string TimeLabel => Status switch
  {
    "InProgress" or "ReStudying" => $"{FormatHHmm(SessionStartedAt)}{(string.IsNullOrEmpty(FormatHHmm(SessionStartedAt)) ? string.Empty : "~")}",
    "Completed" or "ReStudy"     => FormatHHmm(CompletedAt),
    _                            => string.Empty,
  };

  /// <summary>
  /// Parses with DateTime.TryParse under the current culture; null or unparseable input gives an
  /// empty string instead of throwing.
  /// </summary>
  private static string FormatHHmm(string? iso)
  {
    if (!DateTime.TryParse(iso, out var dt)) return string.Empty;
    return dt.ToString("HH:mm");
  }
}
