/*
 * Teacher account record; unlike StudentInfo, the token expiry is kept as a string, and Role is
 * "teacher" unless set.
 */
namespace Odyssey.WPF.Common.Models.Domain;

public class TeacherInfo
{
  public int TeacherId { get; set; }
  public string AcademyCode { get; set; } = string.Empty;
  public string TeacherCode { get; set; } = string.Empty;
  public string Name { get; set; } = string.Empty;
  public string PasswordHash { get; set; } = string.Empty;
  public string Role { get; set; } = "teacher";
  public bool IsActive { get; set; }
  public string? AuthToken { get; set; }
  public string? TokenExpiresAt { get; set; }
  public bool OrientationCompleted { get; set; }
}
