/*
 * Stores and reads a learner's progress in a local SQLite database through Dapper: speaking
 * status, per-word spaced-review state, word session results, teacher and student records, and
 * queues of results waiting to be uploaded. Every method creates its own SqliteConnection from
 * ConnectionString and disposes it on return, so no connection is shared between calls, and only
 * the teacher upsert uses a transaction. A word session row in DATA_WORD_RESULT is created by
 * InsertWordResultStartAsync, flagged per phase by MarkWordPhasePassedAsync, closed by
 * MarkWordResultCompletedAsync and found again for resuming by GetIncompleteWordResultAsync.
 * Completed, unsent rows are read by the GetPending methods and flagged after upload by the
 * matching Mark…SentAsync method.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Models.Domain;
using Odyssey.WPF.Common.Models.Result;
using Odyssey.WPF.Common.Models.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Odyssey.WPF.Common.Services.Database
{
    /// <summary>
    /// Data DB（攻略本ベース進度）の全クエリ。
    /// </summary>
    public partial class DataDatabaseService
    {
        // ================================================================
        // SPEAKING
        // ================================================================
        public async Task<SpeakingStatus?> GetSpeakingStatusAsync(int studentId, int sentenceId)
        {
            // Returns null when the student has no status row for this sentence; if several rows
            // match, Dapper maps only the first one returned.
            using var conn = new SqliteConnection(ConnectionString);
            return await conn.QueryFirstOrDefaultAsync<SpeakingStatus>(
                @"SELECT status_id, student_id, sentence_id,
       count, mastery_percent, graduated,
       created_unit_no, last_reviewed_unit, next_review_unit,
       created_at, last_updated_at
FROM DATA_SPEAKING_STATUS
WHERE student_id  = @studentId
  AND sentence_id = @sentenceId",
                new { studentId, sentenceId });
        }

        /// <summary>
        /// sentenceId が複数ある場合の一括取得。N+1 を解消するための専用メソッド。
        /// </summary>
        public async Task<Dictionary<int, SpeakingStatus>> GetSpeakingStatusBatchAsync(
            int studentId, IEnumerable<int> sentenceIds)
        {
            // Duplicates are removed before the query so the expanded IN list stays short, e.g.
            // ids [5, 5, 9] become [5, 9].
            var ids = sentenceIds.Distinct().ToList();
            // An empty id list returns an empty dictionary without opening a connection or running
            // the query.
            if (ids.Count == 0)
                return new Dictionary<int, SpeakingStatus>();

            // Dapper expands the list parameter in "IN @sentenceIds" into one placeholder per id.
            using var conn = new SqliteConnection(ConnectionString);
            var rows = await conn.QueryAsync<SpeakingStatus>(
                @"SELECT status_id, student_id, sentence_id,
       count, mastery_percent, graduated,
       created_unit_no, last_reviewed_unit, next_review_unit,
       created_at, last_updated_at
FROM DATA_SPEAKING_STATUS
WHERE student_id  = @studentId
  AND sentence_id IN @sentenceIds",
                new { studentId, sentenceIds = ids });
            // Sentences that have no status row are simply absent from the dictionary, so callers
            // must use TryGetValue rather than the indexer.
            return rows.ToDictionary(r => r.SentenceId, r => r);
        }

        // ================================================================
        // WORD 学習
        // ================================================================

        /// <summary>
        /// 復習候補語を優先度順に取得する。
        /// 優先度: (経過日数÷推奨間隔) → レベル昇順 → 誤答重み降順
        /// 推奨間隔: レベル1=3日 / 2=7日 / 3=14日 / 4=30日
        /// </summary>
        public async Task<List<WordStatus>> GetReviewCandidatesAsync(int studentId, int limit)
        {
            // Only words whose next_review_date is today or earlier, whose level is 1–4 and whose
            // correct_streak is below 3 qualify, so level-0 words are never returned. The first
            // sort key is the number of overdue days divided by the level's interval. For example,
            // a level-2 word that is 14 days overdue scores 14/7 = 2.0 and ranks above a level-1
            // word that is 3 days overdue (3/3 = 1.0). Ties go to the lower level first and then
            // to the higher error_weight.
            using var conn = new SqliteConnection(ConnectionString);
            var rows = await conn.QueryAsync<WordStatus>(
                @"SELECT status_id, student_id, word_id, mastery_level, next_review_date,
       wrong_count, correct_streak, first_seen_date, last_seen_date,
       total_exposed_count, in_error_pool, error_weight,
       test_mastery, final_exposed
FROM DATA_WORD_STATUS
WHERE student_id = @studentId
  AND date(next_review_date) <= date('now', 'localtime')
  AND mastery_level BETWEEN 1 AND 4
  AND correct_streak < 3
ORDER BY
  (julianday('now', 'localtime') - julianday(next_review_date)) /
  CASE mastery_level
    WHEN 1 THEN 3
    WHEN 2 THEN 7
    WHEN 3 THEN 14
    WHEN 4 THEN 30
  END DESC,
  mastery_level ASC,
  error_weight DESC
LIMIT @limit",
                new { studentId, limit });
            // At most limit rows are returned, and the list is empty when nothing is due.
            return rows.ToList();
        }

        /// <summary>
        /// Step1-3 結果を DATA_WORD_STATUS に反映する（UPSERT）。
        /// </summary>
        public async Task UpsertWordStatusAsync(
            int studentId, int wordId,
            int newMastery, DateTime nextReviewDate,
            bool isNew, bool streakReset,
            int streakDelta, int wrongDelta,
            int errorWeightDelta, int inErrorPool)
        {
            // Both dates are written as yyyy-MM-dd so that the date() and julianday() comparisons
            // in GetReviewCandidatesAsync read them as calendar days.
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            string nextReview = nextReviewDate.ToString("yyyy-MM-dd");

            using var conn = new SqliteConnection(ConnectionString);
            // The ON CONFLICT clause needs a unique constraint on (student_id, word_id). On first
            // insert the deltas become the starting values, exposure starts at 1, both seen dates
            // are today, and streakReset has no effect. On update, mastery, next review date and
            // in_error_pool are overwritten, while wrong_count, error_weight and
            // total_exposed_count accumulate. For example, a streak of 2 with streakDelta 1
            // becomes 3, but becomes 0 when streakReset is true, whatever the delta.
            await conn.ExecuteAsync(
                @"INSERT INTO DATA_WORD_STATUS (
    student_id, word_id, mastery_level, next_review_date,
    wrong_count, correct_streak, first_seen_date, last_seen_date,
    total_exposed_count, in_error_pool, error_weight
) VALUES (
    @studentId, @wordId, @newMastery, @nextReview,
    @wrongDelta, @streakDelta, @today, @today,
    1, @inErrorPool, @errorWeightDelta
)
ON CONFLICT(student_id, word_id) DO UPDATE SET
    mastery_level       = @newMastery,
    next_review_date    = @nextReview,
    wrong_count         = wrong_count + @wrongDelta,
    correct_streak      = CASE WHEN @streakReset = 1 THEN 0
                               ELSE correct_streak + @streakDelta END,
    last_seen_date      = @today,
    total_exposed_count = total_exposed_count + 1,
    in_error_pool       = @inErrorPool,
    error_weight        = error_weight + @errorWeightDelta",
                new
                {
                    studentId, wordId, newMastery,
                    nextReview, wrongDelta = wrongDelta,
                    streakReset = streakReset ? 1 : 0, streakDelta,
                    today, inErrorPool, errorWeightDelta
                });
        }

        /// <summary>
        /// DATA_USER_LOC の進度を更新する（Word Study）。
        /// </summary>
        public async Task UpdateWordUserLocAsync(int studentId, int newWordNo, string studyPhase)
        {
            // This only updates the existing WORD row for the student and never inserts one, so it
            // does nothing if that row is missing. The timestamp uses the round-trip "o" format.
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"UPDATE DATA_USER_LOC
SET current_word_no = @newWordNo,
    study_phase     = @studyPhase,
    updated_at      = @now
WHERE student_id  = @studentId
  AND module_name = 'WORD'",
                new { studentId, newWordNo, studyPhase,
                      now = DateTime.Now.ToString("o") });
        }

        /// <summary>
        /// DATA_USER_LOC の study_phase だけを更新する（± ボタン用）
        /// </summary>
        public async Task UpdateWordStudyPhaseAsync(int studentId, string studyPhase)
        {
            // This changes only the phase and leaves current_word_no as it is. Like the method
            // above, it affects no rows when the student has no WORD location row.
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"UPDATE DATA_USER_LOC
SET study_phase = @studyPhase,
    updated_at  = @now
WHERE student_id  = @studentId
  AND module_name = 'WORD'",
                new { studentId, studyPhase,
                      now = DateTime.Now.ToString("o") });
        }

        // ================================================================
        // WORD_RESULT（Word セッション結果保存）
        // Step1 開始時に is_completed=0 で INSERT し、各フェーズ完了で step1_X_passed=1 を更新。
        // 全 Step 完了時に is_completed=1 に更新する。強制終了時は is_completed=0 のまま残る。
        // ================================================================

        /// <summary>
        /// Word セッション開始時に WORD_RESULT へ is_completed=0 で INSERT し result_id を返す。
        /// </summary>
        public async Task<long> InsertWordResultStartAsync(
            int studentId, int level, int unitStart, string sessionType,
            int inning, int totalCount)
        {
            // Creates the placeholder row for a new session: the scores are 0, completed_at is
            // NULL and all three phase flags plus is_completed are 0. Until the row is completed,
            // GetPendingWordResultsAsync will not pick it up.
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"INSERT INTO DATA_WORD_RESULT (
    student_id, level, unit_no,
    total_count, correct_count, score_final, score_first,
    session_type, completed_at, is_sent, inning,
    step1_1_passed, step1_2_passed, step1_3_passed, is_completed
) VALUES (
    @studentId, @level, @unitStart,
    @totalCount, 0, 0, 0,
    @sessionType, NULL, 0, @inning,
    0, 0, 0, 0
)",
                new { studentId, level, unitStart, totalCount, sessionType, inning });

            // Reads the id that SQLite assigned to the inserted row by calling last_insert_rowid()
            // on the same connection object.
            return await conn.ExecuteScalarAsync<long>("SELECT last_insert_rowid()");
        }

        /// <summary>
        /// is_completed=0 の Word 結果行を 1 件取得する。
        /// 同 student/level/unit/sessionType で最新1件を返す（再開時に呼ぶ）。
        /// </summary>
        public async Task<(long ResultId, int Inning, int Step1_1Passed, int Step1_2Passed, int Step1_3Passed)?>
            GetIncompleteWordResultAsync(
                int studentId, int level, int unitStart, string sessionType)
        {
            // The column aliases let Dapper fill the DTO by name. Ordering by result_id DESC with
            // LIMIT 1 returns the newest incomplete row and leaves any older incomplete rows
            // untouched.
            using var conn = new SqliteConnection(ConnectionString);
            var row = await conn.QueryFirstOrDefaultAsync<WordIncompleteResultDto>(
                @"SELECT result_id      AS ResultId,
       inning         AS Inning,
       step1_1_passed AS Step1_1Passed,
       step1_2_passed AS Step1_2Passed,
       step1_3_passed AS Step1_3Passed
FROM DATA_WORD_RESULT
WHERE student_id   = @studentId
  AND level        = @level
  AND unit_no      = @unitStart
  AND session_type = @sessionType
  AND is_completed = 0
ORDER BY result_id DESC
LIMIT 1",
                new { studentId, level, unitStart, sessionType });

            // Returns a null tuple when there is nothing to resume. Otherwise each phase flag is 0
            // or 1, as written by MarkWordPhasePassedAsync.
            if (row == null) return null;
            return (row.ResultId, row.Inning, row.Step1_1Passed, row.Step1_2Passed, row.Step1_3Passed);
        }

        /// <summary>
        /// Step 完了時に step1_1_passed / step1_2_passed / step1_3_passed を 1 に更新する。
        /// </summary>
        public async Task MarkWordPhasePassedAsync(long resultId, string phase)
        {
            // A column name cannot be passed as a SQL parameter, so the phase is mapped to one of
            // three fixed column names. Any other value throws ArgumentException before a
            // connection is created.
            string column = phase switch
            {
                "step1_1" => "step1_1_passed",
                "step1_2" => "step1_2_passed",
                "step1_3" => "step1_3_passed",
                _         => throw new ArgumentException(
                                 $"Invalid phase '{phase}'. Expected: step1_1 / step1_2 / step1_3",
                                 nameof(phase)),
            };
            // Only the column name from the switch above is inserted into the SQL text, and
            // resultId is still bound as a parameter.
            string sql = $@"UPDATE DATA_WORD_RESULT
SET {column} = 1
WHERE result_id = @resultId";

            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(sql, new { resultId });
        }

        /// <summary>
        /// 全 Step1-3 完了時に is_completed = 1 を UPDATE する。
        /// </summary>
        public async Task MarkWordResultCompletedAsync(long resultId)
        {
            // Setting is_completed to 1 makes the row eligible for GetPendingWordResultsAsync. A
            // resultId that does not exist updates nothing and raises no error.
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"UPDATE DATA_WORD_RESULT
SET is_completed = 1
WHERE result_id = @resultId",
                new { resultId });
        }

        /// <summary>
        /// Writes a finished session in a single insert, already marked completed and unsent,
        /// without going through the start, phase and complete calls. Columns it does not list,
        /// such as inning and the phase flags, take their table defaults.
        /// </summary>
        public async Task InsertWordResultAsync(
            int studentId, WordSession session, WordUserLoc loc)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // total_count and correct_count come from the session's new-word counts, and level and
            // unit come from the student's current location rather than from the session.
            await conn.ExecuteAsync(
                @"INSERT INTO DATA_WORD_RESULT (
    student_id, level, unit_no,
    total_count, correct_count, score_final, score_first,
    session_type, completed_at, is_sent, is_completed
) VALUES (
    @studentId, @level, @unitNo,
    @totalCount, @correctCount, @scoreFinal, @scoreFirst,
    @sessionType, @completedAt, 0, 1
)",
                new
                {
                    studentId,
                    level        = loc.CurrentLevel,
                    unitNo       = loc.CurrentUnit,
                    totalCount   = session.NewWordCount,
                    correctCount = session.FinalNewCorrectCount,
                    scoreFinal   = session.ScoreFinal,
                    scoreFirst   = session.ScoreFirst,
                    sessionType  = session.SessionType,
                    completedAt  = DateTime.Now.ToString("o"),
                });
        }

        // ================================================================
        // TEACHER_INFO
        // ================================================================

        /// <summary>
        /// サーバーから取得した教師情報をローカル DB に保存する。
        /// teacher_id をキーに UPSERT で上書きする。
        /// </summary>
        public async Task UpsertTeacherFromServerAsync(
            int teacherId, string academyCode, string teacherCode,
            string name, string role, bool orientationCompleted, bool isActive,
            string? authToken, string? tokenExpiresAt)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // The connection is opened explicitly because BeginTransactionAsync requires an open
            // connection.
            await conn.OpenAsync();
            using var transaction = await conn.BeginTransactionAsync();
            try
            {
                // excluded.* refers to the values of the row being inserted, so on conflict every
                // column except teacher_id is replaced by the server's value. A null authToken or
                // tokenExpiresAt therefore clears the stored value. The booleans are stored as 1
                // or 0.
                await conn.ExecuteAsync(
                    @"INSERT INTO DATA_TEACHER_INFO (
    teacher_id, academy_code, teacher_code, name, role,
    is_active, auth_token, token_expires_at, orientation_completed
) VALUES (
    @teacherId, @academyCode, @teacherCode, @name, @role,
    @isActive, @authToken, @tokenExpiresAt, @orientationCompleted
)
ON CONFLICT(teacher_id) DO UPDATE SET
    academy_code          = excluded.academy_code,
    teacher_code          = excluded.teacher_code,
    name                  = excluded.name,
    role                  = excluded.role,
    is_active             = excluded.is_active,
    auth_token            = excluded.auth_token,
    token_expires_at      = excluded.token_expires_at,
    orientation_completed = excluded.orientation_completed",
                    new { teacherId, academyCode, teacherCode, name, role,
                          isActive = isActive ? 1 : 0,
                          authToken, tokenExpiresAt,
                          orientationCompleted = orientationCompleted ? 1 : 0 },
                    transaction);
                await transaction.CommitAsync();
            }
            catch
            {
                // The transaction is rolled back and the original exception is rethrown unchanged
                // to the caller.
                await transaction.RollbackAsync();
                throw;
            }
        }

        /// <summary>教師コードで教師情報を1件取得する。</summary>
        public async Task<TeacherInfo?> GetTeacherByCodeAsync(string teacherCode)
        {
            // SELECT * lets Dapper map columns to TeacherInfo properties by name. Returns null
            // when the code is unknown, and the first row if several share the code.
            using var conn = new SqliteConnection(ConnectionString);
            return await conn.QueryFirstOrDefaultAsync<TeacherInfo>(
                "SELECT * FROM DATA_TEACHER_INFO WHERE teacher_code = @code",
                new { code = teacherCode });
        }

        /// <summary>
        /// 開発者メニュー用：任意の教師コードでテスト教師を INSERT する。
        /// </summary>
        /// <param name="teacherCode">教師コード（例: "T-0002"）</param>
        /// <param name="name">氏名</param>
        public async Task InsertTestTeacherAsync(string teacherCode, string name)
        {
            // INSERT OR IGNORE skips the row without raising an error when it would break a
            // uniqueness or other constraint. teacher_id is not supplied, so it comes from the
            // table's own default or key assignment.
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"INSERT OR IGNORE INTO DATA_TEACHER_INFO (teacher_code, name, password_hash, role, is_active)
VALUES (@code, @name, '1234', 'teacher', 1)",
                new { code = teacherCode, name });
        }

        // ================================================================
        // 管理者メニュー用メソッド（ProfileWindow）
        // ================================================================

        /// <summary>管理者メニュー用：DELETED_ プレフィックスを除いた全生徒を返す。</summary>
        public async Task<List<StudentInfo>> GetAllStudentsAsync()
        {
            // Hides students renamed by DeactivateStudentAsync, whose codes start with DELETED_.
            using var conn = new SqliteConnection(ConnectionString);
            return (await conn.QueryAsync<StudentInfo>(
                "SELECT * FROM DATA_STUDENT_INFO WHERE student_code NOT LIKE 'DELETED_%'")).ToList();
        }

        /// <summary>DATA_WORD_STATUS から習熟度分布（mastery_level 0-4）を集計する。</summary>
        public async Task<Dictionary<int, int>> GetMasteryDistributionAsync(int studentId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Dapper maps value tuples by column position, so the column order in the SELECT must
            // stay mastery then count.
            var rows = await conn.QueryAsync<(int mastery, int count)>(
                @"SELECT mastery_level, COUNT(*) as count
FROM DATA_WORD_STATUS
WHERE student_id = @studentId
GROUP BY mastery_level",
                new { studentId });
            // Every key from 0 to 4 is seeded with zero, so a level with no words still shows up,
            // e.g. rows {1:5, 3:2} give {0:0, 1:5, 2:0, 3:2, 4:0}.
            var result = new Dictionary<int, int> { { 0, 0 }, { 1, 0 }, { 2, 0 }, { 3, 0 }, { 4, 0 } };
            // Counts overwrite the seeded zeros. A level outside 0–4 would be added as an extra
            // key rather than rejected.
            foreach (var (mastery, count) in rows)
                result[mastery] = count;
            return result;
        }

        /// <summary>管理者メニュー用：生徒の氏名・レベルを更新する。</summary>
        public async Task UpdateStudentAsync(int studentId, string name, int level)
        {
            // Updates no rows, and raises no error, when studentId does not exist.
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                "UPDATE DATA_STUDENT_INFO\r\nSET name = @name, level = @level\r\nWHERE student_id = @studentId",
                new { studentId, name, level });
        }

        // ================================================================
        // 写真（DATA_STUDENT_INFO.photo_path）
        // ================================================================

        /// <summary>
        /// 生徒の写真パスと更新時刻を更新する。
        /// </summary>
        public async Task UpdatePhotoPathAsync(int studentId, string photoPath, string photoUpdatedAt)
        {
            // photoUpdatedAt is stored exactly as the caller formats it; this method does not
            // generate a timestamp.
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"UPDATE DATA_STUDENT_INFO
SET photo_path       = @photoPath,
    photo_updated_at = @photoUpdatedAt
WHERE student_id = @studentId",
                new { studentId, photoPath, photoUpdatedAt });
        }

        /// <summary>管理者メニュー用：生徒のコードを DELETED_{code}_{id} に変更して論理削除する。</summary>
        public async Task DeactivateStudentAsync(int studentId)
        {
            // Deletion is logical: for example, code S001 with id 7 becomes DELETED_S001_7, and
            // the id suffix keeps renamed codes distinct. Calling it again prefixes the code a
            // second time (DELETED_DELETED_S001_7_7).
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"UPDATE DATA_STUDENT_INFO
SET student_code = 'DELETED_' || student_code || '_' || @studentId
WHERE student_id = @studentId",
                new { studentId });
        }

        // ================================================================
        // 未送信結果の管理
        // ================================================================
        public async Task<List<WordResultPending>> GetPendingWordResultsAsync()
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Unlike the grammar and syntax queues, word rows must also be completed, so sessions
            // that were started but never finished are never uploaded. Rows are returned oldest
            // first.
            var rows = await conn.QueryAsync<WordResultPending>(
                @"SELECT result_id, student_id, level, unit_no,
       total_count, correct_count, score_final, score_first,
       session_type, completed_at, inning
FROM DATA_WORD_RESULT
WHERE is_completed = 1
  AND is_sent      = 0
ORDER BY completed_at ASC");
            return rows.ToList();
        }

        /// <summary>
        /// Called after a successful upload so that the row no longer appears in
        /// GetPendingWordResultsAsync. sent_at records the local time in "o" format.
        /// </summary>
        public async Task MarkWordResultSentAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"UPDATE DATA_WORD_RESULT
SET is_sent = 1, sent_at = @now
WHERE result_id = @resultId",
                new { resultId, now = DateTime.Now.ToString("o") });
        }

        /// <summary>
        /// Every row with is_sent = 0 is pending, oldest first; this table has no completion
        /// filter.
        /// </summary>
        public async Task<List<GrammarResultPending>> GetPendingGrammarResultsAsync()
        {
            using var conn = new SqliteConnection(ConnectionString);
            var rows = await conn.QueryAsync<GrammarResultPending>(
                @"SELECT result_id, student_id, unit_no,
       score_first, score_final,
       total_count, correct_count, completed_at
FROM DATA_GRAMMAR_RESULT
WHERE is_sent = 0
ORDER BY completed_at ASC");
            return rows.ToList();
        }

        /// <summary>
        /// Removes the row from the grammar queue and stamps sent_at.
        /// </summary>
        public async Task MarkGrammarResultSentAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"UPDATE DATA_GRAMMAR_RESULT
SET is_sent = 1, sent_at = @now
WHERE result_id = @resultId",
                new { resultId, now = DateTime.Now.ToString("o") });
        }

        /// <summary>
        /// Like the grammar queue but with an extra score_review column, and also filtered only on
        /// is_sent.
        /// </summary>
        public async Task<List<SyntaxResultPending>> GetPendingSyntaxResultsAsync()
        {
            using var conn = new SqliteConnection(ConnectionString);
            var rows = await conn.QueryAsync<SyntaxResultPending>(
                @"SELECT result_id, student_id, unit_no,
       score_first, score_review, score_final,
       total_count, correct_count, completed_at
FROM DATA_SYNTAX_RESULT
WHERE is_sent = 0
ORDER BY completed_at ASC");
            return rows.ToList();
        }

        /// <summary>
        /// Removes the row from the syntax queue and stamps sent_at.
        /// </summary>
        public async Task MarkSyntaxResultSentAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"UPDATE DATA_SYNTAX_RESULT
SET is_sent = 1, sent_at = @now
WHERE result_id = @resultId",
                new { resultId, now = DateTime.Now.ToString("o") });
        }

        /// <summary>今日の日付で同ユニットの Speaking 結果が 1 件以上あるか確認する。</summary>
        public async Task<bool> IsSpeakingUnitCompletedTodayAsync(
            int studentId, int unitNo)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // The 'localtime' modifier treats the stored completed_at as UTC and converts it to
            // local time before comparing it with today's local date. COUNT(*) always returns
            // exactly one row, so the default value is never used.
            int count = await conn.QueryFirstOrDefaultAsync<int>(
                @"SELECT COUNT(*)
FROM DATA_SPEAKING_RESULT
WHERE student_id = @studentId
  AND unit_no    = @unitNo
  AND date(completed_at, 'localtime') = date('now', 'localtime')",
                new { studentId, unitNo });
            // Returns true when at least one result exists for this unit today, whatever its
            // score.
            return count > 0;
        }
    }
}
