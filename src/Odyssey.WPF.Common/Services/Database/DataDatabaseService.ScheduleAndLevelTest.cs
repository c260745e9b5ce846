/*
 * Keeps students' study progress and level-test results in a local SQLite database through Dapper,
 * with each method opening its own connection from ConnectionString. The DATA_USER_LOC methods
 * move a student's unit forward, record the local date of the last study session and set the pace.
 * They also decide whether a module can be studied today from is_study, academy holidays, the
 * weekly schedule and that date. Level-test results follow a fixed order: insert a submission
 * header and use the returned row id for every log row and final-level update. Then set
 * completed_at, read the pending (completed, unsent) submissions with their logs, and finally mark
 * each one sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Models.Domain;
using Odyssey.WPF.Common.Models.Log;
using Odyssey.WPF.Common.Models.Result;

namespace Odyssey.WPF.Common.Services.Database;

/// <summary>
/// 학습 데이터 저장 서비스 (end_module 공통)
/// - 로컬 SQLite에 학습 결과 저장
/// </summary>
public partial class DataDatabaseService
{
    /// <summary>
    /// 해당 모듈의 학습 완료 → DATA_USER_LOC 업데이트 (study_date 기능 없음)
    /// advanceUnit: true면 진도에 pace만큼 더함, false면 현재 위치 유지 + 당일 중복 방지만
    ///   - 오늘 진행 → advanceUnit = true  (current_unit_id += pace)
    ///   - 복습 모드(취약단어 / 틀린문제) → advanceUnit = false (진도 그대로 유지)
    /// </summary>
    public async Task MarkUnitStudiedAsync(int studentId, string moduleName,
        bool advanceUnit, int pace)
    {
        // A pace below 1 becomes 1, so advancing always moves at least one unit; for example 0 or
        // -3 becomes 1. There is no upper bound here, so a pace of 6 adds 6.
        if (pace < 1) pace = 1;
        // Local yyyy-MM-dd text; IsUnitStudiedTodayAsync and ShouldStudyTodayAsync compare
        // last_studied_date to a string built the same way, so the format must stay identical in
        // all three places.
        var today = DateTime.Now.ToString("yyyy-MM-dd");
        var now   = DateTime.Now.ToString("o");

        // Dapper opens the closed connection for each call and closes it again; the using
        // declaration disposes it when the method returns.
        using var conn = new SqliteConnection(ConnectionString);

        // Both branches write today's last_studied_date, so after either one the rest of the day
        // reports the unit as studied. If no row matches the student and module, zero rows change
        // and no error is raised.
        if (advanceUnit)
        {
            // Relative update, e.g. current_unit_id 10 with pace 2 becomes 12; calling twice on
            // the same day advances twice.
            await conn.ExecuteAsync(@"
UPDATE DATA_USER_LOC
SET current_unit_id   = current_unit_id + @pace,
    last_studied_date = @today,
    updated_at        = @now
WHERE student_id  = @studentId
  AND module_name = @moduleName",
                new { studentId, moduleName, pace, today, now });
        }
        else
        {
            // 복습 모드 — 중복 방지만
            await conn.ExecuteAsync(@"
UPDATE DATA_USER_LOC
SET last_studied_date = @today,
    updated_at        = @now
WHERE student_id  = @studentId
  AND module_name = @moduleName",
                new { studentId, moduleName, today, now });
        }
    }

    /// <summary>
    /// 오늘 날짜의 점수 조회 (score_final 사용)
    /// - 모듈별 DATA_*_RESULT 테이블에서 score_final 조회
    /// - 점수가 없으면 null 반환
    ///
    /// 날짜 비교: date(completed_at, 'localtime') 와 date('now', 'localtime') 를 비교.
    /// </summary>
    public async Task<int?> GetTodayScoreFinalAsync(int studentId, string moduleName)
    {
        using var conn = new SqliteConnection(ConnectionString);

        // Matches exact upper-case module names only; "word" or any unknown name falls to the
        // empty string and the method returns null without querying.
        var sql = moduleName switch
        {
            "WORD" => @"
SELECT score_final
FROM DATA_WORD_RESULT
WHERE student_id = @studentId
  AND date(completed_at, 'localtime') = date('now', 'localtime')
ORDER BY completed_at DESC
LIMIT 1",

            "GRAMMAR" => @"
SELECT score_final
FROM DATA_GRAMMAR_RESULT
WHERE student_id = @studentId
  AND date(completed_at, 'localtime') = date('now', 'localtime')
ORDER BY completed_at DESC
LIMIT 1",

            "SYNTAX" => @"
SELECT score_final
FROM DATA_SYNTAX_RESULT
WHERE student_id = @studentId
  AND date(completed_at, 'localtime') = date('now', 'localtime')
ORDER BY completed_at DESC
LIMIT 1",

            // 리딩: is_completed 만 필터
            "READING" => @"
SELECT score_final
FROM DATA_READING_RESULT
WHERE student_id = @studentId
  AND is_completed = 1
  AND date(completed_at, 'localtime') = date('now', 'localtime')
ORDER BY completed_at DESC
LIMIT 1",

            "SPEAKING" => @"
SELECT score_final
FROM DATA_SPEAKING_RESULT
WHERE student_id = @studentId
  AND date(completed_at, 'localtime') = date('now', 'localtime')
ORDER BY completed_at DESC
LIMIT 1",

            // 라이팅: write_score_final 조회
            "WRITING" => @"
SELECT write_score_final
FROM DATA_WRITING_RESULT
WHERE student_id = @studentId
  AND date(completed_at, 'localtime') = date('now', 'localtime')
ORDER BY completed_at DESC
LIMIT 1",

            "LISTENING" => @"
SELECT score_final
FROM DATA_LISTENING_RESULT
WHERE student_id = @studentId
  AND date(completed_at, 'localtime') = date('now', 'localtime')
ORDER BY completed_at DESC
LIMIT 1",

            _ => ""
        };

        if (string.IsNullOrEmpty(sql)) return null;

        // Returns the newest completion dated today in local time. It is null both when no row
        // exists today and when the score column itself is NULL; WRITING reads write_score_final
        // instead.
        return await conn.QueryFirstOrDefaultAsync<int?>(sql, new { studentId });
    }

    /// <summary>
    /// 학습 페이지 진입 시 오늘 이미 학습했는지 체크
    /// - DATA_USER_LOC.last_studied_date가 오늘이면 true
    /// - 점수가 있더라도 last_studied_date가 없으면 false (다시 학습 가능)
    /// </summary>
    public async Task<bool> IsUnitStudiedTodayAsync(int studentId, string moduleName)
    {
        using var conn = new SqliteConnection(ConnectionString);

        // Built in the same format MarkUnitStudiedAsync writes, so a plain string equality decides
        // the answer.
        var today = DateTime.Now.ToString("yyyy-MM-dd");

        // last_studied_date(학습완료일) 체크
        var sql = @"
SELECT last_studied_date
FROM DATA_USER_LOC
WHERE student_id  = @studentId
  AND module_name = @moduleName";

        // A missing DATA_USER_LOC row yields null and therefore false, the same as a row that was
        // never studied.
        var lastStudiedDate = await conn.QueryFirstOrDefaultAsync<string>(sql, new
        {
            studentId,
            moduleName
        });

        // 아직 학습 기록이 없으면 false
        if (string.IsNullOrEmpty(lastStudiedDate))
            return false;

        // 오늘 학습했으면 true (진입 차단)
        return lastStudiedDate == today;
    }

    /// <summary>
    /// 학원 휴일(skip_on = 1)로 건너뛰는 날인지 체크
    /// </summary>
    public async Task<bool> IsHolidaySkipAsync(string academyCode, string dateString)
    {
        using var conn = new SqliteConnection(ConnectionString);

        // holiday_date is matched as exact text, so dateString must use the stored format;
        // ShouldStudyTodayAsync passes yyyy-MM-dd.
        var sql = @"
SELECT COUNT(*)
FROM DATA_ACADEMY_HOLIDAY
WHERE academy_code = @academyCode
  AND holiday_date = @dateString
  AND skip_on      = 1";

        var count = await conn.QueryFirstOrDefaultAsync<int>(sql, new
        {
            academyCode,
            dateString
        });

        // Duplicate holiday rows for the same date still give true; only rows with skip_on = 1
        // count.
        return count > 0;
    }

    /// <summary>
    /// Receives the three aliased columns read by ShouldStudyTodayAsync; property names must match
    /// the SQL aliases for Dapper to fill them.
    /// </summary>
    private sealed class UserLocJudgeDto
    {
        public int IsStudy { get; set; }
        public string ScheduleDays { get; set; } = string.Empty;
        public string? LastStudiedDate { get; set; }
    }

    /// <summary>
    /// 이 학생의 학습일 + 오늘 날짜 기반 오늘 학습 가능 여부 판단
    /// 우선순위: OFF > REST > ERROR > NORMAL
    /// </summary>
    public async Task<StudyAvailability> ShouldStudyTodayAsync(
        int studentId, string moduleName, string academyCode)
    {
        // This connection stays open while IsHolidaySkipAsync opens its own second connection.
        using var conn = new SqliteConnection(ConnectionString);

        var loc = await conn.QueryFirstOrDefaultAsync<UserLocJudgeDto>(@"
SELECT is_study          AS IsStudy,
       schedule_days     AS ScheduleDays,
       last_studied_date AS LastStudiedDate
FROM DATA_USER_LOC
WHERE student_id  = @studentId
  AND module_name = @moduleName",
            new { studentId, moduleName });

        // A missing row or any is_study value other than 1 hides the module before holidays or
        // schedule are checked.
        if (loc == null) return StudyAvailability.Invisible;
        if (loc.IsStudy != 1) return StudyAvailability.Invisible;

        var today = DateTime.Now.ToString("yyyy-MM-dd");

        // A holiday outranks the weekly schedule and the studied-today check, so a module already
        // studied on a holiday still reports RestDay.
        if (await IsHolidaySkipAsync(academyCode, today))
            return StudyAvailability.RestDay;

        var dayOfWeek = GetTodayDayOfWeek();
        // ScheduleDays is searched character by character, so "135" means Monday, Wednesday and
        // Friday. An empty value means no study day at all.
        if (string.IsNullOrEmpty(loc.ScheduleDays) || !loc.ScheduleDays.Contains(dayOfWeek))
            return StudyAvailability.RestDay;

        // Checked last, so ScoreError appears only on a scheduled, non-holiday day whose
        // last_studied_date is today.
        if (loc.LastStudiedDate == today)
            return StudyAvailability.ScoreError;

        return StudyAvailability.Available;
    }

    /// <summary>
    /// 오늘이 무슨 요일인지 '1'~'7' 형식으로 반환
    /// </summary>
    private static char GetTodayDayOfWeek()
    {
        // Monday-first numbering where Sunday is '7', unlike DayOfWeek where Sunday is 0; the '0'
        // arm is reached only by a value outside the enum's seven members.
        return DateTime.Now.DayOfWeek switch
        {
            DayOfWeek.Monday => '1',
            DayOfWeek.Tuesday => '2',
            DayOfWeek.Wednesday => '3',
            DayOfWeek.Thursday => '4',
            DayOfWeek.Friday => '5',
            DayOfWeek.Saturday => '6',
            DayOfWeek.Sunday => '7',
            _ => '0'
        };
    }

    /// <summary>
    /// 대시보드용 DATA_USER_LOC 전체 조회 (모듈 필터 없음)
    /// </summary>
    public async Task<List<UserLocSummary>> GetUserLocsForDashboardAsync(int studentId)
    {
        using var conn = new SqliteConnection(ConnectionString);

        // Reads every module row for the student; the aliases must match UserLocSummary property
        // names for the mapping.
        const string sql = @"
SELECT loc_id              AS LocId,
       module_name          AS ModuleName,
       current_level        AS CurrentLevel,
       current_word_no      AS CurrentWordNo,
       current_unit_id      AS CurrentUnitId,
       study_phase          AS StudyPhase,
       prep_start_date      AS PrepStartDate,
       updated_at           AS UpdatedAt,
       last_studied_date    AS LastStudiedDate,
       pace                 AS Pace,
       is_study             AS IsStudy,
       schedule_days        AS ScheduleDays,
       is_homework          AS IsHomework
FROM DATA_USER_LOC
WHERE student_id = @studentId";

        var locs = await conn.QueryAsync<UserLocSummary>(sql, new { studentId });

        // A student with no rows gets an empty list, not null.
        return locs.ToList();
    }

    /// <summary>
    /// 사용자가 서브화면에서 페이스 변경
    /// pace: 1~4 범위로 보정
    /// </summary>
    public async Task UpdateUserLocPaceAsync(int studentId, string moduleName, int pace)
    {
        // Clamps into 1 to 4, e.g. 0 becomes 1 and 7 becomes 4, before anything is written.
        if (pace < 1) pace = 1;
        if (pace > 4) pace = 4;

        using var conn = new SqliteConnection(ConnectionString);

        var now = DateTime.Now.ToString("o");

        const string sql = @"
UPDATE DATA_USER_LOC
SET pace       = @pace,
    updated_at = @now
WHERE student_id  = @studentId
  AND module_name = @moduleName";

        await conn.ExecuteAsync(sql, new
        {
            studentId,
            moduleName,
            pace,
            now
        });
    }

    // =========================================================================
    // 레벨 테스트 저장 (DATA_LEVELTEST_SUBMISSION + DATA_LEVELTEST_LOG)
    // =========================================================================

    /// <summary>오늘자 제출 시퀀스 조회 (submission_code 순번 결정용)</summary>
    public async Task<int> GetLevelTestSubmissionSequenceAsync(string academyCode, string basePrefix)
    {
        // The result is how many codes in this academy already start with basePrefix; for example,
        // two existing codes under the prefix return 2.
        using var conn = new SqliteConnection(ConnectionString);

        // basePrefix 로 시작하는 submission_code 개수 카운트
        const string sql = @"SELECT COUNT(*) FROM DATA_LEVELTEST_SUBMISSION
WHERE academy_code = @academyCode
  AND submission_code LIKE @likePattern";

        // basePrefix is appended with % and used in LIKE, so any % or _ inside it also acts as a
        // wildcard.
        return await conn.ExecuteScalarAsync<int>(sql, new
        {
            academyCode,
            likePattern = basePrefix + "%"
        });
    }

    /// <summary>레벨 테스트 제출 헤더 INSERT (start_level은 시작 텀 적중 레벨)</summary>
    public async Task<long> InsertLevelTestSubmissionHeaderAsync(
        string academyCode,
        string submissionCode,
        string studentName,
        string grade,
        string studyPeriod,
        string selfLevel,
        int    startLevel)
    {
        var now = DateTime.Now.ToString("o");

        using var conn = new SqliteConnection(ConnectionString);
        // Opened explicitly so the INSERT and the following last_insert_rowid query run on the
        // same open connection, since that id is tracked per connection.
        await conn.OpenAsync();

        // New rows start with is_sent 0 and no completed_at, so they stay out of
        // GetPendingLevelTestSubmissionsAsync until completion is recorded.
        const string sql = @"INSERT INTO DATA_LEVELTEST_SUBMISSION (
    academy_code, submission_code,
    student_name, grade, study_period, self_level,
    start_level, started_at, is_sent
) VALUES (
    @academyCode, @submissionCode,
    @studentName, @grade, @studyPeriod, @selfLevel,
    @startLevel, @now, 0
)";

        await conn.ExecuteAsync(sql, new
        {
            academyCode,
            submissionCode,
            studentName,
            grade,
            studyPeriod,
            selfLevel,
            startLevel,
            now
        });

        // SQLite last_insert_rowid
        return await conn.ExecuteScalarAsync<long>("SELECT last_insert_rowid()");
    }

    /// <summary>레벨 테스트 개별 문제 응답 로그 INSERT</summary>
    public async Task InsertLevelTestLogAsync(
        long   submissionId,
        string phase,
        int    level,
        int    batchNo,
        int    questionId,
        string studentAnswer,
        bool   isCorrect,
        int?   timeSpentSec)
    {
        var now = DateTime.Now.ToString("o");

        using var conn = new SqliteConnection(ConnectionString);

        const string sql = @"INSERT INTO DATA_LEVELTEST_LOG (
    submission_id, phase, level, batch_no,
    question_id, student_answer, is_correct, time_spent_sec, answered_at
) VALUES (
    @submissionId, @phase, @level, @batchNo,
    @questionId, @studentAnswer, @isCorrect, @timeSpentSec, @now
)";

        // The bool is stored as 1 or 0. A null timeSpentSec writes NULL, and answered_at is local
        // round-trip time.
        await conn.ExecuteAsync(sql, new
        {
            submissionId,
            phase,
            level,
            batchNo,
            questionId,
            studentAnswer,
            isCorrect = isCorrect ? 1 : 0,
            timeSpentSec,
            now
        });
    }

    /// <summary>단어 영역 최종 레벨 업데이트</summary>
    public async Task UpdateLevelTestSubmissionWordFinalLevelAsync(long submissionId, int wordFinalLevel)
    {
        using var conn = new SqliteConnection(ConnectionString);

        const string sql = @"UPDATE DATA_LEVELTEST_SUBMISSION
SET word_final_level = @wordFinalLevel
WHERE submission_id = @submissionId";

        // Changes only word_final_level; an unknown submissionId updates nothing and raises no
        // error.
        await conn.ExecuteAsync(sql, new { submissionId, wordFinalLevel });
    }

    /// <summary>문법 영역 최종 레벨 업데이트</summary>
    public async Task UpdateLevelTestSubmissionGrammarFinalLevelAsync(long submissionId, int grammarFinalLevel)
    {
        using var conn = new SqliteConnection(ConnectionString);

        const string sql = @"UPDATE DATA_LEVELTEST_SUBMISSION
SET grammar_final_level = @grammarFinalLevel
WHERE submission_id = @submissionId";

        // Changes only grammar_final_level, independently of the other two areas, so the areas can
        // finish in any order.
        await conn.ExecuteAsync(sql, new { submissionId, grammarFinalLevel });
    }

    /// <summary>독해 영역 최종 레벨 업데이트</summary>
    public async Task UpdateLevelTestSubmissionReadingFinalLevelAsync(long submissionId, int readingFinalLevel)
    {
        using var conn = new SqliteConnection(ConnectionString);

        const string sql = @"UPDATE DATA_LEVELTEST_SUBMISSION
SET reading_final_level = @readingFinalLevel
WHERE submission_id = @submissionId";

        // Changes only reading_final_level; final levels not yet set stay as stored in the header
        // row.
        await conn.ExecuteAsync(sql, new { submissionId, readingFinalLevel });
    }

    /// <summary>서버 미전송 레벨 테스트 제출 목록 조회</summary>
    public async Task<List<LevelTestSubmissionPending>> GetPendingLevelTestSubmissionsAsync()
    {
        using var conn = new SqliteConnection(ConnectionString);

        // Only completed, unsent rows qualify, oldest completion first, so sending in list order
        // keeps chronological order.
        const string sql = @"SELECT submission_id        AS SubmissionId,
       academy_code         AS AcademyCode,
       submission_code      AS SubmissionCode,
       student_name         AS StudentName,
       grade                AS Grade,
       study_period         AS StudyPeriod,
       self_level           AS SelfLevel,
       start_level          AS StartLevel,
       word_final_level     AS WordFinalLevel,
       grammar_final_level  AS GrammarFinalLevel,
       reading_final_level  AS ReadingFinalLevel,
       started_at           AS StartedAt,
       completed_at         AS CompletedAt
FROM DATA_LEVELTEST_SUBMISSION
WHERE is_sent = 0
  AND completed_at IS NOT NULL
ORDER BY completed_at ASC";

        var list = await conn.QueryAsync<LevelTestSubmissionPending>(sql);
        return list.ToList();
    }

    /// <summary>제출별 로그 목록 조회</summary>
    public async Task<List<LevelTestLogSendItem>> GetLevelTestLogsBySubmissionIdAsync(long submissionId)
    {
        using var conn = new SqliteConnection(ConnectionString);

        const string sql = @"SELECT log_id          AS LogId,
       phase           AS Phase,
       level           AS Level,
       batch_no        AS BatchNo,
       question_id     AS QuestionId,
       student_answer  AS StudentAnswer,
       is_correct      AS IsCorrect,
       time_spent_sec  AS TimeSpentSec,
       answered_at     AS AnsweredAt
FROM DATA_LEVELTEST_LOG
WHERE submission_id = @submissionId
ORDER BY log_id ASC";

        // Ordered by log_id, which follows insertion order, so answers come back in the sequence
        // they were logged.
        var list = await conn.QueryAsync<LevelTestLogSendItem>(sql, new { submissionId });
        return list.ToList();
    }

    /// <summary>제출 완료 시각(completed_at) 업데이트</summary>
    public async Task UpdateLevelTestSubmissionCompletedAtAsync(long submissionId, string completedAt)
    {
        using var conn = new SqliteConnection(ConnectionString);

        const string sql = @"UPDATE DATA_LEVELTEST_SUBMISSION
SET completed_at = @completedAt
WHERE submission_id = @submissionId";

        // completedAt is stored exactly as passed; any non-null value makes the submission
        // eligible as pending.
        await conn.ExecuteAsync(sql, new { submissionId, completedAt });
    }

    /// <summary>서버 전송 성공 후 is_sent=1로 마킹</summary>
    public async Task MarkLevelTestSubmissionSentAsync(long submissionId)
    {
        using var conn = new SqliteConnection(ConnectionString);

        var now = DateTime.Now.ToString("o");

        const string sql = @"UPDATE DATA_LEVELTEST_SUBMISSION
SET is_sent = 1,
    sent_at = @now
WHERE submission_id = @submissionId";

        // Setting is_sent to 1 drops the row from the pending list; sent_at records local
        // round-trip time.
        await conn.ExecuteAsync(sql, new { submissionId, now });
    }

    // ============================================================
    // Speaking 재개용 진행 정보
    // ============================================================
    private sealed class SpeakingProgressDto
    {
        public int CurrentUnitId { get; set; }
        public int CurrentStep { get; set; }
        public int CurrentWordNo { get; set; }
    }

    // ============================================================
    // Word 부분완료 결과 — Step 1.1/1.2/1.3 개별 체크 상태
    // ============================================================
    private sealed class WordIncompleteResultDto
    {
        /// <summary>
        /// ResultId and Inning sit beside three integer step flags, one per sub-step 1.1, 1.2 and
        /// 1.3.
        /// </summary>
        public long ResultId { get; set; }
        public int Inning { get; set; }
        public int Step1_1Passed { get; set; }
        public int Step1_2Passed { get; set; }
        public int Step1_3Passed { get; set; }
    }

    private sealed class SpeakingScoreDto
    {
        public int ScoreFinal { get; set; }
    }

    // ============================================================
    // Syntax 재개용 진행 정보
    // ============================================================
    private sealed class SyntaxProgressDto
    {
        public int CurrentUnitId { get; set; }
        public int CurrentStep { get; set; }
        public int CurrentWordNo { get; set; }
    }

    // ============================================================
    // chunk별 평면 row
    // ============================================================
    private class ChunkRow
    {
        public long LogId { get; set; }
        public string ChunkCode { get; set; } = "";
        public int ChunkIdx { get; set; }
        public string? StudentChunkWords { get; set; }
        /// <summary>
        /// Declared bool, so Dapper converts the stored integer when mapping.
        /// </summary>
        public bool SyntaxCorrect { get; set; }
        public string? StudentKorInput { get; set; }
        public bool KorCorrect { get; set; }
        public double KorScore { get; set; }
    }

    private sealed class ReadingProgressDto
    {
        public int CurrentUnitId { get; set; }
        public int CurrentStep { get; set; }
        public int CurrentWordNo { get; set; }
    }

    private sealed class WritingProgressDto
    {
        public int CurrentUnitId { get; set; }
        public int CurrentStep { get; set; }
        public int CurrentWordNo { get; set; }
    }

    private sealed class WritingScoresDto
    {
        /// <summary>
        /// Nullable so a missing writing or speaking score stays null instead of reading as 0.
        /// </summary>
        public int? WriteScoreFinal { get; set; }
        public int? SpeakScoreFinal { get; set; }
    }

    private sealed class ListeningProgressDto
    {
        public int CurrentUnitId { get; set; }
        public int CurrentStep { get; set; }
        public int CurrentWordNo { get; set; }
    }

    /// <summary>
    /// Holds current_unit_id, last_studied_date and pace, the DATA_USER_LOC values that
    /// MarkUnitStudiedAsync reads or changes.
    /// </summary>
    private sealed class UnitRangeDto
    {
        public int CurrentUnitId { get; set; }
        public string? LastStudiedDate { get; set; }
        public int Pace { get; set; }
    }
}
