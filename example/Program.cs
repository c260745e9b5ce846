// Odyssey.WPF.Common 사용 예 — 호스트 앱(학생·선생님·학원 PC)이 하는 일만 한다.
//   dotnet run --project example -- <appType> [studentCode]
// appsettings.json 의 서버 주소는 stubs/ 의 스탠드인(127.0.0.1)을 가리킨다.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Odyssey.WPF.Common.Constants;
using Odyssey.WPF.Common.Extensions;
using Odyssey.WPF.Common.Models.Content.Word;
using Odyssey.WPF.Common.Models.Session;
using Odyssey.WPF.Common.Services.Database;
using Odyssey.WPF.Common.Services.Network;
using Odyssey.WPF.Common.Services.System;
using System.Net;

// The first argument selects the app type, which defaults to "student". The same value goes to the
// service registration and to the update check below.
string appType = args.Length > 0 ? args[0] : "student";
string studentCode = args.Length > 1 ? args[1] : "EXAMPLE-001";

var configuration = new ConfigurationBuilder()
    .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
    .Build();
// 학원 PC 의 자가치유 탐색도 방송 대신 이 PC 로만 보낸다.
MiniServerDiscovery.TargetAddress = IPAddress.Parse(configuration["DiscoveryAddress"] ?? IPAddress.Broadcast.ToString());

var services = new ServiceCollection();
// Registers the loaded configuration as a singleton so that the shared services can resolve
// IConfiguration from the container.
services.AddSingleton<IConfiguration>(configuration);
services.AddCommonInfrastructure(appType);
// The using declaration disposes the provider and the disposable singletons it created when the
// program ends.
using var provider = services.BuildServiceProvider();

// 로컬 저장소 준비 + 테스트 학생
var data = provider.GetRequiredService<DataDatabaseService>();
// Both local databases are initialized before the test student is inserted and queried below.
await data.InitializeAsync();
await provider.GetRequiredService<LearnedDatabaseService>().InitializeAsync();
await data.InsertTestStudentAsync(studentCode, "Example Student");
var student = (await data.GetStudentByCodeAsync(studentCode))!;
var loc = (await data.GetWordUserLocAsync(student.StudentId))!;

// 단어 학습 한 회차: 시작 → Step 1.1~1.3 통과 → 채점 → 완료
var session = new WordSession
{
    NewWords = new[] { 100, 100, 50, 0 }
        .Select(score => new SessionWordItem { IsNew = true, Content = new WordItem(), ScoreStep2 = score, ScoreFirstRound = score })
        .ToList(),
};
session.CommitRoundScore();
// With int.MaxValue every recent result is fetched. If two earlier results exist for the current
// unit, the count is 2 and this run records inning 3.
int inning = (await data.GetRecentWordResultsAsync(student.StudentId, int.MaxValue)).Count(r => r.UnitNo == loc.CurrentUnit) + 1;
// The returned row id keys every later step of this run: the phase marks, the score update and the
// completion.
long resultId = await data.InsertWordResultStartAsync(student.StudentId, loc.CurrentLevel, loc.CurrentUnit, session.SessionType, inning, session.NewWordCount);
foreach (var phase in new[] { "step1_1", "step1_2", "step1_3" })
    await data.MarkWordPhasePassedAsync(resultId, phase);
// The scores are taken from the session after CommitRoundScore has run.
await data.UpdateWordResultScoreAsync(resultId, session.ScoreFirst, session.ScoreFinal, session.FinalNewCorrectCount);
await data.MarkWordResultCompletedAsync(resultId);

Console.WriteLine($"Student {student.StudentCode} (id {student.StudentId}) — send queue:");
// The pending queue is filtered by StudentId, so only this student's rows are listed.
foreach (var r in (await data.GetPendingWordResultsAsync()).Where(r => r.StudentId == student.StudentId))
    Console.WriteLine($"  WORD result {r.ResultId}: level {r.Level} unit {r.UnitNo} inning {r.Inning}, score {r.ScoreFirst} → {r.ScoreFinal}, {r.CorrectCount}/{r.TotalCount}, completed {r.CompletedAt}");

// 중앙 서버에 앱 버전 확인
var update = provider.GetRequiredService<UpdateService>();
var status = await update.CheckAsync(appType);
// The property pattern adds the latest version and download URL only when LastResult is not null.
Console.WriteLine($"App update ({appType} {AppConfig.AppVersion}): {status}"
    + (update.LastResult is { } latest ? $" — latest {latest.LatestVersion}, {latest.DownloadUrl}" : ""));
