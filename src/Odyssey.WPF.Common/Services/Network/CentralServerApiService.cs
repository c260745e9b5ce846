/*
 * Calls the central server for app and content version checks, activation, video CDN passes and
 * student-code issuing. Each call is a JSON POST on one HttpClient with a fixed base address and a
 * 10-second timeout, with no address discovery or retry. The shared PostAsync<T> logs and turns
 * any non-success status or exception into null, so for those calls null covers both an HTTP error
 * and a failed connection. IssueStudentCodeAsync instead returns a status that separates 401,
 * other failures and exceptions.
 */
using Microsoft.Extensions.Configuration;
using Odyssey.WPF.Common.Services.System;
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Odyssey.WPF.Common.Services.Network
{
    /// <summary>
    /// 중앙서버 API 서비스 — 앱·콘텐츠 버전체크, 활성화, CDN 통행증, 학생코드 발행.
    /// </summary>
    public class CentralServerApiService : ICentralServerApiService
    {
        private readonly HttpClient _http;
        private readonly LogService _log;

        /// <summary>
        /// Case-insensitive matching lets response property names bind to the result types whatever
        /// their letter case; request bodies are serialized with default options instead.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOpts = new() { PropertyNameCaseInsensitive = true };

        public CentralServerApiService(IConfiguration config, LogService log)
        {
            _log = log;
            // A missing CentralServerBaseUrl throws from the constructor, so the service cannot be
            // created without it.
            string baseUrl = config["CentralServerBaseUrl"]
                ?? throw new InvalidOperationException("appsettings.json 에 'CentralServerBaseUrl' 키가 없습니다.");

            _http = new HttpClient
            {
                BaseAddress = new Uri(baseUrl),
                Timeout = TimeSpan.FromSeconds(10)
            };
        }

        public async Task<AppVersionCheckResult?> CheckAppVersionAsync(string appType, string currentVersion)
        {
            // Anonymous-type property names become JSON names as written, giving
            // {"appType":…,"currentVersion":…}.
            var body = new { appType, currentVersion };
            return await PostAsync<AppVersionCheckResult>("/api/app/version-check", body, "앱 버전체크");
        }

        public async Task<ContentVersionCheckResult?> CheckContentVersionAsync(string currentContentVersion)
        {
            var body = new { currentContentVersion };
            return await PostAsync<ContentVersionCheckResult>("/api/content/version-check", body, "콘텐츠 버전체크");
        }

        // 활성화는 미니서버가 아니라 중앙서버(CentralServerBaseUrl)로 보낸다.
        public async Task<ActivateResult?> ActivateAsync(string code, string appType,
            string deviceFingerprint, bool forceReplace = false)
        {
            // forceReplace is sent as false unless the caller passes true.
            var body = new { code, appType, deviceFingerprint, forceReplace };
            return await PostAsync<ActivateResult>("/api/activate", body, "앱 활성화");
        }

        // 영상 통행증 발급 — 기기 지문을 보낸다. null = 연결 실패 또는 HTTP 실패.
        public async Task<CdnPassResult?> GetCdnPassAsync(string code, string appType, string deviceFingerprint)
        {
            var body = new { code, appType, deviceFingerprint };
            return await PostAsync<CdnPassResult>("/api/cdn/pass", body, "CDN 통행증");
        }

        /// <summary>
        /// Always returns a result object, never null. The status is Success, Unauthorized, Failed
        /// or NetworkError, and only Success carries the code, the academy name and the issue time.
        /// </summary>
        public async Task<IssueStudentCodeResult> IssueStudentCodeAsync(
            string teacherCode, string deviceFingerprint, string? studentRef = null)
        {
            try
            {
                var body = new { teacherCode, deviceFingerprint, studentRef };
                var json = JsonSerializer.Serialize(body);
                using var content = new StringContent(json, Encoding.UTF8, "application/json");
                using var res = await _http.PostAsync("/api/code/issue-student", content);

                // 등록안된 선생님 PC가 학생코드를 요청 → 보안 거부(401).
                if (res.StatusCode == global::System.Net.HttpStatusCode.Unauthorized)
                {
                    _log.Info("학생코드 발행 거부 — 등록된 선생님 PC 가 아님(401)");
                    return new IssueStudentCodeResult(IssueStudentCodeStatus.Unauthorized, null, null, null);
                }
                // Any other non-success status, for example 403 or 500, is reported as Failed
                // rather than Unauthorized.
                if (!res.IsSuccessStatusCode)
                {
                    _log.Info($"학생코드 발행 실패 — HTTP {(int)res.StatusCode}");
                    return new IssueStudentCodeResult(IssueStudentCodeStatus.Failed, null, null, null);
                }

                var respJson = await res.Content.ReadAsStringAsync();
                var issued = JsonSerializer.Deserialize<IssueCodeResponse>(respJson, JsonOpts);
                // A 2xx reply whose body is JSON null or has a blank code is treated as a failure,
                // not as a success with an empty code.
                if (issued == null || string.IsNullOrWhiteSpace(issued.Code))
                {
                    _log.Error("학생코드 발행 응답을 읽지 못했습니다.", null);
                    return new IssueStudentCodeResult(IssueStudentCodeStatus.Failed, null, null, null);
                }

                _log.Info($"학생코드 발행 완료 — {issued.Code}");
                return new IssueStudentCodeResult(IssueStudentCodeStatus.Success, issued.Code, issued.AcademyName, issued.IssuedAt);
            }
            catch (Exception ex)
            {
                // Any exception in the try block ends here, whether from the network, the timeout
                // or reading the reply, and is reported as NetworkError.
                _log.Info($"학생코드 발행 연결 실패 ({ex.GetType().Name})");
                return new IssueStudentCodeResult(IssueStudentCodeStatus.NetworkError, null, null, null);
            }
        }

        private async Task<T?> PostAsync<T>(string endpoint, object body, string label) where T : class
        {
            try
            {
                var json = JsonSerializer.Serialize(body);
                using var content = new StringContent(json, Encoding.UTF8, "application/json");
                using var res = await _http.PostAsync(endpoint, content);

                if (!res.IsSuccessStatusCode)
                {
                    _log.Info($"{label} 실패 — HTTP {(int)res.StatusCode}");
                    return null;
                }

                var respJson = await res.Content.ReadAsStringAsync();
                // Deserialize returns null for a JSON null body, which callers see the same way as
                // a failure.
                return JsonSerializer.Deserialize<T>(respJson, JsonOpts);
            }
            catch (Exception ex)
            {
                // Exceptions are logged by type name only and returned as null, so transport and
                // parse errors never reach the caller as exceptions.
                _log.Info($"{label} 연결 실패 ({ex.GetType().Name})");
                return null;
            }
        }
    }
}
