/*
 * Student profile and login token held on the client.
 */
using System;

namespace Odyssey.WPF.Common.Models.Domain;

public class StudentInfo
{
  public int StudentId { get; set; }
  public string AcademyCode { get; set; } = string.Empty;
  public string StudentCode { get; set; } = string.Empty;
  public string Name { get; set; } = string.Empty;
  public int Level { get; set; }
  public string? AuthToken { get; set; }
  public DateTime? TokenExpiresAt { get; set; }
  public bool OrientationCompleted { get; set; }
  public string? PhotoPath { get; set; }       // 로컬 캐시 경로
  public DateTime? PhotoUpdatedAt { get; set; }
  public int ClassId { get; set; }
  /// <summary>
  /// For codes with the "DELETED_" prefix, shows the text after the last underscore, so
  /// "DELETED_S001" and "DELETED_7_S001" both give "S001"; if the underscore is the last character,
  /// only the prefix is removed.
  /// </summary>
  public string DisplayStudentCode => StudentCode.StartsWith("DELETED_")
             ? (StudentCode.LastIndexOf('_') is var idx && idx > 0 && idx < StudentCode.Length - 1
                 ? StudentCode[(idx + 1)..]
                 : StudentCode["DELETED_".Length..])
             : StudentCode;
}
