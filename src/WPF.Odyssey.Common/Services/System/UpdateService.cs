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
}
