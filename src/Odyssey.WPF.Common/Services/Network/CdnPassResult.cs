using System;

namespace Odyssey.WPF.Common.Services.Network;

/// <summary>
/// 영상 통행증(CDN pass) 발급 응답.
/// </summary>
public record CdnPassResult(
    bool Success,
    string Status,          // 서버가 돌려준 상태 문자열
    string? Query,          // CDN URL 의 ? 뒤 통행 문자열
    DateTime? ExpiresAt,    // 통행증 만료 시각
    string? ContentKey = null
);
