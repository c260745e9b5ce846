/*
 * Stores and reads a student's record and per-module learner locations in a local SQLite database
 * through Dapper, and keeps the speaking module's progress, unit results, per-answer logs and
 * per-sentence mastery status. Each public method creates its own connection from ConnectionString
 * and disposes it on return. The multi-row writes run inside one transaction that rolls back and
 * rethrows on any error, so a partial save is never committed. Student rows come either from
 * server data or from a test account, and the location rows they create, keyed by student_id and
 * module_name, are then read and updated by the speaking methods. A unit result must be inserted
 * first, because its returned id is what the log insert takes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Models.Domain;
using Odyssey.WPF.Common.Models.Log;

namespace Odyssey.WPF.Common.Services.Database
{
    /// <summary>
    /// odyssey_data.dbに対するDapper経由のCRUD処理を担当するクラス。
    /// </summary>
    public partial class DataDatabaseService
    {
        // ===== DBマイグレーションヘルパー =====
        // 既存DBに指定カラムが無ければ ALTER TABLE ADD COLUMN で追加する。
        private static async Task EnsureColumnAsync(
            SqliteConnection conn,
            string tableName,
            string columnName,
            string columnDef)
        {
            string sql = "SELECT name FROM pragma_table_info(@tableName) WHERE name = @columnName";
            var exists = await conn.QueryFirstOrDefaultAsync<string>(sql,
                new { tableName, columnName });

            // A null result means the column is absent, so the method adds it; when the column
            // already exists, nothing is changed and the call can be repeated on every start-up.
            if (exists == null)
            {
                // Identifiers cannot be bound as parameters, so each name is wrapped in double
                // quotes with embedded quotes doubled, e.g. my"col becomes "my""col"; a null name
                // becomes the empty identifier "".
                string quotedTable = "\"" + (tableName ?? string.Empty).Replace("\"", "\"\"") + "\"";
                string quotedColumn = "\"" + (columnName ?? string.Empty).Replace("\"", "\"\"") + "\"";
                // columnDef is appended as given, so it must hold the type and any constraint or
                // DEFAULT clause in SQLite syntax.
                await conn.ExecuteAsync($"ALTER TABLE {quotedTable} ADD COLUMN {quotedColumn} {columnDef}");
            }
        }

        // ===== サーバーからのデータを DATA_STUDENT_INFO / DATA_USER_LOC に保存 =====
        /// <summary>
        /// オリエンテーション完了時にサーバーから取得した生徒情報・学習者ロケーションをローカルDBに保存する。
        /// 同じ student_id が存在する場合は UPDATE（UPSERT）する。
        /// 学習者ロケーションはサーバーから返された分だけ保存し、未設定の項目はデフォルト値で補完する。
        /// 返却がない場合は全モジュール分のデフォルト値を登録する。
        /// </summary>
        public async Task UpsertStudentFromServerAsync(
            int studentId,
            string academyCode,
            string studentCode,
            string name,
            int level,
            bool orientationCompleted,
            string authToken,
            string tokenExpiresAt,
            List<UserLocSync> userLocs)
        {
            // Opened explicitly because the transaction below needs an open connection and every
            // statement must run on this same connection.
            using var conn = new SqliteConnection(ConnectionString);
            await conn.OpenAsync();

            // Student row and location rows are written in one transaction so a failure in any
            // location insert also undoes the student upsert.
            using var transaction = await conn.BeginTransactionAsync();
            try
            {
                // Upsert keyed on student_id: a new id inserts a row, an existing id overwrites
                // every listed column with the incoming values through the excluded pseudo-table.
                string sql = @"INSERT INTO DATA_STUDENT_INFO (
    student_id, academy_code, student_code, name, level,
    auth_token, token_expires_at, orientation_completed
) VALUES (
    @studentId, @academyCode, @studentCode, @name, @level,
    @authToken, @tokenExpiresAt, @orientationCompleted
)
ON CONFLICT(student_id) DO UPDATE SET
    academy_code          = excluded.academy_code,
    student_code          = excluded.student_code,
    name                  = excluded.name,
    level                 = excluded.level,
    auth_token            = excluded.auth_token,
    token_expires_at      = excluded.token_expires_at,
    orientation_completed = excluded.orientation_completed";

                // orientationCompleted is stored as integer 1 or 0 rather than as a boolean.
                await conn.ExecuteAsync(sql, new
                {
                    studentId,
                    academyCode,
                    studentCode,
                    name,
                    level,
                    authToken,
                    tokenExpiresAt,
                    orientationCompleted = orientationCompleted ? 1 : 0
                }, transaction);

                // サーバーから取得した ユーザーロケーション をローカルDBに保存（UPSERT）
                // サーバー返却分をそのまま保存。未設定の項目はデフォルト値で補完する
                if (userLocs != null && userLocs.Count > 0)
                {
                    // Each server entry becomes one upsert keyed on (student_id, module_name); two
                    // entries with the same module name leave the later one's values in place.
                    foreach (var loc in userLocs)
                    {
                        // Entries with a null, empty or whitespace module name are skipped, since
                        // module_name is part of the conflict key.
                        if (string.IsNullOrWhiteSpace(loc.ModuleName)) continue;

                        // On conflict current_word_no and current_unit_id are not in the SET list,
                        // so an existing row keeps its local word number and unit and only the
                        // other settings are replaced.
                        string upsertLoc = @"INSERT INTO DATA_USER_LOC (
    student_id, module_name, current_level, current_word_no,
    daily_word_count, study_phase, current_unit_id,
    is_study, schedule_days, is_homework, pace
) VALUES (
    @studentId, @moduleName, @currentLevel, @currentWordNo,
    @dailyWordCount, @studyPhase, @currentUnitId,
    @isStudy, @scheduleDays, @isHomework, @pace
)
ON CONFLICT(student_id, module_name) DO UPDATE SET
    current_level    = excluded.current_level,
    daily_word_count = excluded.daily_word_count,
    study_phase      = excluded.study_phase,
    is_study         = excluded.is_study,
    schedule_days    = excluded.schedule_days,
    is_homework      = excluded.is_homework,
    pace             = excluded.pace";

                        // Fallbacks: a daily word count of 0 or less becomes 10, an empty phase
                        // becomes "daily", a unit id of 0 or less becomes 1, empty schedule days
                        // become "12345", and a pace outside 1 to 4 becomes 1, e.g. pace 5 is
                        // stored as 1 while pace 3 stays 3.
                        await conn.ExecuteAsync(upsertLoc, new
                        {
                            studentId,
                            moduleName    = loc.ModuleName,
                            currentLevel  = loc.CurrentLevel,
                            currentWordNo = loc.CurrentWordNo,
                            dailyWordCount = loc.DailyWordCount > 0 ? loc.DailyWordCount : 10,
                            studyPhase    = string.IsNullOrEmpty(loc.StudyPhase) ? "daily" : loc.StudyPhase,
                            currentUnitId = loc.CurrentUnitId > 0 ? loc.CurrentUnitId : 1,
                            isStudy       = loc.IsStudy,
                            scheduleDays  = string.IsNullOrEmpty(loc.ScheduleDays) ? "12345" : loc.ScheduleDays,
                            isHomework    = loc.IsHomework,
                            pace          = (loc.Pace >= 1 && loc.Pace <= 4) ? loc.Pace : 1
                        }, transaction);
                    }
                }
                else
                {
                    // サーバーからの返却がない場合はデフォルト値を全モジュール分 INSERT OR IGNORE
                    string insertDefaults = @"INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_word_no,
     daily_word_count, study_phase, is_study, schedule_days)
VALUES
    (@studentId, 'WORD', @level, 0, 10, 'daily', 1, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'GRAMMAR', @level, 1, 1, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'SYNTAX', @level, 1, 0, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'READING', @level, 1, 1, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'SPEAKING', @level, 1, 1, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, current_step, is_study, schedule_days)
VALUES
    (@studentId, 'WRITING', @level, 1, 1, 0, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'LISTENING', @level, 1, 0, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'PHONICS', @level, 1, 0, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'READING2', @level, 1, 0, '12345');";

                    // Microsoft.Data.Sqlite runs every statement in the batch, so this single call
                    // attempts all nine module rows; INSERT OR IGNORE leaves any existing row
                    // untouched, and columns not listed take the table's defaults.
                    await conn.ExecuteAsync(insertDefaults, new { studentId, level }, transaction);
                }

                // Only reached when every statement succeeded; the catch below undoes all of them
                // on any exception and rethrows it to the caller.
                await transaction.CommitAsync();
            }
            catch
            {
                await transaction.RollbackAsync();
                throw;
            }
        }

        // ===== 生徒情報（DATA_STUDENT_INFO）取得 =====
        /// <summary>
        /// 生徒コードから生徒情報を取得する。存在しない場合は null を返す。
        /// </summary>
        public async Task<StudentInfo?> GetStudentByCodeAsync(string studentCode)
        {
            // The connection is not opened here because Dapper opens a closed connection for the
            // query and closes it again afterwards.
            using var conn = new SqliteConnection(ConnectionString);
            string sql = "SELECT * FROM DATA_STUDENT_INFO WHERE student_code = @code";
            // Returns the first matching row, or null when no student has that code; SELECT * maps
            // columns to StudentInfo by name.
            return await conn.QueryFirstOrDefaultAsync<StudentInfo>(sql, new { code = studentCode });
        }

        /// <summary>
        /// テストアカウントをDBに登録する。
        /// すでに存在する場合は何もしない。
        /// </summary>
        public async Task InsertTestStudentAsync(string studentCode, string name)
        {
            // Opened explicitly so the insert, the id lookup and the location inserts share one
            // connection and one transaction.
            using var conn = new SqliteConnection(ConnectionString);
            await conn.OpenAsync();

            using var transaction = await conn.BeginTransactionAsync();
            try
            {
                // Inserts only when the code is not yet present, so calling this again for an
                // existing code leaves the student row as it is.
                string sql = @"INSERT INTO DATA_STUDENT_INFO (student_code, name, academy_code, level)
SELECT @code, @name, 'TEST', 1
WHERE NOT EXISTS (SELECT 1 FROM DATA_STUDENT_INFO WHERE student_code = @code)";
                await conn.ExecuteAsync(sql, new { code = studentCode, name }, transaction);

                // 初期ロケーション（全モジュール分）
                string insertLoc = @"INSERT OR IGNORE INTO DATA_USER_LOC 
    (student_id, module_name, current_level, current_word_no, 
     daily_word_count, study_phase, is_study, schedule_days)
VALUES 
    (@studentId, 'WORD', 10, 0, 10, 'daily', 1, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'GRAMMAR', 1, 1, 1, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'SYNTAX', 1, 1, 0, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'READING', 1, 1, 1, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'SPEAKING', 1, 1, 1, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, current_step, is_study, schedule_days)
VALUES
    (@studentId, 'WRITING', 1, 1, 1, 0, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'LISTENING', 1, 1, 0, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'PHONICS', 1, 1, 0, '12345');

INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, is_study, schedule_days)
VALUES
    (@studentId, 'READING2', 1, 1, 0, '12345');";

                // Reads the id back by code, which works both for a row just inserted and for one
                // that already existed, so the location rows always attach to the current row.
                var studentId = await conn.ExecuteScalarAsync<int>("SELECT student_id FROM DATA_STUDENT_INFO WHERE student_code = @code", new { code = studentCode }, transaction);
                // INSERT OR IGNORE keeps any location rows the student already has; only missing
                // modules receive these starting values.
                await conn.ExecuteAsync(insertLoc, new { studentId }, transaction);

                await transaction.CommitAsync();
            }
            catch
            {
                await transaction.RollbackAsync();
                throw;
            }
        }

        /// <summary>
        /// オリエンテーション完了フラグを数値1に更新する。
        /// </summary>
        public async Task SetOrientationCompletedAsync(int studentId)
        {
            // The connection is opened explicitly because BeginTransactionAsync needs an open
            // connection.
            using var conn = new SqliteConnection(ConnectionString);
            await conn.OpenAsync();

            using var transaction = await conn.BeginTransactionAsync();
            try
            {
                string sql = @"
        UPDATE DATA_STUDENT_INFO
        SET orientation_completed = 1
        WHERE student_id = @StudentId";

                // No matching student_id updates zero rows and raises no error; the transaction is
                // still committed.
                await conn.ExecuteAsync(sql, new { StudentId = studentId }, transaction);
                await transaction.CommitAsync();
            }
            catch
            {
                await transaction.RollbackAsync();
                throw;
            }
        }

        // ===== DATA_DOMAIN_TRACK_STATUS（全ドメイン習熟状態）取得 =====
        /// <summary>
        /// 指定生徒の全ドメイン習熟状態を取得する。
        /// </summary>
        public async Task<DomainTrackInfo> GetDomainTrackStatusAsync(int studentId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            string sql = @"
        SELECT domain, current_level
        FROM DATA_DOMAIN_TRACK_STATUS
        WHERE student_id = @StudentId";

            // Rows map positionally onto the value tuple, so the SELECT column order must match
            // (domain, current_level).
            var results = await conn.QueryAsync<(string domain, int current_level)>(
                sql, new { StudentId = studentId });

            var info = new DomainTrackInfo();
            foreach (var r in results)
            {
                // Domain names are matched exactly and case-sensitively; any other value is
                // ignored, a domain with no row keeps the property value set by the
                // DomainTrackInfo constructor, and duplicate rows for one domain leave the last
                // row read.
                switch (r.domain)
                {
                    case "vocab": info.VocabLevel = r.current_level; break;
                    case "grammar": info.GrammarLevel = r.current_level; break;
                    case "reading": info.ReadingLevel = r.current_level; break;
                    case "syntax": info.SyntaxLevel = r.current_level; break;
                }
            }
            return info;
        }

        /// <summary>
        /// 指定生徒のWORDモジュールの学習者ロケーションを取得する。
        /// データがなければnullを返す。
        /// </summary>
        public async Task<WordUserLoc?> GetWordUserLocAsync(int studentId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // current_unit_id is aliased to CurrentUnit so Dapper can map it onto that property
            // name; the rest map by column name.
            const string sql = @"SELECT loc_id, student_id, current_level, current_word_no,
       daily_word_count, study_phase, prep_start_date,
       current_unit_id AS CurrentUnit
FROM DATA_USER_LOC
WHERE student_id = @studentId
  AND module_name = 'WORD'";

            // Returns null when the student has no WORD location row.
            return await conn.QueryFirstOrDefaultAsync<WordUserLoc>(sql, new { studentId });
        }

        /// <summary>
        /// 指定生徒のSPEAKINGモジュールの学習者ロケーションを取得する。
        /// データがなければnullを返す。
        /// </summary>
        public async Task<SpeakingUserLoc?> GetSpeakingUserLocAsync(int studentId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Reads only the SPEAKING row; updated_at is set by the progress and step updates
            // below.
            const string sql = @"SELECT loc_id, student_id, current_level, current_unit_id,
       study_phase, current_step, updated_at
FROM DATA_USER_LOC
WHERE student_id = @studentId
  AND module_name = 'SPEAKING'";

            return await conn.QueryFirstOrDefaultAsync<SpeakingUserLoc>(sql, new { studentId });
        }

        /// <summary>
        /// 習熟状態のステータス統計（完璧・歩みよし）を取得する。
        /// </summary>
        public async Task<(int Emerald, int Green)> GetSpeakingMasteryStatsAsync(int studentId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // COALESCE turns the NULL that SUM yields over zero rows into 0; BETWEEN is inclusive,
            // so for percents 85, 70, 79 and 40 the result is emerald 1 and green 2, and 40 counts
            // in neither.
            const string sql = @"SELECT
    COALESCE(SUM(CASE WHEN mastery_percent BETWEEN 80 AND 100 THEN 1 ELSE 0 END), 0) AS emerald,
    COALESCE(SUM(CASE WHEN mastery_percent BETWEEN 60 AND 79  THEN 1 ELSE 0 END), 0) AS green
FROM DATA_SPEAKING_STATUS
WHERE student_id = @studentId";

            // The two result columns map by position onto the (Emerald, Green) tuple; an aggregate
            // query always returns one row.
            return await conn.QueryFirstOrDefaultAsync<(int, int)>(sql, new { studentId });
        }

        /// <summary>
        /// SPEAKINGモジュールの current_step のみを更新する。
        /// </summary>
        public async Task UpdateSpeakingCurrentStepAsync(int studentId, int currentStep)
        {
            // Timestamps are local time in the round-trip "o" format, which includes the UTC
            // offset.
            string now = DateTime.Now.ToString("o");
            using var conn = new SqliteConnection(ConnectionString);
            const string sql = @"UPDATE DATA_USER_LOC
SET current_step = @currentStep,
    updated_at   = @now
WHERE student_id  = @studentId
  AND module_name = 'SPEAKING'";

            // If the student has no SPEAKING row, zero rows are updated and no row is created.
            await conn.ExecuteAsync(sql, new { currentStep, now, studentId });
        }

        /// <summary>
        /// SPEAKINGモジュールの学習者ロケーションから現在の進行状況を取得する。
        /// データがなければデフォルト値（current_unit_id=1, current_step=0, current_word_no=0）を返す。
        /// </summary>
        public async Task<(int currentUnitId, int currentStep, int currentWordNo)> GetSpeakingProgressAsync(int studentId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            const string sql = @"SELECT current_unit_id, current_step, current_word_no
FROM DATA_USER_LOC
WHERE student_id = @studentId
  AND module_name = 'SPEAKING'";

            // SpeakingProgressDto receives the three columns; a NULL column would fail to map into
            // a non-nullable int property.
            var row = await conn.QueryFirstOrDefaultAsync<SpeakingProgressDto>(sql, new { studentId });
            // A missing row is created here so that later calls to UpdateSpeakingProgressAsync and
            // UpdateSpeakingCurrentStepAsync have a row to update.
            if (row == null)
            {
                // 未存在ならデフォルト値 (Unit1, Step0, WordNo0) で作成しておく
                const string insert = @"INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, current_step)
VALUES
    (@studentId, 'SPEAKING', 1, 1, 0)";
                // Runs outside any transaction; INSERT OR IGNORE means a row inserted at the same
                // time elsewhere is kept and not overwritten.
                await conn.ExecuteAsync(insert, new { studentId });
                // The defaults are returned without re-reading the row, so the value for
                // current_word_no is 0 here whatever the table default is.
                return (1, 0, 0);
            }
            return (row.CurrentUnitId, row.CurrentStep, row.CurrentWordNo);
        }

        /// <summary>
        /// Unit指導の進行状況（current_unit_id / current_step / current_word_no）を更新する。
        /// </summary>
        public async Task UpdateSpeakingProgressAsync(
            int studentId, int currentUnitId, int currentStep, int currentWordNo)
        {
            // Sets the same local round-trip timestamp as the single-step update, so updated_at
            // reflects whichever update ran last.
            string now = DateTime.Now.ToString("o");
            using var conn = new SqliteConnection(ConnectionString);
            const string sql = @"UPDATE DATA_USER_LOC
SET current_unit_id = @currentUnitId,
    current_step    = @currentStep,
    current_word_no = @currentWordNo,
    updated_at      = @now
WHERE student_id  = @studentId
  AND module_name = 'SPEAKING'";

            // All three position values are overwritten together; a missing SPEAKING row updates
            // nothing, so GetSpeakingProgressAsync is what guarantees the row exists.
            await conn.ExecuteAsync(sql, new
            {
                studentId, currentUnitId, currentStep, currentWordNo, now
            });
        }

        // ===== Unit指導 結果保存 =====
        /// <summary>
        /// DATA_SPEAKING_RESULT に Unit指導結果を1レコード挿入し、生成された result_id を返す。
        /// </summary>
        public async Task<long> InsertSpeakingResultAndGetIdAsync(
            int studentId,
            int unitNo,
            int level,
            bool isTestMode,
            int step1Count,
            int step2Count,
            int step3Total,
            int step3Correct,
            int scoreFinal,
            int masteryUpCount)
        {
            // started_at and completed_at both receive this one timestamp, and is_sent starts at
            // 0.
            string now = DateTime.Now.ToString("o");
            using var conn = new SqliteConnection(ConnectionString);
            // The connection stays open across both statements because last_insert_rowid() is
            // scoped to the connection; if Dapper closed it between calls, the id of this insert
            // would not be readable.
            await conn.OpenAsync();
            const string sql = @"INSERT INTO DATA_SPEAKING_RESULT (
    student_id, unit_no, level, is_test_mode,
    step1_count, step2_count,
    step3_total, step3_correct,
    score_final, mastery_up_count,
    started_at, completed_at, is_sent
) VALUES (
    @studentId, @unitNo, @level, @isTestMode,
    @step1Count, @step2Count,
    @step3Total, @step3Correct,
    @scoreFinal, @masteryUpCount,
    @now, @now, 0
)";

            // isTestMode is stored as integer 1 or 0.
            await conn.ExecuteAsync(sql, new
            {
                studentId,
                unitNo,
                level,
                isTestMode  = isTestMode ? 1 : 0,
                step1Count,
                step2Count,
                step3Total,
                step3Correct,
                scoreFinal,
                masteryUpCount,
                now
            });

            // 直前の INSERT で発行された ROWID を返す
            return await conn.ExecuteScalarAsync<long>("SELECT last_insert_rowid()");
        }

        /// <summary>
        /// DATA_SPEAKING_LOG にステップ毎の解答ログを一括挿入する。
        /// 引数の logs は SpeakingLogEntry のリスト（resultId / studentId は外部から渡す）。
        /// </summary>
        public async Task InsertSpeakingLogsAsync(
            long resultId,
            int studentId,
            List<SpeakingLogEntry> logs)
        {
            // One timestamp is taken before the loop, so every log row of the batch gets the same
            // answered_at.
            string now = DateTime.Now.ToString("o");
            using var conn = new SqliteConnection(ConnectionString);
            await conn.OpenAsync();
            // The logs are written in one transaction so a failure midway leaves none of them; an
            // empty list commits nothing, and a null list throws inside the try and is rolled back
            // and rethrown.
            using var transaction = await conn.BeginTransactionAsync();
            try
            {
                // resultId and studentId are the same for every row; resultId is the value
                // returned by InsertSpeakingResultAndGetIdAsync.
                foreach (var log in logs)
                {
                    const string sql = @"INSERT INTO DATA_SPEAKING_LOG (
    result_id, student_id, sentence_id,
    step, recognized_text, match_rate, is_correct,
    mastery_before, mastery_after, answered_at
) VALUES (
    @resultId, @studentId, @sentenceId,
    @step, @recognizedText, @matchRate, @isCorrect,
    @masteryBefore, @masteryAfter, @answeredAt
)";
                    // IsCorrect is three-valued: true is stored as 1, false as 0, and no value as
                    // NULL.
                    await conn.ExecuteAsync(sql, new
                    {
                        resultId,
                        studentId,
                        sentenceId     = log.SentenceId,
                        step           = log.Step,
                        recognizedText = log.RecognizedText,
                        matchRate      = log.MatchRate,
                        isCorrect      = log.IsCorrect.HasValue ? (log.IsCorrect.Value ? 1 : 0) : (int?)null,
                        masteryBefore  = log.MasteryBefore,
                        masteryAfter   = log.MasteryAfter,
                        answeredAt     = now
                    }, transaction);
                }
                await transaction.CommitAsync();
            }
            catch
            {
                await transaction.RollbackAsync();
                throw;
            }
        }

        /// <summary>
        /// 新規トレーニング文（習熟 0%）を DATA_SPEAKING_STATUS に挿入する。
        /// 既存レコードがある場合は更新しない（既習済み文のステータスは保持）。
        /// </summary>
        public async Task InsertSpeakingStatusAsync(
            int studentId, int sentenceId, int currentUnitNo, int nextReviewUnit)
        {
            // The timestamp fills both created_at and last_updated_at for a new row.
            string now = DateTime.Now.ToString("o");
            using var conn = new SqliteConnection(ConnectionString);
            // INSERT OR IGNORE means that a sentence the student already has, whether as a
            // duplicate key or under another constraint, keeps its count, mastery and review
            // units; a new row starts with count 1, mastery 0, not graduated and no last reviewed
            // unit.
            const string sql = @"INSERT OR IGNORE INTO DATA_SPEAKING_STATUS (
    student_id, sentence_id,
    count, mastery_percent, graduated,
    created_unit_no, last_reviewed_unit, next_review_unit,
    created_at, last_updated_at
) VALUES (
    @studentId, @sentenceId,
    1, 0, 0,
    @currentUnitNo, NULL, @nextReviewUnit,
    @now, @now
)";

            // created_unit_no takes currentUnitNo, and next_review_unit is stored exactly as
            // passed in by the caller.
            await conn.ExecuteAsync(sql, new
            {
                studentId,
                sentenceId,
                currentUnitNo,
                nextReviewUnit,
                now
            });
        }

        /// <summary>
        /// 既習文の DATA_SPEAKING_STATUS を更新する（mastery_percent, graduated, last/next review 等）。
        /// </summary>
        public async Task UpdateSpeakingStatusAsync(
            int studentId,
            int sentenceId,
            int newCount,
            int newMasteryPercent,
            int lastReviewedUnit,
            int nextReviewUnit,
            bool graduated)
        {
            // Every listed column is replaced by the values the caller computed; nothing is
            // derived from the current row.
            string now = DateTime.Now.ToString("o");
            using var conn = new SqliteConnection(ConnectionString);
            const string sql = @"UPDATE DATA_SPEAKING_STATUS
SET count              = @newCount,
    mastery_percent    = @newMasteryPercent,
    graduated          = @graduated,
    last_reviewed_unit = @lastReviewedUnit,
    next_review_unit   = @nextReviewUnit,
    last_updated_at    = @now
WHERE student_id  = @studentId
  AND sentence_id = @sentenceId";

            // graduated is stored as 1 or 0; a sentence with no status row updates nothing, so
            // InsertSpeakingStatusAsync must have run for it first.
            await conn.ExecuteAsync(sql, new
            {
                studentId,
                sentenceId,
                newCount,
                newMasteryPercent,
                graduated = graduated ? 1 : 0,
                lastReviewedUnit,
                nextReviewUnit,
                now
            });
        }
    }
}
