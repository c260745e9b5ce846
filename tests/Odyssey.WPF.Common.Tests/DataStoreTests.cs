/*
 * Integration tests for DataDatabaseService, the writable per-academy store of students, study
 * progress, results and logs. Each test calls FreshAsync to get a newly initialized database in
 * its own app data folder, adds students through the test-student or server-upsert paths, then
 * drives one module's write and read calls in the order the app would. ExecAsync writes rows
 * straight into the file for tables the service only receives from the server. FinishedSession
 * builds a scored WordSession so word results can be stored without running a real session. Later
 * tests check what the send queue holds and what the schedule and teacher views derive from these
 * rows.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Constants;
using Odyssey.WPF.Common.Models.Content.Word;
using Odyssey.WPF.Common.Models.Domain;
using Odyssey.WPF.Common.Models.Log;
using Odyssey.WPF.Common.Models.Result;
using Odyssey.WPF.Common.Models.Session;
using Odyssey.WPF.Common.Services.Database;
using Xunit;

namespace Odyssey.WPF.Common.Tests;

// JOBS 4–16: 새 odyssey_data.db 에 앱처럼 쓰고 읽는다.
public class DataStoreTests
{
    /// <summary>
    /// Each call points the app data folder at a new location before InitializeAsync, so the schema
    /// is created in an empty file and no rows leak between tests.
    /// </summary>
    private static async Task<DataDatabaseService> FreshAsync()
    {
        TestEnvironment.NewAppDataFolder();
        var db = new DataDatabaseService();
        await db.InitializeAsync();
        return db;
    }

    /// <summary>
    /// Inserts a test student and reads it back, because the id is assigned by the store and the
    /// insert does not return it.
    /// </summary>
    private static async Task<int> StudentAsync(DataDatabaseService db, string code)
    {
        await db.InsertTestStudentAsync(code, "학생 " + code);
        return (await db.GetStudentByCodeAsync(code))!.StudentId;
    }

    // 서버 동기화로 채워지는 표(휴일·도메인 트랙)는 테스트가 직접 행을 넣는다.
    private static async Task ExecAsync(string sql, object? args = null)
    {
        using var conn = new SqliteConnection($"Data Source={Path.Combine(AppConfig.AppDataFolder, AppConfig.DataDbFileName)}");
        await conn.ExecuteAsync(sql, args);
    }

    /// <summary>
    /// Each score is set as both the step-2 score and the first-round score of a new word.
    /// CommitRoundScore then fixes the session score. Stored results average the words: scores 100
    /// and 0 give 50, as later tests show.
    /// </summary>
    private static WordSession FinishedSession(params int[] scores)
    {
        var session = new WordSession
        {
            NewWords = scores.Select(s => new SessionWordItem { IsNew = true, Content = new WordItem(), ScoreStep2 = s, ScoreFirstRound = s }).ToList(),
        };
        session.CommitRoundScore();
        return session;
    }

    [Fact]
    public async Task Initialize_CreatesSchemaOnNewFileAndKeepsDataOnExistingOne()
    {
        var db = await FreshAsync();
        // InitializeAsync creates the data file when it does not exist.
        Assert.True(File.Exists(Path.Combine(AppConfig.AppDataFolder, AppConfig.DataDbFileName)));
        int academyId = await db.GetAcademyIdAsync();
        int sid = await StudentAsync(db, "S1");

        // A second InitializeAsync on an existing file must keep all rows: academy, student and
        // user locations are checked unchanged afterwards.
        await db.InitializeAsync();

        Assert.Equal(academyId, await db.GetAcademyIdAsync());
        Assert.Equal(sid, (await db.GetStudentByCodeAsync("S1"))!.StudentId);
        // A test student gets one user location row per module, nine in all.
        Assert.Equal(9, (await db.GetAllUserLocsAsync(sid)).Count);
        Assert.Equal("TEST", await db.GetAcademyCodeAsync());
    }

    [Fact]
    public async Task StudentsTeachersAndAcademy()
    {
        var db = await FreshAsync();
        // The third entry has a blank module name and is expected to be skipped, since only
        // GRAMMAR and WORD rows appear afterwards.
        var locs = new List<UserLocSync>
        {
            new() { ModuleName = "WORD", CurrentLevel = 4, DailyWordCount = 20, IsStudy = 1, ScheduleDays = "135", Pace = 2 },
            new() { ModuleName = "GRAMMAR", CurrentLevel = 2, CurrentUnitId = 7, IsStudy = 1, Pace = 9 },
            new() { ModuleName = " " },
        };
        await db.UpsertStudentFromServerAsync(501, "AC1", "S501", "김철수", 4, false, "tok", "2026-12-31", locs);
        // A second upsert for the same student id updates name, level, orientation flag and token
        // instead of adding a row.
        await db.UpsertStudentFromServerAsync(501, "AC1", "S501", "김철수2", 5, true, "tok2", "2027-01-31", locs);
        await db.UpsertStudentFromServerAsync(502, "AC1", "S502", "이영희", 3, false, "tok", "2026-12-31", new List<UserLocSync>());

        var s501 = (await db.GetStudentByCodeAsync("S501"))!;
        Assert.Equal((501, "김철수2", 5, true, "tok2"), (s501.StudentId, s501.Name, s501.Level, s501.OrientationCompleted, s501.AuthToken));
        var loc501 = (await db.GetAllUserLocsAsync(501)).ToDictionary(l => l.ModuleName);
        Assert.Equal(new[] { "GRAMMAR", "WORD" }, loc501.Keys.OrderBy(k => k));
        // The WORD location keeps the daily count, schedule days and pace sent by the server.
        Assert.Equal((20, "135", 2), (await db.GetWordUserLocAsync(501) is { } w ? (w.DailyWordCount, loc501["WORD"].ScheduleDays, loc501["WORD"].Pace) : default));
        // GRAMMAR was sent with no schedule and pace 9. It is stored with schedule days 12345 and
        // pace 1.
        Assert.Equal((7, "12345", 1), (loc501["GRAMMAR"].CurrentUnitId, loc501["GRAMMAR"].ScheduleDays, loc501["GRAMMAR"].Pace));
        Assert.Equal(9, (await db.GetAllUserLocsAsync(502)).Count);   // 서버 위치가 없으면 전 모듈 기본값

        await db.InsertTestStudentAsync("T1", "테스트");
        await db.InsertTestStudentAsync("T1", "테스트");               // 이미 있으면 아무것도 하지 않는다
        int t1 = (await db.GetStudentByCodeAsync("T1"))!.StudentId;
        // Despite the repeated insert, exactly one T1 student exists.
        Assert.Single(await db.GetAllStudentsAsync(), s => s.StudentCode == "T1");
        Assert.Equal(9, (await db.GetAllUserLocsAsync(t1)).Count);
        // A test student's WORD location starts at level 10.
        Assert.Equal(10, (await db.GetWordUserLocAsync(t1))!.CurrentLevel);

        await db.SetOrientationCompletedAsync(t1);
        await db.UpdateStudentAsync(t1, "바뀐이름", 6);
        await db.UpdatePhotoPathAsync(t1, "/photos/t1.png", "2026-12-01T10:00:00");
        var t = (await db.GetStudentByCodeAsync("T1"))!;
        Assert.Equal((true, "바뀐이름", 6, "/photos/t1.png"), (t.OrientationCompleted, t.Name, t.Level, t.PhotoPath));

        // A deactivated student is hidden from both the code lookup and the student list.
        await db.DeactivateStudentAsync(502);
        Assert.Null(await db.GetStudentByCodeAsync("S502"));
        Assert.Equal(new[] { "S501", "T1" }, (await db.GetAllStudentsAsync()).Select(s => s.StudentCode).OrderBy(c => c));
        Assert.Null(await db.GetStudentByCodeAsync("NOPE"));

        await db.UpsertTeacherFromServerAsync(7, "AC1", "TC7", "박선생", "admin", true, true, "ttok", null);
        // Upserting teacher 7 again updates the name and the active flag. Orientation stays true
        // from the first upsert.
        await db.UpsertTeacherFromServerAsync(7, "AC1", "TC7", "박선생님", "admin", true, false, "ttok", null);
        var teacher = (await db.GetTeacherByCodeAsync("TC7"))!;
        Assert.Equal((7, "박선생님", "admin", false, true), (teacher.TeacherId, teacher.Name, teacher.Role, teacher.IsActive, teacher.OrientationCompleted));
        await db.InsertTestTeacherAsync("TC8", "테스트 선생");
        // As with students, a second test insert for an existing code leaves the first name in
        // place.
        await db.InsertTestTeacherAsync("TC8", "다른 이름");
        Assert.Equal("테스트 선생", (await db.GetTeacherByCodeAsync("TC8"))!.Name);
        Assert.Null(await db.GetTeacherByCodeAsync("NOPE"));

        Assert.True(await db.GetAcademyIdAsync() > 0);
        // No verification time is stored on a new database. After the update it must fall within a
        // minute of now.
        Assert.Null(await db.GetLastVerifiedAtAsync());
        await db.UpdateLastVerifiedAtAsync();
        Assert.InRange((await db.GetLastVerifiedAtAsync())!.Value, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public async Task WordStudy()
    {
        var db = await FreshAsync();
        int sid = await StudentAsync(db, "W1");

        var today = DateTime.Today;
        // Arguments after the word id are level, next review date and the result flags. The
        // trailing comments give each word's expected review status.
        await db.UpsertWordStatusAsync(sid, 101, 1, today, true, false, 1, 0, 0, 0);              // 오늘 복습 (1/3)
        await db.UpsertWordStatusAsync(sid, 102, 2, today.AddDays(-14), true, false, 1, 0, 0, 0); // 2주 지남 (14/7)
        await db.UpsertWordStatusAsync(sid, 103, 1, today.AddDays(2), true, false, 1, 0, 0, 0);   // 아직
        await db.UpsertWordStatusAsync(sid, 104, 0, today.AddDays(-1), true, false, 0, 0, 0, 0);  // 레벨 0 은 제외
        // A second upsert for word 101 records a wrong answer. It accumulates onto the existing
        // row: exposure count 2, wrong count 1, streak reset to 0, error weight 50 and the
        // error-pool flag set.
        await db.UpsertWordStatusAsync(sid, 101, 1, today, false, true, 0, 1, 50, 1);              // 오답: 연속 정답 초기화
        var candidates = await db.GetReviewCandidatesAsync(sid, 10);
        // Only due words at level 1 or above are candidates. 103 is not due yet and 104 is level
        // 0. The longest-overdue word, 102, comes first.
        Assert.Equal(new[] { 102, 101 }, candidates.Select(c => c.WordId));
        Assert.Equal((1, 0, 2, 50, 1), (candidates[1].WrongCount, candidates[1].CorrectStreak, candidates[1].TotalExposedCount, candidates[1].ErrorWeight, candidates[1].InErrorPool));
        Assert.Single(await db.GetReviewCandidatesAsync(sid, 1));
        // Every level from 0 to 4 is a key, including empty ones: level 0 holds 104, level 1 holds
        // 101 and 103, level 2 holds 102.
        Assert.Equal(new Dictionary<int, int> { [0] = 1, [1] = 2, [2] = 1, [3] = 0, [4] = 0 }, await db.GetMasteryDistributionAsync(sid));

        await db.UpdateWordUserLocAsync(sid, 40, "prep");
        await db.UpdateWordStudyPhaseAsync(sid, "exam");
        var loc = (await db.GetWordUserLocAsync(sid))!;
        Assert.Equal((40, "exam"), (loc.CurrentWordNo, loc.StudyPhase));
        // An unknown student has no WORD location, so the lookup returns null.
        Assert.Null(await db.GetWordUserLocAsync(9999));

        // Starts an in-progress result with inning 2. Its phase flags begin unset.
        long rid = await db.InsertWordResultStartAsync(sid, 3, 11, "daily", 2, 4);
        await db.MarkWordPhasePassedAsync(rid, "step1_1");
        await db.MarkWordPhasePassedAsync(rid, "step1_2");
        // The tuple holds the result id, inning 2, and flags showing step1_1 and step1_2 passed
        // but not step1_3.
        Assert.Equal((rid, 2, 1, 1, 0), await db.GetIncompleteWordResultAsync(sid, 3, 11, "daily"));
        // Only recognised phase names are accepted. Any other name throws ArgumentException before
        // anything is written.
        await Assert.ThrowsAsync<ArgumentException>(() => db.MarkWordPhasePassedAsync(rid, "step2"));
        await db.MarkWordPhasePassedAsync(rid, "step1_3");
        await db.UpdateWordResultScoreAsync(rid, 70, 85, 3);
        // A scored but uncompleted result is not yet today's result.
        Assert.Null(await db.GetTodayWordResultAsync(sid, 3, 11));      // 완료 전에는 오늘 결과가 아니다
        await db.MarkWordResultCompletedAsync(rid);
        // Once completed, the result is no longer returned as incomplete.
        Assert.Null(await db.GetIncompleteWordResultAsync(sid, 3, 11, "daily"));
        var todayResult = (await db.GetTodayWordResultAsync(sid, 3, 11))!;
        Assert.Equal((rid, 70, 85, 3, 2), (todayResult.ResultId, todayResult.ScoreFirst, todayResult.ScoreFinal, todayResult.CorrectCount, todayResult.Inning));

        await db.InsertWordLogsAsync(rid, sid, new List<WordLogEntry>
        {
            new() { WordId = 101, QuestionType = "영어쓰기", CorrectAnswer = "return", StudentAnswer = "retrun", Score = 50, IsNewWord = true, ExamStep = 2 },
            new() { WordId = 102, QuestionType = "어원빈칸", CorrectAnswer = "re", StudentAnswer = "re", IsCorrect = true, Score = 100, ExamStep = 3 },
        });
        // IsCorrect was not set on the first entry, so it reads back false.
        var logs = await db.GetWordLogsByResultIdAsync(rid);
        Assert.Equal(new[] { (101, "retrun", 50, false, 2), (102, "re", 100, true, 3) },
            logs.Select(l => (l.WordId, l.StudentAnswer, l.Score, l.IsCorrect, l.ExamStep)));
        // Each logged word id has its status reachable through the result id.
        Assert.Equal(new[] { 101, 102 }, (await db.GetWordStatusesByResultIdAsync(rid)).Select(s => s.WordId).OrderBy(i => i));
        Assert.Empty(await db.GetWordLogsByResultIdAsync(rid + 1));

        // Stores a finished session straight as a result. It is recorded as inning 1, and the last
        // argument does not set the inning.
        long second = await db.InsertWordResultAndGetIdAsync(sid, FinishedSession(100, 0), loc, 12);
        var recent = await db.GetRecentWordResultsAsync(sid);
        // Recent results list the latest insert first.
        Assert.Equal(new[] { (second, 1), (rid, 2) }, recent.Select(r => (r.ResultId, r.Inning)));
        Assert.Equal("(2회차)", recent[1].InningDisplay);
        // The optional second argument limits how many recent results come back.
        Assert.Single(await db.GetRecentWordResultsAsync(sid, 1));
        var todays = await db.GetTodayWordResultsAsync();
        // Today's results carry the student's name. The later insert, inning 1, comes first.
        Assert.Equal(new[] { ("학생 W1", 1), ("학생 W1", 2) }, todays.Select(r => (r.StudentName, r.Inning)));
    }

    [Fact]
    public async Task GrammarStudy()
    {
        var db = await FreshAsync();
        int sid = await StudentAsync(db, "G1");

        await db.InsertGrammarMasteryAsync(sid, "TAG_A", 5, 7);
        await db.InsertGrammarMasteryAsync(sid, "TAG_B", 5, 6);
        // Inserting mastery for an existing tag does not overwrite it.
        await db.InsertGrammarMasteryAsync(sid, "TAG_A", 6, 20);        // 이미 있는 태그는 그대로
        // Arguments are mastery, next review unit and last reviewed unit.
        await db.UpdateGrammarMasteryAsync(sid, "TAG_B", 3, 9, 6);
        // A tag is due when its next review unit is at or below the given unit. At unit 7 only
        // TAG_A (next 7) is due, and TAG_B (next 9) is not.
        Assert.Equal(new[] { "TAG_A" }, (await db.GetReviewDueTagsAsync(sid, 7)).Select(m => m.TagCode));
        var due = await db.GetReviewDueTagsAsync(sid, 9);
        // TAG_A keeps the values from its first insert: mastery 1, next review unit 7, last
        // reviewed unit 5.
        Assert.Equal(new[] { ("TAG_A", 1, 7, 5), ("TAG_B", 3, 9, 6) }, due.Select(m => (m.TagCode, m.Mastery, m.NextReviewUnit, m.LastReviewedUnit ?? 0)));
        Assert.Empty(await db.GetReviewDueTagsAsync(sid, 6));

        long rid = await db.InsertGrammarResultAsync(sid, 5, 60, 60, 10, 6);
        // The final score passed at insert is readable as today's result right away.
        Assert.Equal(60, (await db.GetTodayGrammarResultAsync(sid, 5))!.ScoreFinal);
        // Updating the score changes first score, final score and correct count together.
        await db.UpdateGrammarResultScoreAsync(rid, 60, 90, 9);
        var today = (await db.GetTodayGrammarResultAsync(sid, 5))!;
        Assert.Equal((rid, 60, 90, 9), (today.ResultId, today.ScoreFirst, today.ScoreFinal, today.CorrectCount));
        // A result for unit 5 is not returned for unit 6.
        Assert.Null(await db.GetTodayGrammarResultAsync(sid, 6));

        await db.InsertGrammarLogsAsync(rid, sid, new List<GrammarLogEntry>
        {
            new() { GrammarId = 31, ExamStep = 1, IsCorrect = false, StudentAnswer = "2" },
            new() { GrammarId = 31, ExamStep = 2, IsCorrect = true, StudentAnswer = "3" },
        });
        Assert.Equal(new[] { (1, false, "2"), (2, true, "3") },
            (await db.GetGrammarLogsByResultIdAsync(rid)).Select(l => (l.ExamStep, l.IsCorrect, l.StudentAnswer)));
        // Both mastery rows of this student are found through the result id.
        Assert.Equal(2, (await db.GetGrammarMasteriesByResultIdAsync(rid)).Count);
        Assert.Empty(await db.GetGrammarMasteriesByResultIdAsync(rid + 1));

        // The grammar current unit starts at 1, and an unknown student also reads as 1.
        Assert.Equal(1, await db.GetGrammarCurrentUnitIdAsync(sid));
        await db.UpdateGrammarCurrentUnitIdAsync(sid, 4);
        Assert.Equal(4, await db.GetGrammarCurrentUnitIdAsync(sid));
        Assert.Equal(1, await db.GetGrammarCurrentUnitIdAsync(9999));
        // One grammar result exists, labelled with module name, student name and the updated final
        // score.
        Assert.Equal(("GRAMMAR", "학생 G1", 90), (await db.GetAllRecentGrammarResultsAsync()).Select(r => (r.Module, r.StudentName, r.ScoreFinal)).Single());
    }

    [Fact]
    public async Task SyntaxStudy()
    {
        var db = await FreshAsync();
        int sid = await StudentAsync(db, "X1");

        // The fourth argument is stored as null. The update below supplies every score.
        long rid = await db.InsertSyntaxResultAsync(sid, 2, 50, null, 50, 4, 2);
        await db.UpdateSyntaxResultScoreAsync(rid, 50, 80, 80, 3);
        var today = (await db.GetTodaySyntaxResultAsync(sid, 2))!;
        Assert.Equal((rid, 80, 3), (today.ResultId, today.ScoreFinal, today.CorrectCount));
        Assert.Null(await db.GetTodaySyntaxResultAsync(sid, 3));

        await db.InsertSyntaxLogsAsync(rid, sid, new List<SyntaxLogEntry>
        {
            new() { SentenceId = 11, ListType = "-", StepType = 1, TagCode = "S1", IsCorrect = true, SyntaxScore = 1, KorScore = 0.5, SentenceScore = 75,
                    Chunks = { new() { ChunkIdx = 1, ChunkCode = "V", GradeStep = "GPT_1", KorCorrect = true, KorScore = 50 },
                               new() { ChunkIdx = 0, ChunkCode = "S", StudentChunkWords = "I", SyntaxCorrect = true, GradeStep = "CACHE" } } },
            new() { SentenceId = 12, ListType = "REVIEW", StepType = 2, TagCode = "S2", Chunks = { new() { ChunkIdx = 0, ChunkCode = "S" } } },
        });
        var logs = await db.GetSyntaxLogsByResultIdAsync(rid);
        // A SentenceScore never set reads back as 0.
        Assert.Equal(new[] { (11, "-", 75.0), (12, "REVIEW", 0.0) }, logs.Select(l => (l.SentenceId, l.ListType, l.SentenceScore)));
        // Chunks come back in ChunkIdx order, so S (index 0) comes before V even though V was
        // inserted first.
        Assert.Equal(new[] { ("S", "CACHE"), ("V", "GPT_1") }, (await db.GetSyntaxLogChunksByLogIdAsync(logs[0].LogId)).Select(c => (c.ChunkCode, c.GradeStep)));
        var details = await db.GetSyntaxLogDetailsByResultIdAsync(rid);
        // Each detail carries its own chunk list, two for sentence 11 and one for sentence 12.
        Assert.Equal(new[] { 2, 1 }, details.Select(d => d.Chunks.Count));
        Assert.Equal(("S", true, "I"), (details[0].Chunks[0].ChunkCode, details[0].Chunks[0].SyntaxCorrect, details[0].Chunks[0].StudentChunkWords));
        Assert.Empty(await db.GetSyntaxLogDetailsByResultIdAsync(rid + 1));
        // Only sentence 12 was logged with list type REVIEW, and it is the only key in the seen
        // map.
        Assert.Equal(new[] { 12 }, (await db.GetSyntaxReviewSeenMapAsync(sid)).Keys);

        // 잘못된 list_type 은 표가 거부하고 묶음 전체가 되돌려진다
        await Assert.ThrowsAsync<SqliteException>(() => db.InsertSyntaxLogsAsync(rid, sid, new List<SyntaxLogEntry>
        {
            new() { SentenceId = 13, ListType = "-", StepType = 1 },
            new() { SentenceId = 14, ListType = "BAD", StepType = 1 },
        }));
        // After the failed batch the log count is still 2, so the valid first entry was not kept
        // either.
        Assert.Equal(2, (await db.GetSyntaxLogsByResultIdAsync(rid)).Count);

        await db.InsertSyntaxMasteryAsync(sid, "S1", 2, 3);
        await db.InsertSyntaxMasteryAsync(sid, "S2", 2, 5);
        // Arguments are mastery, next review unit and last reviewed unit, as in the grammar
        // methods.
        await db.UpdateSyntaxMasteryAsync(sid, "S1", 2, 4, 3);
        // At unit 4 only S1 (next 4) is due, and S2 (next 5) is not.
        Assert.Equal(new[] { ("S1", 2, 4) }, (await db.GetSyntaxReviewDueTagsAsync(sid, 4)).Select(m => (m.TagCode, m.Mastery, m.NextReviewUnit)));
        Assert.Equal(2, (await db.GetSyntaxMasteriesByResultIdAsync(rid)).Count);

        // Progress starts as unit 1, step 0, and 0 for the third value.
        Assert.Equal((1, 0, 0), await db.GetSyntaxProgressAsync(sid));
        await db.UpdateSyntaxProgressAsync(sid, 3, 2, 5);
        Assert.Equal((3, 2, 5), await db.GetSyntaxProgressAsync(sid));
        // The current unit reads the first value written by UpdateSyntaxProgressAsync.
        Assert.Equal(3, await db.GetSyntaxCurrentUnitIdAsync(sid));
        await db.UpdateSyntaxCurrentUnitIdAsync(sid, 4);
        Assert.Equal(4, await db.GetSyntaxCurrentUnitIdAsync(sid));
        Assert.Equal(1, await db.GetSyntaxCurrentUnitIdAsync(9999));    // 처음 보는 학생은 행을 만들고 1
        Assert.Equal((1, 0, 0), await db.GetSyntaxProgressAsync(9999));
    }

    [Fact]
    public async Task ReadingStudy()
    {
        var db = await FreshAsync();
        int sid = await StudentAsync(db, "R1");

        // The academy id is read from the store and passed in, together with level and unit.
        long rid = await db.InsertReadingResultStartedAsync(sid, await db.GetAcademyIdAsync(), 2, 7);
        await db.UpdateReadingStep1ScoreAsync(rid, 80);
        // Step 2 is a pass flag rather than a score.
        await db.UpdateReadingStep2PassedAsync(rid);
        await db.UpdateReadingStep3ScoreAsync(rid, 70);
        await db.UpdateReadingStep4ScoreAsync(rid, 90);
        await db.UpdateReadingStep5ScoreAsync(rid, 61);
        // Before completion the result is the student's latest incomplete one for unit 7.
        Assert.Equal(rid, (await db.GetLatestIncompleteReadingResultAsync(sid, 7))!.ResultId);
        await db.UpdateReadingStep6ScoreAsync(rid, 100);
        await db.MarkReadingResultCompletedAsync(rid);
        var result = (await db.GetReadingResultByIdAsync(rid))!;
        // Completion sets the final score from the five scored steps. Step 2 has only a pass flag
        // and is not averaged.
        Assert.Equal((1, 80, 1, 70, 90, 61, 100, 80), (result.IsCompleted, result.Step1Score, result.Step2Passed, result.Step3Score,
            result.Step4Score, result.Step5Score, result.Step6Score, result.ScoreFinal));   // (80+70+90+61+100)/5 = 80.2
        Assert.Null(await db.GetLatestIncompleteReadingResultAsync(sid, 7));
        Assert.Null(await db.GetReadingResultByIdAsync(rid + 1));

        await db.InsertReadingLogsAsync(rid, sid, new List<ReadingLogEntry>
        {
            new() { StepType = "WORD", ItemId = 5, StudentInput = "apple", IsCorrect = true, Score = 100 },
            new() { StepType = "SYNTAX", ItemId = 6, Score = 50, Chunks =
            {
                new() { ChunkIdx = 1, ChunkCode = "V", SyntaxCorrect = false, GradeStep = "WRONG" },
                new() { ChunkIdx = 0, ChunkCode = "S", SyntaxCorrect = true, StudentKorInput = "나는", KorCorrect = true, KorScore = 100, GradeStep = "MORPH" },
            } },
        });
        var logs = await db.GetReadingLogsByResultIdAsync(rid);
        Assert.Equal(new[] { ("WORD", 5, "apple"), ("SYNTAX", 6, (string?)null) }, logs.Select(l => (l.StepType, l.ItemId, l.StudentInput)));
        // A WORD log has no chunks.
        Assert.Empty(await db.GetReadingLogChunksByLogIdAsync(logs[0].LogId));
        // Chunks are read in ChunkIdx order, and a chunk without Korean input reads back null.
        Assert.Equal(new[] { ("S", "나는"), ("V", (string?)null) }, (await db.GetReadingLogChunksByLogIdAsync(logs[1].LogId)).Select(c => (c.ChunkCode, c.StudentKorInput)));

        // Reading progress starts at (1, 0, 0). An unknown student's current unit is 1.
        Assert.Equal((1, 0, 0), await db.GetReadingProgressAsync(sid));
        await db.UpdateReadingProgressAsync(sid, 8, 3, 2);
        Assert.Equal((8, 3, 2), await db.GetReadingProgressAsync(sid));
        Assert.Equal(8, await db.GetReadingCurrentUnitIdAsync(sid));
        Assert.Equal(1, await db.GetReadingCurrentUnitIdAsync(9999));
    }

    [Fact]
    public async Task WritingStudy()
    {
        var db = await FreshAsync();
        int sid = await StudentAsync(db, "WR1");

        // Writing progress starts at (1, 1, 0), unlike the (1, 0, 0) of reading, syntax and
        // speaking.
        Assert.Equal((1, 1, 0), await db.GetWritingProgressAsync(sid));
        await db.UpdateWritingProgressAsync(sid, 5, 2, 3);
        Assert.Equal((5, 2, 3), await db.GetWritingProgressAsync(sid));
        Assert.Equal(5, await db.GetWritingCurrentUnitIdAsync(sid));
        Assert.Equal(1, await db.GetWritingCurrentUnitIdAsync(9999));

        // Marks steps 1 and 3 of unit 5 passed. The upsert creates the result row on first use.
        await db.UpsertWritingStepPassedAsync(sid, 1, 5, 1);
        await db.UpsertWritingStepPassedAsync(sid, 1, 5, 3);
        await db.EnsureWritingResultExistsAsync(sid, 5);
        // Step 4 is out of range and throws before any write.
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => db.UpsertWritingStepPassedAsync(sid, 1, 5, 4));
        long rid = (await db.GetWritingResultIdAsync(sid, 5))!.Value;
        Assert.Null(await db.GetWritingResultIdAsync(sid, 6));
        var row = (await db.GetWritingResultByIdAsync(rid))!;
        // Step 2 was never marked, and the result has no completion time yet.
        Assert.Equal((1, 0, 1, (string?)null), (row.Step1Passed, row.Step2Passed, row.Step3Passed, row.CompletedAt));

        await db.InsertWritingLogAsync(rid, sid, 41, 1, 100, "CACHE", "I am a boy.");
        await db.InsertWritingLogAsync(rid, sid, 42, 0, 0, "GPT", "He go.");
        Assert.Equal(new[] { (41, "CACHE"), (42, "GPT") }, (await db.GetWritingLogsByResultIdAsync(rid)).Select(l => (l.SentenceId, l.GradingSource)));
        // Logs for sync keep insertion order and carry the student's answer.
        Assert.Equal(new[] { "I am a boy.", "He go." }, (await db.GetWritingLogsForSyncAsync(rid)).Select(l => l.StudentAnswer));
        // Grading source GUESS is rejected by the table with a SqliteException.
        await Assert.ThrowsAsync<SqliteException>(() => db.InsertWritingLogAsync(rid, sid, 43, 0, 0, "GUESS", "x"));
        await db.DeleteWritingLogsByResultIdAsync(rid);
        Assert.Empty(await db.GetWritingLogsByResultIdAsync(rid));

        // Speaking results are given out of order. They read back sorted by sentence id, with a
        // correct result scored 100 and a wrong one 0.
        await db.InsertWritingLogSpeakingAsync(rid, sid, new List<WritingPatternSpeakingResult>
        {
            new(2, 72, "she is happy", false),
            new(1, 71, "he is tall", true),
        });
        Assert.Equal(new[] { (71, 100, "he is tall"), (72, 0, "she is happy") },
            (await db.GetWritingLogSpeakingsForSyncAsync(rid)).Select(l => (l.SentenceId, l.Score, l.RecognizedText)));

        await db.UpdateWritingTestScoreAsync(sid, 5, 80, 10, 8);
        Assert.False(await db.IsWritingUnitCompletedTodayAsync(sid, 5));   // 말하기 점수 전
        await db.UpdateWritingSpeakScoreAsync(sid, 5, 60, 5, 3);
        // The unit counts as completed today once both the test score and the speaking score are
        // stored.
        Assert.True(await db.IsWritingUnitCompletedTodayAsync(sid, 5));
        Assert.Equal((80, 60), await db.GetWritingResultScoresAsync(sid, 5));
        // A unit with no result gives a pair of nulls rather than throwing.
        Assert.Equal(((int?)null, (int?)null), await db.GetWritingResultScoresAsync(sid, 6));
        await db.UpdateWritingResultScoreAsync(rid, 80, 95, 9);
        await db.UpdateWritingResultSpeakScoreAsync(rid, 60, 100, 5);
        await db.TouchWritingResultCompletedAtAsync(sid, 5);
        var today = (await db.GetTodayWritingResultAsync(sid, 5))!;
        Assert.Equal((rid, 80, 95, 9), (today.ResultId, today.WriteScoreFirst, today.WriteScoreFinal, today.WriteCorrectCount));
        // The scores pair holds the final write score and the final speak score from the later
        // updates.
        Assert.Equal((95, 100), await db.GetWritingResultScoresAsync(sid, 5));
    }

    [Fact]
    public async Task SpeakingStudy()
    {
        var db = await FreshAsync();
        int sid = await StudentAsync(db, "SP1");

        foreach (var sentenceId in new[] { 501, 502, 503 })
            await db.InsertSpeakingStatusAsync(sid, sentenceId, 1, 2);
        // Inserting an existing sentence again leaves its row unchanged.
        await db.InsertSpeakingStatusAsync(sid, 501, 9, 9);                // 이미 있으면 그대로
        await db.UpdateSpeakingStatusAsync(sid, 501, 2, 85, 2, 5, true);
        await db.UpdateSpeakingStatusAsync(sid, 502, 2, 65, 2, 4, false);
        var s501 = (await db.GetSpeakingStatusAsync(sid, 501))!;
        Assert.Equal((2, 85, true, 2, 5, 1), (s501.Count, s501.MasteryPercent, s501.Graduated, s501.LastReviewedUnit, s501.NextReviewUnit, s501.CreatedUnitNo));
        Assert.Null(await db.GetSpeakingStatusAsync(sid, 999));
        // Duplicate 503 is collapsed and unknown 999 is dropped.
        Assert.Equal(new[] { 501, 503 }, (await db.GetSpeakingStatusBatchAsync(sid, new[] { 501, 503, 503, 999 })).Keys.OrderBy(k => k));
        // An empty id set returns an empty dictionary.
        Assert.Empty(await db.GetSpeakingStatusBatchAsync(sid, Array.Empty<int>()));
        // With 501 graduated, 502 at 65 percent and 503 untouched, the stats are (1, 1).
        Assert.Equal((1, 1), await db.GetSpeakingMasteryStatsAsync(sid));

        long rid = await db.InsertSpeakingResultAndGetIdAsync(sid, 3, 2, true, 5, 5, 10, 7, 70, 2);
        // The result is found by student and unit, and an unknown unit gives null.
        Assert.Equal(rid, await db.GetSpeakingResultIdAsync(sid, 3));
        Assert.Null(await db.GetSpeakingResultIdAsync(sid, 4));
        await db.UpdateSpeakingResultScoreAsync(rid, 5, 5, 10, 9, 90, 3);
        await db.TouchSpeakingResultCompletedAtAsync(sid, 3);
        Assert.Equal(90, await db.GetSpeakingResultScoreAsync(sid, 3));
        Assert.Null(await db.GetSpeakingResultScoreAsync(sid, 4));
        // Touching the completion time makes unit 3 count as completed today.
        Assert.True(await db.IsSpeakingUnitCompletedTodayAsync(sid, 3));
        Assert.False(await db.IsSpeakingUnitCompletedTodayAsync(sid, 4));

        await db.InsertSpeakingLogsAsync(rid, sid, new List<SpeakingLogEntry>
        {
            new() { SentenceId = 501, Step = "step1", RecognizedText = "hello", MatchRate = 90, IsCorrect = true, MasteryBefore = 60, MasteryAfter = 85 },
            new() { SentenceId = 502, Step = "step3", IsCorrect = null },
        });
        // A null IsCorrect and an unset MasteryAfter both read back as null.
        Assert.Equal(new[] { (501, "step1", (bool?)true, (int?)85), (502, "step3", null, null) },
            (await db.GetSpeakingLogsByResultIdAsync(rid)).Select(l => (l.SentenceId, l.Step, l.IsCorrect, l.MasteryAfter)));
        await Assert.ThrowsAsync<SqliteException>(() => db.InsertSpeakingLogsAsync(rid, sid, new List<SpeakingLogEntry>
        {
            new() { SentenceId = 503, Step = "step1" }, new() { SentenceId = 503, Step = "step9" },
        }));
        // Step step9 is rejected by the table and the whole batch is rolled back, so 503's valid
        // entry is absent and the count stays 2.
        Assert.Equal(2, (await db.GetSpeakingLogsByResultIdAsync(rid)).Count);

        var loc = (await db.GetSpeakingUserLocAsync(sid))!;
        // A new student's speaking location starts at unit 1, phase daily, not in test mode.
        Assert.Equal((1, "daily", false), (loc.CurrentUnitId, loc.StudyPhase, loc.IsTestMode));
        await db.UpdateSpeakingProgressAsync(sid, 4, 2, 6);
        Assert.Equal((4, 2, 6), await db.GetSpeakingProgressAsync(sid));
        // Only the middle value of progress, the current step, changes.
        await db.UpdateSpeakingCurrentStepAsync(sid, 3);
        Assert.Equal((4, 3, 6), await db.GetSpeakingProgressAsync(sid));
        // An unknown student reads as the default progress.
        Assert.Equal((1, 0, 0), await db.GetSpeakingProgressAsync(9999));
    }

    [Fact]
    public async Task ListeningStudy()
    {
        var db = await FreshAsync();
        int sid = await StudentAsync(db, "L1");

        Assert.Equal((1, 0, 0), await db.GetListeningProgressAsync(sid));
        await db.UpdateListeningProgressAsync(sid, 4, 2, 1);
        Assert.Equal((4, 2, 1), await db.GetListeningProgressAsync(sid));
        await db.UpdateListeningCurrentUnitIdAsync(sid, 5);
        Assert.Equal(5, await db.GetListeningCurrentUnitIdAsync(sid));
        // An unknown student reads as unit 1.
        Assert.Equal(1, await db.GetListeningCurrentUnitIdAsync(9999));

        await db.EnsureListeningResultExistsAsync(sid, 5);
        // Calling it twice is allowed, and the result id is still found for the unit.
        await db.EnsureListeningResultExistsAsync(sid, 5);
        long rid = (await db.GetListeningResultIdAsync(sid, 5))!.Value;
        Assert.Null(await db.GetListeningResultIdAsync(sid, 6));

        await db.InsertListeningLogAsync(rid, sid, 902, 2, "3", 0);
        await db.InsertListeningLogAsync(rid, sid, 901, 1, "1", 1);
        // Logs come back in QueNo order, whatever order they were inserted in.
        Assert.Equal(new[] { (1, 901, true), (2, 902, false) }, (await db.GetListeningLogsByResultIdAsync(rid)).Select(l => (l.QueNo, l.ListId, l.IsCorrect)));
        await db.UpdateListeningTestScoreAsync(sid, 5, 50, 2, 1);
        Assert.Equal(50, await db.GetListeningResultScoreAsync(sid, 5));
        Assert.Null(await db.GetListeningResultScoreAsync(sid, 6));
        await db.UpdateListeningStep2PassedAsync(sid, 5);

        await db.InsertListeningDictationLogAsync(rid, sid, 77, 3, 1, "I like it");
        // A dictation log with an empty answer is stored and reads back as not correct.
        await db.InsertListeningDictationLogAsync(rid, sid, 78, 1, 0, "");
        Assert.Equal(new[] { (77, 3, true), (78, 1, false) }, (await db.GetListeningDictationLogsByResultIdAsync(rid)).Select(l => (l.SentenceId, l.AttemptCount, l.IsCorrect)));
        // Dictation logs and question logs are removed by separate calls.
        await db.DeleteListeningDictationLogsByResultIdAsync(rid);
        await db.DeleteListeningLogsByResultIdAsync(rid);
        Assert.Empty(await db.GetListeningDictationLogsByResultIdAsync(rid));
        Assert.Empty(await db.GetListeningLogsByResultIdAsync(rid));

        // The test score alone does not complete the unit for today.
        Assert.False(await db.IsListeningUnitCompletedTodayAsync(sid, 5));
        await db.MarkListeningSessionCompletedAsync(sid, 5);
        await db.TouchListeningResultCompletedAtAsync(sid, 5);
        Assert.True(await db.IsListeningUnitCompletedTodayAsync(sid, 5));
        var pending = (await db.GetPendingListeningResultsAsync()).Single();
        // The one pending result shows all three step flags set and the test score as final score.
        Assert.Equal((1, 1, 1, 50), (pending.Step1Passed, pending.Step2Passed, pending.Step3Passed, pending.ScoreFinal));
    }

    [Fact]
    public async Task LevelTest()
    {
        var db = await FreshAsync();
        // The sequence counts submissions of one academy whose number starts with the given
        // prefix, 0 before any insert.
        Assert.Equal(0, await db.GetLevelTestSubmissionSequenceAsync("AC1", "LT-20261210-"));
        long id = await db.InsertLevelTestSubmissionHeaderAsync("AC1", "LT-20261210-001", "홍길동", "중1", "1년", "중", 3);
        // The same submission number under another academy is accepted and does not raise AC1's
        // count.
        await db.InsertLevelTestSubmissionHeaderAsync("AC2", "LT-20261210-001", "다른학원", "중1", "1년", "중", 3);
        Assert.Equal(1, await db.GetLevelTestSubmissionSequenceAsync("AC1", "LT-20261210-"));
        // A repeated number within the same academy is rejected with a SqliteException.
        await Assert.ThrowsAsync<SqliteException>(() =>
            db.InsertLevelTestSubmissionHeaderAsync("AC1", "LT-20261210-001", "중복", "중1", "1년", "중", 3));

        await db.InsertLevelTestLogAsync(id, "WORD", 3, 1, 1001, "apple", true, 5);
        await db.InsertLevelTestLogAsync(id, "GRAMMAR", 4, 1, 2001, "2", false, null);
        await db.InsertLevelTestLogAsync(id, "READING", 3, 2, 3001, "4", true, 40);
        // Phase SPEAKING is rejected by the table.
        await Assert.ThrowsAsync<SqliteException>(() => db.InsertLevelTestLogAsync(id, "SPEAKING", 3, 1, 4001, "x", true, null));
        // Logs keep insertion order. A null time spent reads back as null.
        Assert.Equal(new[] { ("WORD", 1001, true, (int?)5), ("GRAMMAR", 2001, false, null), ("READING", 3001, true, 40) },
            (await db.GetLevelTestLogsBySubmissionIdAsync(id)).Select(l => (l.Phase, l.QuestionId, l.IsCorrect, l.TimeSpentSec)));

        await db.UpdateLevelTestSubmissionWordFinalLevelAsync(id, 4);
        await db.UpdateLevelTestSubmissionGrammarFinalLevelAsync(id, 3);
        await db.UpdateLevelTestSubmissionReadingFinalLevelAsync(id, 5);
        Assert.Empty(await db.GetPendingLevelTestSubmissionsAsync());      // 끝나지 않은 제출은 보내지 않는다
        await db.UpdateLevelTestSubmissionCompletedAtAsync(id, "2026-12-10T15:00:00");
        var pending = (await db.GetPendingLevelTestSubmissionsAsync()).Single();
        // Pending submissions carry the three final levels and the completion time written above.
        Assert.Equal((id, "홍길동", 4, 3, 5, "2026-12-10T15:00:00"), (pending.SubmissionId, pending.StudentName, pending.WordFinalLevel, pending.GrammarFinalLevel, pending.ReadingFinalLevel, pending.CompletedAt));
    }

    [Fact]
    public async Task SendQueue_ReturnsFinishedUnsentResultsUntilMarkedSent()
    {
        var db = await FreshAsync();
        int sid = await StudentAsync(db, "Q1");
        var loc = (await db.GetWordUserLocAsync(sid))!;

        // These two results are stored as finished. The in-progress start below must stay out of
        // the pending list.
        long wordA = await db.InsertWordResultAndGetIdAsync(sid, FinishedSession(100, 100), loc, 2);
        await db.InsertWordResultAsync(sid, FinishedSession(0, 100), loc);
        await db.InsertWordResultStartAsync(sid, 10, 3, "daily", 1, 2);      // 진행 중 — 보내지 않는다
        // Scores 100 and 100 give 100. Scores 0 and 100 give 50.
        Assert.Equal(new[] { (100, 100), (50, 50) }, (await db.GetPendingWordResultsAsync()).Select(r => (r.ScoreFirst, r.ScoreFinal)));
        long grammar = await db.InsertGrammarResultAsync(sid, 1, 80, 80, 5, 4);
        long syntax = await db.InsertSyntaxResultAsync(sid, 1, 70, 90, 90, 5, 4);
        long readingDone = await db.InsertReadingResultStartedAsync(sid, 1, 1, 1);
        // This second reading result is never completed, so only readingDone is pending.
        await db.InsertReadingResultStartedAsync(sid, 1, 1, 2);
        await db.MarkReadingResultCompletedAsync(readingDone);
        long speaking = await db.InsertSpeakingResultAndGetIdAsync(sid, 1, 1, false, 1, 1, 1, 1, 100, 0);
        await db.EnsureWritingResultExistsAsync(sid, 1);
        // Unit 2 never receives a test score, so only unit 1's writing result is pending.
        await db.EnsureWritingResultExistsAsync(sid, 2);
        await db.UpdateWritingTestScoreAsync(sid, 1, 80, 10, 8);
        long writing = (await db.GetWritingResultIdAsync(sid, 1))!.Value;
        await db.EnsureListeningResultExistsAsync(sid, 1);
        // Unit 2 is never marked completed, so only unit 1's listening result is pending.
        await db.EnsureListeningResultExistsAsync(sid, 2);
        await db.MarkListeningSessionCompletedAsync(sid, 1);
        long listening = (await db.GetListeningResultIdAsync(sid, 1))!.Value;
        long submission = await db.InsertLevelTestSubmissionHeaderAsync("AC", "LT-1", "이름", "초6", "6개월", "하", 1);
        // LT-2 never gets a completion time, so only the first submission is pending.
        await db.InsertLevelTestSubmissionHeaderAsync("AC", "LT-2", "이름", "초6", "6개월", "하", 1);
        await db.UpdateLevelTestSubmissionCompletedAtAsync(submission, DateTime.Now.ToString("o"));

        Assert.Equal(new[] { grammar }, (await db.GetPendingGrammarResultsAsync()).Select(r => r.ResultId));
        Assert.Equal(new[] { syntax }, (await db.GetPendingSyntaxResultsAsync()).Select(r => r.ResultId));
        Assert.Equal(new[] { readingDone }, (await db.GetPendingReadingResultsAsync()).Select(r => r.ResultId));
        Assert.Equal(new[] { speaking }, (await db.GetPendingSpeakingResultsAsync()).Select(r => r.ResultId));
        Assert.Equal(new[] { writing }, (await db.GetPendingWritingResultsAsync()).Select(r => r.ResultId));
        Assert.Equal(new[] { listening }, (await db.GetPendingListeningResultsAsync()).Select(r => r.ResultId));
        Assert.Equal(new[] { submission }, (await db.GetPendingLevelTestSubmissionsAsync()).Select(r => r.SubmissionId));

        await db.MarkWordResultSentAsync(wordA);
        await db.MarkGrammarResultSentAsync(grammar);
        await db.MarkSyntaxResultSentAsync(syntax);
        await db.MarkReadingResultSentAsync(readingDone);
        await db.MarkSpeakingResultSentAsync(speaking);
        await db.MarkWritingResultSentAsync(writing);
        await db.MarkListeningResultSentAsync(listening);
        await db.MarkLevelTestSubmissionSentAsync(submission);
        // The word result from InsertWordResultAsync was never marked sent and is still pending.
        Assert.Single(await db.GetPendingWordResultsAsync());
        Assert.Empty(await db.GetPendingGrammarResultsAsync());
        Assert.Empty(await db.GetPendingSyntaxResultsAsync());
        Assert.Empty(await db.GetPendingReadingResultsAsync());
        Assert.Empty(await db.GetPendingSpeakingResultsAsync());
        Assert.Empty(await db.GetPendingWritingResultsAsync());
        Assert.Empty(await db.GetPendingListeningResultsAsync());
        Assert.Empty(await db.GetPendingLevelTestSubmissionsAsync());

        await db.UpdateGrammarResultScoreAsync(grammar, 80, 95, 5);          // 재채점하면 다시 보낸다
        Assert.Equal(95, (await db.GetPendingGrammarResultsAsync()).Single().ScoreFinal);
    }

    [Fact]
    public async Task StudyScheduleAndDashboard()
    {
        var db = await FreshAsync();
        // Maps DayOfWeek (Sunday 0) to the schedule digits 1 to 7 starting at Monday: Monday
        // (1+6)%7+1 = 1, Sunday (0+6)%7+1 = 7.
        char today = (char)('0' + ((int)DateTime.Now.DayOfWeek + 6) % 7 + 1);   // 월=1 … 일=7
        // otherDays lists every weekday except today, so GRAMMAR is scheduled but off today.
        string everyDay = "1234567", otherDays = everyDay.Replace(today.ToString(), "");
        await db.UpsertStudentFromServerAsync(601, "AC1", "S601", "정민", 3, true, "t", "2027-01-01", new List<UserLocSync>
        {
            new() { ModuleName = "WORD", CurrentLevel = 3, IsStudy = 1, ScheduleDays = everyDay, Pace = 2 },
            new() { ModuleName = "GRAMMAR", CurrentLevel = 3, CurrentUnitId = 5, IsStudy = 1, ScheduleDays = otherDays, Pace = 3 },
            new() { ModuleName = "SYNTAX", IsStudy = 0, ScheduleDays = everyDay },
            new() { ModuleName = "READING", IsStudy = 1, ScheduleDays = everyDay },
        });

        Assert.Equal(StudyAvailability.Available, await db.ShouldStudyTodayAsync(601, "WORD", "AC1"));
        Assert.Equal(StudyAvailability.RestDay, await db.ShouldStudyTodayAsync(601, "GRAMMAR", "AC1"));
        // A module with IsStudy 0 is invisible. LISTENING has no location row for this student and
        // is invisible too.
        Assert.Equal(StudyAvailability.Invisible, await db.ShouldStudyTodayAsync(601, "SYNTAX", "AC1"));
        Assert.Equal(StudyAvailability.Invisible, await db.ShouldStudyTodayAsync(601, "LISTENING", "AC1"));
        string todayDate = DateTime.Now.ToString("yyyy-MM-dd");
        // Only AC1's holiday has skip_on 1, so it turns a scheduled day into a rest day. AC2's
        // holiday has skip_on 0.
        await ExecAsync(@"INSERT INTO DATA_ACADEMY_HOLIDAY (academy_code, holiday_date, holiday_type, skip_on, created_at)
VALUES ('AC1', @todayDate, 'PUBLIC', 1, @todayDate), ('AC2', @todayDate, 'VACATION', 0, @todayDate)", new { todayDate });
        Assert.Equal(StudyAvailability.RestDay, await db.ShouldStudyTodayAsync(601, "READING", "AC1"));
        Assert.Equal(StudyAvailability.Available, await db.ShouldStudyTodayAsync(601, "READING", "AC2"));

        Assert.False(await db.IsUnitStudiedTodayAsync(601, "WORD"));
        // From unit 1 with pace 2 the range is units 1 to 2.
        Assert.Equal((1, 2), await db.GetUnitRangeToStudyAsync(601, "WORD"));
        // No WORD result is stored yet, so there is no final score for today.
        Assert.Null(await db.GetTodayScoreFinalAsync(601, "WORD"));
        await db.InsertWordResultAndGetIdAsync(601, FinishedSession(100, 0), (await db.GetWordUserLocAsync(601))!, 1);
        await db.MarkUnitStudiedAsync(601, "WORD", true, 2);
        Assert.True(await db.IsUnitStudiedTodayAsync(601, "WORD"));
        // Today's final score is the stored result's 50, and an unknown module name gives null.
        Assert.Equal(50, await db.GetTodayScoreFinalAsync(601, "WORD"));
        Assert.Null(await db.GetTodayScoreFinalAsync(601, "BOGUS"));
        // For AC2, whose holiday does not skip, WORD now reports ScoreError once today's result
        // scored 50.
        Assert.Equal(StudyAvailability.ScoreError, await db.ShouldStudyTodayAsync(601, "WORD", "AC2"));
        Assert.Equal((1, 2), await db.GetUnitRangeToStudyAsync(601, "WORD"));    // 오늘 끝낸 범위를 다시 보여준다
        await db.MarkUnitStudiedAsync(601, "WORD", false, 2);                     // 복습은 진도를 옮기지 않는다
        // Moving forward by pace 2 from unit 1 leaves the current unit at 3.
        Assert.Equal(3, (await db.GetUserLocsForDashboardAsync(601)).Single(l => l.ModuleName == "WORD").CurrentUnitId);

        // Unit 5 with pace 3 gives the range 5 to 7.
        Assert.Equal((5, 7), await db.GetUnitRangeToStudyAsync(601, "GRAMMAR"));
        await db.UpdateUserLocPaceAsync(601, "GRAMMAR", 9);
        // Pace 9 is stored as 4.
        Assert.Equal(4, await db.GetUserLocPaceAsync(601, "GRAMMAR"));
        Assert.Equal(1, await db.GetUserLocPaceAsync(601, "PHONICS"));
        // A module without a location falls back to pace 1 and the range (1, 1).
        Assert.Equal((1, 1), await db.GetUnitRangeToStudyAsync(601, "PHONICS"));
        // Because the server sent locations for four modules, the dashboard lists only those four,
        // not the nine defaults.
        Assert.Equal(new[] { "GRAMMAR", "READING", "SYNTAX", "WORD" }, (await db.GetUserLocsForDashboardAsync(601)).Select(l => l.ModuleName).OrderBy(m => m));

        // With no track rows every domain level reads 1.
        Assert.Equal((1, 1, 1, 1), await db.GetDomainTrackStatusAsync(601) is var d0 ? (d0.VocabLevel, d0.GrammarLevel, d0.ReadingLevel, d0.SyntaxLevel) : default);
        await ExecAsync(@"INSERT INTO DATA_DOMAIN_TRACK_STATUS (student_id, domain, current_level, updated_at)
VALUES (601, 'vocab', 4, ''), (601, 'syntax', 2, ''), (602, 'grammar', 9, '')");
        var track = await db.GetDomainTrackStatusAsync(601);
        // Rows for this student set vocab and syntax. Student 602's grammar row has no effect, and
        // missing domains stay 1.
        Assert.Equal((4, 1, 1, 2), (track.VocabLevel, track.GrammarLevel, track.ReadingLevel, track.SyntaxLevel));
    }

    [Fact]
    public async Task TeacherOverview()
    {
        var db = await FreshAsync();
        int low = await StudentAsync(db, "A1"), recovered = await StudentAsync(db, "A2"), gone = await StudentAsync(db, "A3");
        var loc = (await db.GetWordUserLocAsync(low))!;
        // The recovering student first scores 0, then 100 in a later result, so only the latest
        // score matters.
        await db.InsertWordResultAndGetIdAsync(recovered, FinishedSession(0, 0), loc, 1);
        await db.InsertWordResultAndGetIdAsync(low, FinishedSession(100, 0), loc, 1);
        await db.InsertWordResultAndGetIdAsync(gone, FinishedSession(0, 0), loc, 1);
        await db.InsertWordResultAndGetIdAsync(recovered, FinishedSession(100, 100), loc, 2);
        // The deactivated student is dropped from the attention list even though its only score is
        // 0.
        await db.DeactivateStudentAsync(gone);
        var attention = (await db.GetAttentionStudentsAsync()).Single();
        // The one flagged student's latest word score is 50.
        Assert.Equal((low, "학생 A1", 50, "단어 저득점"), (attention.StudentId, attention.StudentName, attention.RecentScore, attention.Reason));

        // The weekly class count starts at 3.
        Assert.Equal(3, await db.GetWeeklyClassCountAsync());
        await db.UpdateWeeklyClassCountAsync(5);
        Assert.Equal(5, await db.GetWeeklyClassCountAsync());

        long grammar = await db.InsertGrammarResultAsync(low, 3, 40, 60, 5, 3);
        long syntax = await db.InsertSyntaxResultAsync(recovered, 2, 70, null, 70, 4, 3);
        var live = await db.GetAllRecentResultsAsync();
        // All modules are merged, the latest first: the syntax result inserted last leads, then
        // grammar.
        Assert.Equal(new[] { ("SYNTAX", syntax), ("GRAMMAR", grammar) }, live.Take(2).Select(r => (r.Module, r.ResultId)));
        // Four word results plus one grammar and one syntax result.
        Assert.Equal(6, live.Count);
        Assert.Equal(("학생 A2", "구문"), (live[0].StudentName, live[0].ModuleDisplay));
        // The optional argument limits the list.
        Assert.Equal(3, (await db.GetAllRecentResultsAsync(3)).Count);

        var todays = await db.GetTodayWordResultsAsync();
        // All four word results of today are counted, including the deactivated student's.
        Assert.Equal(4, todays.Count);
        // The latest insert, the second score of the recovering student, comes first.
        Assert.Equal(("학생 A2", 100), (todays[0].StudentName, todays[0].ScoreFinal));
    }
}
