using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Odyssey.WPF.Common.Constants;
using Odyssey.WPF.Common.Extensions;
using Odyssey.WPF.Common.Models.Notification;
using Odyssey.WPF.Common.Models.Realtime;
using Odyssey.WPF.Common.Services.Network;
using Odyssey.WPF.Common.Services.Realtime;
using Odyssey.WPF.Common.Services.Security;
using Odyssey.WPF.Common.Services.System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using Xunit;

namespace Odyssey.WPF.Common.Tests;

// JOBS 28–36: 미니 서버·중앙 서버 스탠드인을 127.0.0.1 에 띄워 라이브러리 클라이언트로 부른다.
public class ServerTests
{
    /// <summary>
    /// Case-insensitive, so the camelCase JSON seen in the raw response check still maps onto the
    /// model's PascalCase properties.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true };
    /// <summary>
    /// Upper bound for every wait on a SignalR event, so a missed event fails the test after 15
    /// seconds instead of hanging it.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    /// <summary>
    /// The central-server address is a closed port, so only the given mini server can answer this
    /// client.
    /// </summary>
    private static ApiService Api(string appType, string miniServerUrl) =>
        new(StubHost.Config(miniServerUrl, StubHost.ClosedUrl()), appType, new LogService());

    /// <summary>
    /// Mirror of Api: only the central server is reachable and the mini-server seed points at a
    /// closed port.
    /// </summary>
    private static CentralServerApiService Central(string centralServerUrl) =>
        new(StubHost.Config(StubHost.ClosedUrl(), centralServerUrl), new LogService());

    /// <summary>
    /// Posts for two different users so the userCode filter can be shown to return only S-1's
    /// entry; after the delete, S-1's list must be the literal empty JSON array.
    /// </summary>
    [Fact]
    public async Task ApiService_RestVerbsAgainstMiniServer()
    {
        TestEnvironment.NewAppDataFolder();
        await using var mini = await StubHost.StartMiniAsync();
        var api = Api("teacher", mini.Url);

        var created = JsonSerializer.Deserialize<NotificationItem>(
            await api.PostAsync("/api/notifications", new NotificationItem { TargetUserCode = "S-1", Title = "시험 완료", Message = "단어 90점" }), Json)!;
        await api.PostAsync("/api/notifications", new NotificationItem { TargetUserCode = "S-2", Title = "다른 학생" });
        Assert.True(created.NotificationId > 0);
        Assert.NotEmpty(created.CreatedAt);
        var read = JsonSerializer.Deserialize<NotificationItem>(await api.PatchAsync($"/api/notifications/{created.NotificationId}/read", new { }), Json)!;
        Assert.True(read.IsRead);
        var list = JsonSerializer.Deserialize<List<NotificationItem>>(await api.GetAsync("/api/notifications?userCode=S-1"), Json)!;
        Assert.Equal(("시험 완료", true), list.Select(n => (n.Title, n.IsRead)).Single());
        await api.DeleteAsync($"/api/notifications/{created.NotificationId}");
        Assert.Equal("[]", await api.GetAsync("/api/notifications?userCode=S-1"));

        // The Raw variants return the HttpResponseMessage itself, so statuses the string variants
        // hide, 201 Created and 404 for unknown id 9999, can be asserted; each response is
        // disposed by its using.
        using var posted = await api.PostRawAsync("/api/notifications", new NotificationItem { TargetUserCode = "S-3" });
        Assert.Equal(HttpStatusCode.Created, posted.StatusCode);
        using var fetched = await api.GetRawAsync("/api/notifications?userCode=S-3");
        Assert.Contains("\"targetUserCode\":\"S-3\"", await fetched.Content.ReadAsStringAsync());
        using var missing = await api.DeleteRawAsync("/api/notifications/9999");
        Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
    }

    [Fact]
    public async Task ApiService_SendsBearerTokenAndActivationHeaders()
    {
        TestEnvironment.NewAppDataFolder();
        Directory.CreateDirectory(AppConfig.AppDataFolder);
        // The client below is created with "Student", yet the AppType header must be "student" and
        // this lowercase-named activation file must still supply the code header.
        File.WriteAllText(Path.Combine(AppConfig.AppDataFolder, "activation.student.json"), "{\"code\":\"ACT-STUDENT-1\"}");
        await using var recorder = await StubHost.StartRecorderAsync(200);
        var api = Api("Student", recorder.Url);

        api.SetAuthToken("tok-123");
        using (await api.PutRawAsync("/api/x", new { a = 1 })) { }
        // A whitespace-only token is expected to remove the Authorization header, which the check
        // on the second recorded request confirms.
        api.SetAuthToken(" ");
        await api.GetAsync("/api/y");

        var (method, path, headers) = recorder.Requests[0];
        Assert.Equal(("PUT", "/api/x", "Bearer tok-123"), (method, path, headers["Authorization"]));
        Assert.Equal(("student", DeviceFingerprint.Get(), "ACT-STUDENT-1"), (headers["X-Odyssey-AppType"], headers["X-Odyssey-Fp"], headers["X-Odyssey-Code"]));
        // The fingerprint header must be exactly 64 uppercase hex digits, that is 32 bytes written
        // as hex.
        Assert.Matches("^[0-9A-F]{64}$", headers["X-Odyssey-Fp"]);
        Assert.False(recorder.Requests[1].Headers.ContainsKey("Authorization"));
        using (await Api("teacher", recorder.Url).GetRawAsync("/")) { }                  // 활성화 파일이 없는 앱은 코드 헤더 없음
        Assert.Equal(("teacher", false), (recorder.Requests[2].Headers["X-Odyssey-AppType"], recorder.Requests[2].Headers.ContainsKey("X-Odyssey-Code")));
    }

    [Fact]
    public async Task SelfHeal_AcademyRediscoversOnConnectionFailureOnly()
    {
        TestEnvironment.NewAppDataFolder();
        await using var mini = await StubHost.StartMiniAsync();

        // 학원 PC: 기억한 주소(닫힌 포트)가 씨앗보다 먼저 — 연결 실패 → 탐색 → 저장 → 1회 재시도
        MiniServerAddressStore.Save(StubHost.ClosedUrl());
        var academy = Api("academy", StubHost.ClosedUrl());
        await academy.PostAsync("/api/notifications", new NotificationItem { TargetUserCode = "A-1", Title = "자가치유" });
        Assert.Equal("http://127.0.0.1:5000", MiniServerAddressStore.Load());
        Assert.Contains("자가치유", await academy.GetAsync("/api/notifications?userCode=A-1"));

        // 학원 PC 가 아니면 탐색하지 않는다
        MiniServerAddressStore.Clear();
        // A student client with a closed seed gets the connection exception directly and leaves
        // the store empty, so rediscovery is limited to the academy app type.
        await Assert.ThrowsAsync<HttpRequestException>(() => Api("student", StubHost.ClosedUrl()).GetAsync("/api/notifications?userCode=A-1"));
        Assert.Null(MiniServerAddressStore.Load());

        // 답을 받은 실패(401)는 재시도하지 않는다
        await using var failing = await StubHost.StartRecorderAsync(401);
        MiniServerAddressStore.Save(failing.Url);
        // The recorder answers 401. Since a response arrived, the academy client must neither
        // rediscover nor retry: exactly one request is recorded and the stored address stays the
        // recorder's.
        using var response = await Api("academy", StubHost.ClosedUrl()).GetRawAsync("/api/notifications");
        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        Assert.Single(failing.Requests);
        Assert.Equal(failing.Url, MiniServerAddressStore.Load());
    }

    [Fact]
    public async Task Discovery_FindsMiniServerOrNull_AndAddressStoreRemembers()
    {
        TestEnvironment.NewAppDataFolder();
        Assert.Null(await MiniServerDiscovery.DiscoverAsync());
        await using (await StubHost.StartMiniAsync())
            Assert.Equal("http://127.0.0.1:5000", await MiniServerDiscovery.DiscoverAsync());

        Assert.Null(MiniServerAddressStore.Load());
        // Save reports success as a bool.
        Assert.True(MiniServerAddressStore.Save("http://127.0.0.1:5000"));
        Assert.Equal("http://127.0.0.1:5000", MiniServerAddressStore.Load());
        // A stored value that is not a valid URL counts as absent, so Load returns null instead of
        // the bad string.
        File.WriteAllText(Path.Combine(AppConfig.AppDataFolder, "miniserver.address.json"), "{\"baseUrl\":\"not a url\"}");
        Assert.Null(MiniServerAddressStore.Load());
        MiniServerAddressStore.Save("http://127.0.0.1:5000");
        MiniServerAddressStore.Clear();
        Assert.Null(MiniServerAddressStore.Load());
    }

    [Fact]
    public async Task VersionChecks_ComputedByCentralServer_NullWhenUnreachable()
    {
        // Settings are command-line style overrides: student has latest 1.2.0 and minimum 1.1.0,
        // and content has latest version 5.
        await using var central = await StubHost.StartCentralAsync(
            "--Apps:student:LatestVersion=1.2.0", "--Apps:student:MinimumVersion=1.1.0", "--Apps:student:DownloadUrl=http://127.0.0.1/s.zip",
            "--Content:LatestVersion=5", "--Content:SignedUrl=http://127.0.0.1/c5.db");
        var api = Central(central.Url);

        // Worked case: installed 1.0.3 is below both 1.2.0 and 1.1.0, so both flags are true and
        // the configured download URL comes back.
        Assert.Equal(new AppVersionCheckResult("1.2.0", true, true, "http://127.0.0.1/s.zip"), await api.CheckAppVersionAsync("student", "1.0.3"));
        // An app type with no configured entry yields null, the same result as the unreachable
        // server below.
        Assert.Null(await api.CheckAppVersionAsync("nosuchapp", "1.0.0"));
        // Installed content version 4 against latest 5 gives the true flag together with the
        // signed URL.
        Assert.Equal(new ContentVersionCheckResult("5", true, "http://127.0.0.1/c5.db"), await api.CheckContentVersionAsync("4"));

        // Against a closed port, both checks return null instead of throwing.
        var dead = Central(StubHost.ClosedUrl());
        Assert.Null(await dead.CheckAppVersionAsync("student", "1.0.3"));
        Assert.Null(await dead.CheckContentVersionAsync("4"));
    }

    [Fact]
    public async Task ActivationAndCdnPass_AreRefused()
    {
        await using var central = await StubHost.StartCentralAsync();
        var api = Central(central.Url);

        var activation = (await api.ActivateAsync("ANY-CODE", "student", DeviceFingerprint.Get(), forceReplace: true))!;
        Assert.Equal((false, "LICENSE_REFUSED"), (activation.Success, activation.Status));
        Assert.NotEmpty(activation.Message);
        var pass = (await api.GetCdnPassAsync("ANY-CODE", "student", DeviceFingerprint.Get()))!;
        Assert.Equal((false, "LICENSE_REFUSED", (string?)null, (string?)null), (pass.Success, pass.Status, pass.Query, pass.ContentKey));
    }

    [Fact]
    public async Task IssueStudentCode_SuccessUnauthorizedFailedNetworkError()
    {
        // One teacher is configured and bound to this machine's fingerprint, so the same teacher
        // code sent with any other fingerprint is refused.
        await using var central = await StubHost.StartCentralAsync(
            "--Teachers:0:TeacherCode=T-9", $"--Teachers:0:DeviceFingerprint={DeviceFingerprint.Get()}",
            "--Teachers:0:AcademyId=7", "--Teachers:0:AcademyName=테스트학원");
        var api = Central(central.Url);

        // Status mapping under test: a matching code and fingerprint give Success with the academy
        // name and an issue time. A foreign fingerprint gives Unauthorized, and an empty teacher
        // code gives Failed. A closed port gives NetworkError with every other field left at its
        // default.
        var first = await api.IssueStudentCodeAsync("T-9", DeviceFingerprint.Get(), "student-ref");
        Assert.Equal((IssueStudentCodeStatus.Success, "테스트학원"), (first.Status, first.AcademyName));
        Assert.NotNull(first.IssuedAt);
        Assert.Equal(IssueStudentCodeStatus.Unauthorized, (await api.IssueStudentCodeAsync("T-9", "OTHER-PC")).Status);
        Assert.Equal(IssueStudentCodeStatus.Failed, (await api.IssueStudentCodeAsync("", DeviceFingerprint.Get())).Status);
        Assert.Equal(new IssueStudentCodeResult(IssueStudentCodeStatus.NetworkError),
            await Central(StubHost.ClosedUrl()).IssueStudentCodeAsync("T-9", DeviceFingerprint.Get()));
    }

    [Fact]
    public async Task UpdateService_MapsVersionCheckToStatus()
    {
        // One app type per outcome: student's latest equals the running version; teacher's minimum
        // equals it while latest is 9.0.0; academy's minimum of 9.0.0 is above it.
        await using var central = await StubHost.StartCentralAsync(
            $"--Apps:student:LatestVersion={AppConfig.AppVersion}",
            "--Apps:teacher:LatestVersion=9.0.0", $"--Apps:teacher:MinimumVersion={AppConfig.AppVersion}",
            "--Apps:academy:LatestVersion=9.0.0", "--Apps:academy:MinimumVersion=9.0.0", "--Apps:academy:DownloadUrl=http://127.0.0.1/a.zip");

        // Builds a fresh container for each check, so each UpdateService comes from
        // AddCommonInfrastructure wired to that central URL and app type, with the mini-server
        // seed closed.
        async Task<(AppUpdateStatus, UpdateService)> CheckAsync(string centralUrl, string appType)
        {
            var services = new ServiceCollection();
            services.AddSingleton(StubHost.Config(StubHost.ClosedUrl(), centralUrl));
            services.AddCommonInfrastructure(appType);
            var update = services.BuildServiceProvider().GetRequiredService<UpdateService>();
            return (await update.CheckAsync(appType), update);
        }

        Assert.Equal(AppUpdateStatus.UpToDate, (await CheckAsync(central.Url, "student")).Item1);
        Assert.Equal(AppUpdateStatus.UpdateAvailable, (await CheckAsync(central.Url, "teacher")).Item1);
        var (status, update) = await CheckAsync(central.Url, "academy");
        // ForceUpdate keeps the last result, so its LatestVersion and DownloadUrl can be read
        // back.
        Assert.Equal((AppUpdateStatus.ForceUpdate, "9.0.0", "http://127.0.0.1/a.zip"), (status, update.LastResult!.LatestVersion, update.LastResult.DownloadUrl));
        // When the central server is unreachable, the status is CheckFailed and LastResult stays
        // null.
        var (failed, failedUpdate) = await CheckAsync(StubHost.ClosedUrl(), "student");
        Assert.Equal(AppUpdateStatus.CheckFailed, failed);
        Assert.Null(failedUpdate.LastResult);
    }

    [Fact]
    public async Task SignalRConnectionManager_StartsOnRememberedAddressSendsReceivesAndReconnects()
    {
        TestEnvironment.NewAppDataFolder();
        MiniServerAddressStore.Save("http://127.0.0.1:5000");                // 씨앗은 닫힌 포트 — 기억한 주소가 이긴다
        var options = new SignalRConnectionOptions { AcademyCode = "AC1", UserType = "teacher", UserCode = "T-7" };
        var manager = new SignalRConnectionManager(options, StubHost.Config(StubHost.ClosedUrl(), StubHost.ClosedUrl()));
        // On is expected to throw while the manager has never been started.
        Assert.Throws<InvalidOperationException>(() => manager.On<NotificationItem>("Notify", _ => { }));
        // 서버가 아직 없으면 실패를 알리고, 서버가 뜬 뒤 다시 부르면 붙는다
        await Assert.ThrowsAsync<HttpRequestException>(() => manager.StartAsync("/hubs/notification"));
        var mini = await StubHost.StartMiniAsync();
        // Each event completes its TaskCompletionSource through TrySetResult, so the test can
        // await the first occurrence and later repeats are ignored.
        var reconnecting = new TaskCompletionSource();
        var reconnected = new TaskCompletionSource();
        var closed = new TaskCompletionSource();
        manager.Reconnecting += () => reconnecting.TrySetResult();
        manager.Reconnected += () => reconnected.TrySetResult();
        manager.Closed += () => closed.TrySetResult();

        await manager.StartAsync("/hubs/notification");
        Assert.Equal(HubConnectionState.Connected, manager.State);
        var received = new TaskCompletionSource<NotificationItem>();
        using (manager.On<NotificationItem>("Notify", item => received.TrySetResult(item)))
        {
            await manager.SendAsync("Notify", new NotificationItem { TargetUserCode = "T-7", Title = "안녕하세요" });
            var item = await received.Task.WaitAsync(Wait);
            Assert.Equal(("안녕하세요", true), (item.Title, item.NotificationId > 0));
        }

        await mini.DisposeAsync();
        await reconnecting.Task.WaitAsync(Wait);
        reconnected = new TaskCompletionSource();   // 멈추던 옛 서버에 잠깐 다시 붙은 것은 세지 않는다
        await using (await StubHost.StartMiniAsync())
        {
            await reconnected.Task.WaitAsync(Wait);
            Assert.Equal(HubConnectionState.Connected, manager.State);
            // StopAsync is expected to raise Closed and leave the state Disconnected.
            await manager.StopAsync();
            await closed.Task.WaitAsync(Wait);
            Assert.Equal(HubConnectionState.Disconnected, manager.State);

            // 기억한 주소가 없으면 appsettings 씨앗(MiniServerBaseUrl)으로 붙는다
            MiniServerAddressStore.Clear();
            var seeded = new SignalRConnectionManager(options, StubHost.Config("http://127.0.0.1:5000", StubHost.ClosedUrl()));
            await seeded.StartAsync("/hubs/notification");
            Assert.Equal(HubConnectionState.Connected, seeded.State);
            await seeded.StopAsync();
        }
    }

    [Fact]
    public async Task NotificationRealtimeClient_RaisesNotificationReceivedOnServerNotify()
    {
        TestEnvironment.NewAppDataFolder();
        var client = new NotificationRealtimeClient(
            new SignalRConnectionOptions { BaseUrl = "http://127.0.0.1:5000", AcademyCode = "AC1", UserType = "student", UserCode = "S-5" },
            NullLogger<NotificationRealtimeClient>.Instance);
        var received = new TaskCompletionSource<NotificationItem>();
        client.NotificationReceived += item => received.TrySetResult(item);
        await client.StartAsync();                                           // 서버가 아직 없다 — 실패는 기록만 한다
        Assert.Equal(HubConnectionState.Disconnected, client.State);
        await using var mini = await StubHost.StartMiniAsync();
        await client.StartAsync();
        Assert.Equal(HubConnectionState.Connected, client.State);

        var api = Api("teacher", mini.Url);
        // The post for S-9 goes first. Since the TaskCompletionSource keeps only the first item,
        // getting S-5's item shows the client receives only notifications for its own user code.
        await api.PostAsync("/api/notifications", new NotificationItem { TargetUserCode = "S-9", Title = "다른 학생" });
        await api.PostAsync("/api/notifications", new NotificationItem { TargetUserCode = "S-5", Title = "숙제 확인", Type = "homework" });
        var item = await received.Task.WaitAsync(Wait);
        Assert.Equal(("S-5", "숙제 확인", "homework"), (item.TargetUserCode, item.Title, item.Type));

        await client.StopAsync();
        Assert.Equal(HubConnectionState.Disconnected, client.State);
    }
}
