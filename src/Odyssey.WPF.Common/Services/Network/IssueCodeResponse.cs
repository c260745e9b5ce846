/*
 * An issued code with its app type, academy, one-time flag and issue time.
 */
namespace Odyssey.WPF.Common.Services.Network;

public record IssueCodeResponse(
    string Code,
    string AppType,
    int AcademyId,
    string AcademyName,
    bool IsOneTime,
    DateTime IssuedAt);
