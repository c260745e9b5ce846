namespace Odyssey.WPF.Common.Models.Domain;

/// <summary>
/// UserLoc 5종 일괄 덮어쓰기용 DTO.
/// ModuleName으로 대상 모듈을 구분한다.
/// </summary>
public class UserLocSync
{
  /// <summary>
  /// Selects which of the five UserLoc records is overwritten. Numeric fields have no defaults
  /// here, so any field left unset holds 0.
  /// </summary>
  public string? ModuleName { get; set; }
  public int CurrentLevel { get; set; }
  public int CurrentUnitId { get; set; }
  public int CurrentWordNo { get; set; }
  public int DailyWordCount { get; set; }
  public string? StudyPhase { get; set; }
  public int IsStudy { get; set; }
  public string? ScheduleDays { get; set; }
  public int IsHomework { get; set; }
  public int Pace { get; set; }
}
