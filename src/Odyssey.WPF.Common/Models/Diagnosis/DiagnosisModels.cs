namespace Odyssey.WPF.Common.Models.Diagnosis;

/// <summary>
/// student_card 화면 카드 렌더링에 쓰는 학생 기본 프로필.
/// </summary>
public class StudentCardBasic
{
  public int StudentId { get; set; }
  public int ClassId { get; set; }
  /// <summary>
  /// String fields start empty, not null, so text bindings show blank when the source leaves a
  /// field out.
  /// </summary>
  public string StudentCode { get; set; } = string.Empty;
  public string Name { get; set; } = string.Empty;
}
