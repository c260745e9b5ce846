/*
 * Display model for one module's dashboard card; numeric fields are formatted into Korean summary
 * strings, and Availability is exposed as one boolean per state so the view can bind to each.
 */
namespace Odyssey.WPF.Common.Models.Domain;

public class ModuleCard
{
  public string? ModuleName { get; set; } = "";
  public string? DisplayName { get; set; } = "";
  public int CurrentUnit { get; set; } = 1;
  public string UnitDisplay => $"Unit {this.CurrentUnit}";
  public int NewWordCount { get; set; }
  public int ReviewWordCount { get; set; }
  public string TodayDisplay => $"신규 {this.NewWordCount}개 · 복습 {this.ReviewWordCount}개";
  public int CurrentWordNo { get; set; }
  /// <summary>
  /// The total of 400 is fixed in the text, so CurrentWordNo 120 shows "120 / 400개 완료" for any
  /// module.
  /// </summary>
  public string ProgressDisplay => $"{this.CurrentWordNo} / 400개 완료";
  public int EmeraldCount { get; set; }
  public int GreenCount { get; set; }
  public string MasteryDisplay => $"🟩 {this.EmeraldCount}개  ·  🟢 {this.GreenCount}개";
  /// <summary>
  /// Nullable, so "no score today" stays distinct from a score of 0.
  /// </summary>
  public int? TodayScore { get; set; }

  public StudyAvailability Availability { get; set; } = StudyAvailability.Available;

  public bool IsInvisible => Availability == StudyAvailability.Invisible;
  public bool IsRestDay => Availability == StudyAvailability.RestDay;
  public bool IsAvailable => Availability == StudyAvailability.Available;
  public bool IsScoreGreen => Availability == StudyAvailability.ScoreGreen;
  public bool IsScoreYellow => Availability == StudyAvailability.ScoreYellow;
  public bool IsScoreRed => Availability == StudyAvailability.ScoreRed;
  public bool IsScoreError => Availability == StudyAvailability.ScoreError;
  /// <summary>
  /// Any of the four score states counts as done today; Available, RestDay and Invisible do not.
  /// </summary>
  public bool IsCompletedToday => Availability is StudyAvailability.ScoreGreen
                                               or StudyAvailability.ScoreYellow
                                               or StudyAvailability.ScoreRed
                                               or StudyAvailability.ScoreError;
}
