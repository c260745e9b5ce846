/*
 * Speaking position of one student; only the exact StudyPhase value "test" turns on IsTestMode,
 * and any other text reads as daily study.
 */
namespace Odyssey.WPF.Common.Models.Domain;

public class SpeakingUserLoc
{
  public int LocId { get; set; }
  public int StudentId { get; set; }
  public int CurrentLevel { get; set; }
  public int CurrentUnitId { get; set; }
  public string StudyPhase { get; set; } = "daily"; // daily | test
  public int? CurrentStep { get; set; }
  public DateTime? UpdatedAt { get; set; }

  public bool IsTestMode => StudyPhase == "test";
}
