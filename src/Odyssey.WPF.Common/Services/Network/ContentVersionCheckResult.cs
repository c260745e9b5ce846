namespace Odyssey.WPF.Common.Services.Network;

/// <summary>
/// 콘텐츠 버전 체크 API 응답
/// </summary>
public record ContentVersionCheckResult(
    string LatestVersion,
    bool UpdateAvailable,
    string SignedUrl);
