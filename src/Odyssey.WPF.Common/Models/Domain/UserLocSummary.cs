namespace Odyssey.WPF.Common.Models.Domain;

/// <summary>
/// StudentCells "모듈 박스" 렌더링용 통합 DTO. 5개 모듈(단어/Speaking/Listening/Grammar/Reading)의
/// UserLoc을 정규화해 받는다. 모듈 분기는 ModuleName 문자열로만 한다.
/// </summary>
public class UserLocSummary
{
  /// <summary>
  /// Lowercase module names, unlike the uppercase codes in the diagnosis rows. Branching compares
  /// these exact strings.
  /// </summary>
  public string ModuleName { get; set; } = string.Empty;  // "word"/"speaking"/"listening"/"grammar"/"reading"
  public long LocId { get; set; }
  public int CurrentLevel { get; set; }
  public int CurrentWordNo { get; set; }
  /// <summary>
  /// Pace, IsStudy and IsHomework default to 1, so a field left out of the input reads as 1 rather
  /// than 0.
  /// </summary>
  public int Pace { get; set; } = 1;
  public int IsStudy { get; set; } = 1;
  public string? StudyPhase { get; set; }
  public string ScheduleDays { get; set; } = "12345";
  public string? PrepStartDate { get; set; }
  public int IsHomework { get; set; } = 1;
  public string? UpdatedAt { get; set; }
  public int CurrentUnitId { get; set; }
  public string? LastStudiedDate { get; set; }
}
