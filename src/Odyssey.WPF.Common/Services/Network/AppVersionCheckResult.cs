namespace Odyssey.WPF.Common.Services.Network;

/// <summary>
/// 앱 버전 체크 API 응답
/// </summary>
public record AppVersionCheckResult(
    string LatestVersion,
    bool UpdateAvailable,
    bool ForceUpdate,
    string DownloadUrl);
