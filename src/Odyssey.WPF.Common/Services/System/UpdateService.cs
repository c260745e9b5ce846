using Odyssey.WPF.Common.Constants;
using Odyssey.WPF.Common.Services.Network;

namespace Odyssey.WPF.Common.Services.System
{
    /// <summary>
    /// 앱 상태
    /// </summary>
    public enum AppUpdateStatus
    {
        UpToDate,        // 최신
        UpdateAvailable, // 업데이트 있음 (건너뜀 가능)
        ForceUpdate,     // 강제 업데이트
        CheckFailed      // 확인 실패 (통과)
    }

    /// <summary>
    /// 앱 업데이트 확인 — 중앙서버 버전체크 결과를 AppUpdateStatus 로 바꾼다.
    /// </summary>
    public class UpdateService
    {
        private readonly ICentralServerApiService _central;
        private readonly LogService _log;

        public UpdateService(ICentralServerApiService central, LogService log)
        {
            _central = central;
            _log = log;
        }

        /// <summary>마지막 버전체크 응답 (LatestVersion·DownloadUrl 표시용). 실패 시 null.</summary>
        public AppVersionCheckResult? LastResult { get; private set; }

        public async Task<AppUpdateStatus> CheckAsync(string appType)
        {
            // This is replaced on every call, so a failed check also drops the earlier result.
            LastResult = await _central.CheckAppVersionAsync(appType, AppConfig.AppVersion);
            // ForceUpdate is tested before UpdateAvailable, so a result with both flags set counts
            // as a forced update.
            var status = LastResult switch
            {
                null => AppUpdateStatus.CheckFailed,
                { ForceUpdate: true } => AppUpdateStatus.ForceUpdate,
                { UpdateAvailable: true } => AppUpdateStatus.UpdateAvailable,
                _ => AppUpdateStatus.UpToDate
            };
            _log.Info($"[UpdateService] {appType} {AppConfig.AppVersion} → {status}");
            return status;
        }
    }
}
