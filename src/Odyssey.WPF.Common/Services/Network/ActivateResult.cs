/*
 * Holds an activation outcome; academy and student fields default to null when omitted.
 */
namespace Odyssey.WPF.Common.Services.Network;

public record ActivateResult(
    bool Success,
    string Status,
    string Message,
    int? AcademyId = null,
    string? AcademyName = null,
    string? StudentRef = null);
