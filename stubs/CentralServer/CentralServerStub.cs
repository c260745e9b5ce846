// 스탠드인: Odyssey 중앙 서버(Central) 대역. 실제 서버는 여기서 구할 수 없어, Odyssey.WPF.Common 의
// CentralServerApiService 가 부르는 엔드포인트만 제공한다. 127.0.0.1 에만 바인딩한다 (--urls 또는 설정 "Urls").
//  - 앱·콘텐츠 버전체크: 설정(CentralServer.settings.json)의 앱 종류별 최신·최소 버전과 비교해 계산한다.
//  - 활성화·CDN 통행증: 라이선스 쪽이므로 언제나 거부한다 (어떤 설정·날짜·입력으로도 성공하지 않는다).
//  - 학생코드 발행: 설정 "Teachers" 에 등록된 (선생님 코드, 기기 지문) 쌍만 허용하고 새 코드를 만든다.
using System.Security.Cryptography;

namespace Odyssey.Stubs.CentralServer;

public record AppVersionRequest(string AppType, string CurrentVersion);
public record ContentVersionRequest(string CurrentContentVersion);
public record IssueStudentCodeRequest(string? TeacherCode, string? DeviceFingerprint, string? StudentRef);

public static class CentralServerStub
{
    private const string CodeAlphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Configuration.AddJsonFile("CentralServer.settings.json", optional: true).AddCommandLine(args);
        builder.WebHost.UseUrls(builder.Configuration["Urls"] ?? "http://127.0.0.1:5100");
        var app = builder.Build();
        var config = app.Configuration;
        var issuedCodes = new HashSet<string>();

        app.MapPost("/api/app/version-check", (AppVersionRequest req) =>
        {
            var appSettings = config.GetSection($"Apps:{req.AppType}");
            if (!appSettings.Exists()) return Results.NotFound();
            var latest = ParseVersion(appSettings["LatestVersion"]);
            var current = ParseVersion(req.CurrentVersion);
            return Results.Ok(new
            {
                latestVersion = latest.ToString(),
                updateAvailable = current < latest,
                forceUpdate = current < ParseVersion(appSettings["MinimumVersion"]),
                downloadUrl = appSettings["DownloadUrl"] ?? "",
            });
        });

        app.MapPost("/api/content/version-check", (ContentVersionRequest req) =>
        {
            var latest = ParseVersion(config["Content:LatestVersion"]);
            bool updateAvailable = ParseVersion(req.CurrentContentVersion) < latest;
            return Results.Ok(new
            {
                latestVersion = config["Content:LatestVersion"] ?? "",
                updateAvailable,
                signedUrl = updateAvailable ? config["Content:SignedUrl"] ?? "" : "",
            });
        });

        // 라이선스 쪽: 이 스탠드인은 활성화·통행증을 내주지 않는다.
        const string refusal = "중앙 서버 스탠드인은 라이선스를 발급하지 않습니다.";
        app.MapPost("/api/activate", () =>
            Results.Ok(new { success = false, status = "LICENSE_REFUSED", message = refusal }));
        app.MapPost("/api/cdn/pass", () =>
            Results.Ok(new { success = false, status = "LICENSE_REFUSED", query = (string?)null, expiresAt = (DateTime?)null, contentKey = (string?)null }));

        app.MapPost("/api/code/issue-student", (IssueStudentCodeRequest req) =>
        {
            if (string.IsNullOrWhiteSpace(req.TeacherCode) || string.IsNullOrWhiteSpace(req.DeviceFingerprint))
                return Results.BadRequest();
            var teacher = config.GetSection("Teachers").GetChildren().FirstOrDefault(t =>
                t["TeacherCode"] == req.TeacherCode && t["DeviceFingerprint"] == req.DeviceFingerprint);
            if (teacher == null) return Results.Unauthorized();

            string code;
            lock (issuedCodes)
            {
                do code = "S-" + RandomNumberGenerator.GetString(CodeAlphabet, 8);
                while (!issuedCodes.Add(code));
            }
            return Results.Ok(new
            {
                code,
                appType = "student",
                academyId = int.Parse(teacher["AcademyId"] ?? "0"),
                academyName = teacher["AcademyName"] ?? "",
                isOneTime = true,
                issuedAt = DateTime.Now,
            });
        });

        return app;
    }

    private static Version ParseVersion(string? text) =>
        Version.TryParse(text, out var v) ? v : int.TryParse(text, out var major) ? new Version(major, 0) : new Version(0, 0);
}
