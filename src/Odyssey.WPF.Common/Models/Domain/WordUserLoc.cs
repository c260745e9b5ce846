/*
 * Word-study position and daily quota of one student.
 */
using System;
using Odyssey.WPF.Common.Models.Domain;

namespace Odyssey.WPF.Common.Models.Domain;

public class WordUserLoc
{
  public long LocId { get; set; }
  public int StudentId { get; set; }
  public string StudyPhase { get; set; } = "daily";
  public int CurrentLevel { get; set; }
  public int CurrentWordNo { get; set; }
  public int DailyWordCount { get; set; }
  /// <summary>
  /// Read-only alias that always returns DailyWordCount, so the review and new counts cannot differ
  /// here.
  /// </summary>
  public int DailyReviewCount => DailyWordCount;  // 하위 호환용
  public DateTime? PrepStartDate { get; set; }
  public int CurrentUnit { get; set; }
}
