/*
 * Sends HTTP requests to the mini server and returns either the body text or the raw response,
 * keeping activation headers and the bearer token on one shared HttpClient. Every public request
 * method hands a lambda to SendWithSelfHealAsync, which runs it against the current client. For
 * the academy app type, a connection failure starts a broadcast discovery; if an address is found,
 * it is saved, the client is rebuilt with the same headers and the lambda runs once more. The base
 * address comes from the saved discovery address (academy only) or from the MiniServerBaseUrl
 * setting.
 */
using Microsoft.Extensions.Configuration;
using Odyssey.WPF.Common.Services.System;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Odyssey.WPF.Common.Services.Network
{
    /// <summary>
    /// 미니 서버 HTTP API 서비스 (WPF 데스크탑용)
    /// GetAsync/PostAsync/PatchAsync/DeleteAsync 와 토큰·활성화 헤더 관리를 맡는다.
    /// </summary>
    public class ApiService : IApiService
    {
        // 서버 이사(IP 변경)로 기준 주소가 바뀌어도 살아남도록 읽기전용 해제.
        private HttpClient _http;
        /// <summary>
        /// Kept outside the client so RebuildHttpClient can put the same bearer token on a
        /// replacement client; null means no Authorization header is sent.
        /// </summary>
        private string? _authToken;
        // 앱 종류(소문자) — 활성화 헤더와 주소 결정에 쓴다.
        private readonly string _appType;
        private readonly IConfiguration _config;
        private readonly LogService _log;

        public ApiService(IConfiguration config, string appType, LogService log)
        {
            // Lowercased once so "Academy" and "academy" both take the academy path in
            // ResolveBaseUrl and SendWithSelfHealAsync; a null appType becomes an empty string and
            // never matches.
            _appType = (appType ?? "").ToLowerInvariant();
            _config = config;
            _log = log;
            // _appType must be set before this call because ResolveBaseUrl branches on it, and
            // _http must exist before RefreshActivationHeaders writes into its default headers.
            // When no saved address applies and MiniServerBaseUrl is missing, construction fails
            // here.
            _http = CreateHttpClient(ResolveBaseUrl());
            RefreshActivationHeaders();
        }

        private string ResolveBaseUrl()
        {
            // 학원 PC(academy)는 저장된 탐색 주소가 appsettings.json 씨앗보다 우선한다.
            if (_appType == "academy")
            {
                // A non-null saved address wins over the setting; for every other app type the
                // saved address is never read.
                string? remembered = MiniServerAddressStore.Load();
                if (remembered != null)
                {
                    _log.Info($"[ApiService] 주소 결정 — 탐색메모지 {remembered}");
                    return remembered;
                }
            }
            string seed = _config["MiniServerBaseUrl"]
                ?? throw new InvalidOperationException("appsettings.json 에 'MiniServerBaseUrl' 키가 없습니다.");
            _log.Info($"[ApiService] 주소 결정 — appsettings 씨앗 {seed}");
            return seed;
        }

        private static HttpClient CreateHttpClient(string baseUrl)
        {
            // ConnectTimeout caps the TCP connect at 5 seconds while Timeout caps the whole
            // request at 15, so an unreachable host fails after about 5 seconds and reaches the
            // self-heal path sooner.
            return new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(5) })
            {
                BaseAddress = new Uri(baseUrl),
                Timeout     = TimeSpan.FromSeconds(15) // 조회·저장은 소량 — 닿지 않으면 빨리 실패해 자가치유로.
            };
        }

        private void RebuildHttpClient(string baseUrl)
        {
            var old = _http;
            // A new client starts with no default headers, so the activation headers and the token
            // are put on it before it is used. The old client is disposed only after the swap.
            _http = CreateHttpClient(baseUrl);
            RefreshActivationHeaders();
            SetAuthToken(_authToken); // 토큰 보존
            old.Dispose();
        }

        // 자가치유: 학원 PC 에서 연결 실패 시 방송 탐색에 성공하면 기준 주소를 갱신하고 1회 재시도.
        //  응답 받은 실패(401·500)는 재시도하지 않는다(연결 실패일 때만).
        private async Task<T> SendWithSelfHealAsync<T>(Func<HttpClient, Task<T>> send)
        {
            var sw = global::System.Diagnostics.Stopwatch.StartNew();
            try
            {
                // Only exceptions thrown by send reach the filter below; a response with an error
                // status such as 401 or 500 comes back normally and is never retried. For
                // non-academy app types the filter is false and every exception passes through
                // untouched.
                return await send(_http);
            }
            catch (Exception ex) when (_appType == "academy" && IsConnectionFailure(ex))
            {
                // 의도된 흐름(자가치유 트리거) — Info. 시도 시간·실패 유형을 남긴다.
                _log.Info($"[ApiService.자가치유] 첫 시도 실패 — {sw.Elapsed.TotalSeconds:F1}초 / {ex.GetType().Name} / 주소={_http.BaseAddress}");
                // The stopwatch first timed the failed attempt; restarting it makes the following
                // log lines report the discovery time alone.
                sw.Restart();
                var discovered = await MiniServerDiscovery.DiscoverAsync();
                if (discovered == null)
                {
                    _log.Info($"[ApiService.자가치유] 방송 탐색 실패 — {sw.Elapsed.TotalSeconds:F1}초 → 원래 실패 유지");
                    throw; // 검색도 실패면 원래 예외(=원래 화면 문구) 유지
                }
                _log.Info($"[ApiService.자가치유] 방송 탐색 성공 — {sw.Elapsed.TotalSeconds:F1}초 / 새 주소={discovered}");
                // 찾은 주소를 저장 — 다음 기동도 새 주소부터 시작.
                MiniServerAddressStore.Save(discovered);
                // The rebuild must come before the retry because send receives the new _http. The
                // lambda builds its request again, so the retry sends a fresh request. If the
                // retry fails too, its exception leaves this method unhandled.
                RebuildHttpClient(discovered);
                return await send(_http); // 1회만 재시도 — 무한 재시도 없음
            }
        }

        /// <summary>
        /// HttpClient reports its own Timeout as TaskCanceledException, so a request that hits the
        /// 15-second limit counts as a connection failure, just like a refused connection.
        /// </summary>
        private static bool IsConnectionFailure(Exception ex) =>
            ex is HttpRequestException || ex is TaskCanceledException;

        /// <summary>
        /// 활성화 헤더(앱 종류·기기 지문·활성화 코드)를 현재 값으로 다시 설정한다.
        /// </summary>
        public void RefreshActivationHeaders()
        {
            // Each call replaces all three values. If ActivationStore.Load returns null, the code
            // header is left absent.
            SetHeader("X-Odyssey-AppType", _appType);
            SetHeader("X-Odyssey-Fp",      Security.DeviceFingerprint.Get());
            SetHeader("X-Odyssey-Code",    Security.ActivationStore.Load(_appType)?.Code);
        }

        private void SetHeader(string name, string? value)
        {
            // Removing first keeps repeated refreshes from adding a second value; a null or blank
            // value ends with the header removed.
            _http.DefaultRequestHeaders.Remove(name);
            if (!string.IsNullOrWhiteSpace(value)) _http.DefaultRequestHeaders.Add(name, value);
        }

        // 인증 토큰 — 모든 요청에 Authorization: Bearer 헤더로 붙는다. 비어 있으면 헤더를 지운다.
        public void SetAuthToken(string token)
        {
            // Blank or whitespace tokens are stored as null, so SetAuthToken("") clears the
            // Authorization header instead of sending an empty bearer value.
            _authToken = string.IsNullOrWhiteSpace(token) ? null : token;
            _http.DefaultRequestHeaders.Authorization = _authToken == null
                ? null
                : new AuthenticationHeaderValue("Bearer", _authToken);
        }

        public string? GetAuthToken() => _authToken;

        public Task<string> GetAsync(string endpoint)
        {
            return SendWithSelfHealAsync(async http =>
            {
                var response = await http.GetAsync(endpoint);
                // The body is read whatever the status code, so an error response comes back as
                // its text rather than as an exception.
                return await response.Content.ReadAsStringAsync();
            });
        }

        public Task<string> PostAsync(string endpoint, object body)
        {
            return SendWithSelfHealAsync(async http =>
            {
                var json = JsonSerializer.Serialize(body);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await http.PostAsync(endpoint, content);
                return await response.Content.ReadAsStringAsync();
            });
        }

        /// <summary>PATCH 메서드로 본문 전송 — 일부 항목만 갱신.</summary>
        public Task<string> PatchAsync(string endpoint, object body)
        {
            return SendWithSelfHealAsync(async http =>
            {
                var json = JsonSerializer.Serialize(body);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                // A new HttpRequestMessage is built inside the lambda because a request message
                // cannot be sent twice, and the self-heal retry calls this lambda again.
                var req = new HttpRequestMessage(HttpMethod.Patch, endpoint) { Content = content };
                var response = await http.SendAsync(req);
                return await response.Content.ReadAsStringAsync();
            });
        }

        public Task<string> DeleteAsync(string endpoint)
        {
            return SendWithSelfHealAsync(async http =>
            {
                var response = await http.DeleteAsync(endpoint);
                return await response.Content.ReadAsStringAsync();
            });
        }

        public Task<HttpResponseMessage> PostRawAsync(string endpoint, object body)
        {
            // The lambda returns the PostAsync task without awaiting it. SendWithSelfHealAsync
            // awaits that task, so transport failures still trigger self-heal. The caller receives
            // the response object itself and reads its status and body.
            return SendWithSelfHealAsync<HttpResponseMessage>(http =>
            {
                var json    = JsonSerializer.Serialize(body);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                return http.PostAsync(endpoint, content);
            });
        }

        public Task<HttpResponseMessage> PutRawAsync(string endpoint, object body)
        {
            return SendWithSelfHealAsync<HttpResponseMessage>(http =>
            {
                var json    = JsonSerializer.Serialize(body);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                return http.PutAsync(endpoint, content);
            });
        }

        public Task<HttpResponseMessage> DeleteRawAsync(string endpoint)
        {
            return SendWithSelfHealAsync<HttpResponseMessage>(http => http.DeleteAsync(endpoint));
        }

        public Task<HttpResponseMessage> GetRawAsync(string endpoint)
        {
            return SendWithSelfHealAsync(http => http.GetAsync(endpoint));
        }
    }
}
