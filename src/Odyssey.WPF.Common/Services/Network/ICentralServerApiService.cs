using System.Threading.Tasks;

namespace Odyssey.WPF.Common.Services.Network
{
    /// <summary>
    /// 통합 서버(Central) API 클라이언트 인터페이스
    /// </summary>
    public interface ICentralServerApiService
    {
        /// <summary>앱 버전 확인</summary>
        Task<AppVersionCheckResult> CheckAppVersionAsync(string appType, string currentVersion);

        /// <summary>콘텐츠 버전 확인</summary>
        Task<ContentVersionCheckResult> CheckContentVersionAsync(string currentContentVersion);

        /// <summary>기기 활성화 (forceReplace로 기존 기기 대체)</summary>
        Task<ActivateResult> ActivateAsync(string code, string appType, string deviceFingerprint, bool forceReplace = false);

        /// <summary>선생님 코드로 학생용 코드 발급 (선택 studentRef)</summary>
        Task<IssueStudentCodeResult> IssueStudentCodeAsync(string teacherCode, string deviceFingerprint, string? studentRef = null);

        /// <summary>CDN 스트리밍 토큰(cdnPass) 발급</summary>
        Task<CdnPassResult> GetCdnPassAsync(string code, string appType, string deviceFingerprint);
    }

    /// <summary>학생용 코드 발급 결과 — Success/Unauthorized/Failed/NetworkError 4분기.</summary>
    public enum IssueStudentCodeStatus { Success, Unauthorized, Failed, NetworkError }
}
