/*
 * A code-issue outcome; code, academy name and issue time default to null.
 */
namespace Odyssey.WPF.Common.Services.Network;

public record IssueStudentCodeResult(
    IssueStudentCodeStatus Status,
    string? Code = null,
    string? AcademyName = null,
    DateTime? IssuedAt = null);
