/*
 * Reads and writes the local SQLite result tables for speaking, syntax and word study through
 * Dapper, along with the device-auth verification time and combined lists of recent results. Every
 * method opens its own SqliteConnection from ConnectionString and disposes it on return, so no
 * connection or transaction is shared between calls. Result rows carry an is_sent flag: the word
 * insert and both score updates set it to 0, GetPendingSpeakingResultsAsync lists speaking rows
 * still at 0, and MarkSpeakingResultSentAsync sets it to 1. Log rows hang off a result by
 * result_id, so a word result has to be inserted, yielding its id, before its logs are written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Dapper;
using Odyssey.WPF.Common.Models.Domain;
using Odyssey.WPF.Common.Models.Result;
using Odyssey.WPF.Common.Models.Session;
using Odyssey.WPF.Common.Models.Log;

namespace Odyssey.WPF.Common.Services.Database
{
    public partial class DataDatabaseService
    {
        /// <summary>
        /// Looks up the single speaking result for a student and unit and returns its final score,
        /// or null when no row matches.
        /// </summary>
        public async Task<int?> GetSpeakingResultScoreAsync(int studentId, int unitNo)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var row = await conn.QueryFirstOrDefaultAsync<SpeakingScoreDto>(
                @"SELECT score_final
                  FROM DATA_SPEAKING_RESULT
                  WHERE student_id = @studentId
                    AND unit_no    = @unitNo",
                new { studentId, unitNo });
            // The null-conditional gives null both when no row exists and when the mapped score is
            // null.
            return row?.ScoreFinal;
        }

        /// <summary>
        /// Returns null when the student has no speaking result for the unit; the id it returns is
        /// the key that UpdateSpeakingResultScoreAsync and the log queries take.
        /// </summary>
        public async Task<long?> GetSpeakingResultIdAsync(int studentId, int unitNo)
        {
            using var conn = new SqliteConnection(ConnectionString);
            return await conn.QueryFirstOrDefaultAsync<long?>(
                @"SELECT result_id
                  FROM DATA_SPEAKING_RESULT
                  WHERE student_id = @studentId
                    AND unit_no    = @unitNo",
                new { studentId, unitNo });
        }

        /// <summary>
        /// Sets only completed_at to the current local time. It leaves is_sent alone, so a row
        /// already marked sent is not queued again. When no row matches, nothing changes.
        /// </summary>
        public async Task TouchSpeakingResultCompletedAtAsync(int studentId, int unitNo)
        {
            var now = DateTime.Now.ToString("o");
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"UPDATE DATA_SPEAKING_RESULT
                  SET completed_at = @now
                  WHERE student_id = @studentId
                    AND unit_no    = @unitNo",
                new { studentId, unitNo, now });
        }

        /// <summary>
        /// Overwrites the step counts, final score and mastery count of one result by id. It also
        /// resets is_sent to 0 and sent_at to NULL, so the row shows up again in
        /// GetPendingSpeakingResultsAsync and is sent again with the new values. Because
        /// completed_at becomes now, the row moves to the end of the pending order.
        /// </summary>
        public async Task UpdateSpeakingResultScoreAsync(
            long resultId,
            int step1Count, int step2Count, int step3Total, int step3Correct,
            int scoreFinal, int masteryUpCount)
        {
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"UPDATE DATA_SPEAKING_RESULT
                  SET step1_count       = @step1Count,
                      step2_count       = @step2Count,
                      step3_total       = @step3Total,
                      step3_correct     = @step3Correct,
                      score_final       = @scoreFinal,
                      mastery_up_count  = @masteryUpCount,
                      is_sent           = 0,
                      sent_at           = NULL,
                      completed_at      = @now
                  WHERE result_id = @resultId",
                new { resultId, step1Count, step2Count, step3Total, step3Correct, scoreFinal, masteryUpCount, now = DateTime.Now.ToString("o") });
        }

        /// <summary>
        /// Lists every speaking result not yet marked sent, oldest completion first. In SQLite an
        /// ascending sort puts NULL first, so rows with no completed_at come out ahead of the
        /// others.
        /// </summary>
        public async Task<List<SpeakingResultPending>> GetPendingSpeakingResultsAsync()
        {
            using var conn = new SqliteConnection(ConnectionString);
            var rows = await conn.QueryAsync<SpeakingResultPending>(
                @"SELECT result_id, student_id, unit_no, level, is_test_mode,
                       step1_count, step2_count,
                       step3_total, step3_correct,
                       score_final, mastery_up_count,
                       started_at, completed_at
                FROM DATA_SPEAKING_RESULT
                WHERE is_sent = 0
                ORDER BY completed_at ASC");
            return rows.ToList();
        }

        /// <summary>
        /// Marks one result as sent and stamps sent_at. A row stays in the pending list until this
        /// is called for it.
        /// </summary>
        public async Task MarkSpeakingResultSentAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"UPDATE DATA_SPEAKING_RESULT
                SET is_sent = 1,
                    sent_at = @now
                WHERE result_id = @resultId",
                new { resultId, now = DateTime.Now.ToString("o") });
        }

        /// <summary>
        /// Returns the per-sentence speaking log of one result in insertion order (log_id
        /// ascending). The aliases map the snake_case columns onto the entry's properties.
        /// </summary>
        public async Task<List<SpeakingLogEntry>> GetSpeakingLogsByResultIdAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var rows = await conn.QueryAsync<SpeakingLogEntry>(
                @"SELECT sentence_id      AS SentenceId,
                       step             AS Step,
                       recognized_text  AS RecognizedText,
                       match_rate       AS MatchRate,
                       is_correct       AS IsCorrect,
                       mastery_before   AS MasteryBefore,
                       mastery_after    AS MasteryAfter,
                       answered_at      AS AnsweredAt
                FROM DATA_SPEAKING_LOG
                WHERE result_id = @resultId
                ORDER BY log_id ASC",
                new { resultId });
            return rows.ToList();
        }

        /// <summary>
        /// Returns the syntax log rows of one result in insertion order. Each row's LogId is the
        /// key that GetSyntaxLogChunksByLogIdAsync takes, so the chunks are fetched one log at a
        /// time, in two levels.
        /// </summary>
        public async Task<List<SyntaxLogSendItem>> GetSyntaxLogsByResultIdAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var rows = await conn.QueryAsync<SyntaxLogSendItem>(
                @"SELECT log_id        AS LogId,
                       student_id    AS StudentId,
                       sentence_id   AS SentenceId,
                       list_type     AS ListType,
                       step_type     AS StepType,
                       tag_code      AS TagCode,
                       is_correct    AS IsCorrect,
                       syntax_score  AS SyntaxScore,
                       kor_score     AS KorScore,
                       sentence_score AS SentenceScore,
                       answered_at   AS AnsweredAt
                FROM DATA_SYNTAX_LOG
                WHERE result_id = @resultId
                ORDER BY log_id ASC",
                new { resultId });
            return rows.ToList();
        }

        /// <summary>
        /// Returns the chunks of one syntax log ordered by chunk_idx, so they come back in sentence
        /// order even when they were inserted in a different order.
        /// </summary>
        public async Task<List<SyntaxLogChunkSendItem>> GetSyntaxLogChunksByLogIdAsync(long logId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var rows = await conn.QueryAsync<SyntaxLogChunkSendItem>(
                @"SELECT chunk_idx           AS ChunkIdx,
                       chunk_code           AS ChunkCode,
                       student_chunk_words  AS StudentChunkWords,
                       syntax_correct       AS SyntaxCorrect,
                       student_kor_input    AS StudentKorInput,
                       kor_correct          AS KorCorrect,
                       kor_score            AS KorScore,
                       grade_step           AS GradeStep,
                       answered_at          AS AnsweredAt
                FROM DATA_SYNTAX_LOG_CHUNK
                WHERE log_id = @logId
                ORDER BY chunk_idx ASC",
                new { logId });
            return rows.ToList();
        }

        /// <summary>
        /// Reads last_verified_at from the first row of DATA_DEVICE_AUTH. It returns null when the
        /// table is empty or the value is null or empty. A non-empty value that DateTime.Parse
        /// cannot read throws a FormatException.
        /// </summary>
        public async Task<DateTime?> GetLastVerifiedAtAsync()
        {
            using var conn = new SqliteConnection(ConnectionString);
            var result = await conn.QueryFirstOrDefaultAsync<string>(
                "SELECT last_verified_at FROM DATA_DEVICE_AUTH LIMIT 1");
            // The values are written by UpdateLastVerifiedAtAsync in round-trip "o" format with a
            // local offset, which DateTime.Parse reads back as local time.
            return string.IsNullOrEmpty(result) ? null : DateTime.Parse(result);
        }

        /// <summary>
        /// The UPDATE has no WHERE clause, so it stamps every row. When the table has no row,
        /// nothing is written and GetLastVerifiedAtAsync keeps returning null.
        /// </summary>
        public async Task UpdateLastVerifiedAtAsync()
        {
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"UPDATE DATA_DEVICE_AUTH
                  SET last_verified_at = @now",
                new { now = DateTime.Now.ToString("o") });
        }

        /// <summary>
        /// Finds today's most recent completed word result for one student, level and unit, and
        /// returns null when there is none. The unit is matched against unit_no through unitStart.
        /// For example, a result completed at 23:50 yesterday is not returned after midnight, even
        /// though it is the latest one.
        /// </summary>
        public async Task<WordResultPending?> GetTodayWordResultAsync(int studentId, int level, int unitStart)
        {
            using var conn = new SqliteConnection(ConnectionString);
            return await conn.QueryFirstOrDefaultAsync<WordResultPending>(
                @"SELECT result_id     AS ResultId,
                       student_id    AS StudentId,
                       level         AS Level,
                       unit_no       AS UnitNo,
                       total_count   AS TotalCount,
                       correct_count AS CorrectCount,
                       score_final   AS ScoreFinal,
                       score_first   AS ScoreFirst,
                       session_type  AS SessionType,
                       completed_at  AS CompletedAt,
                       inning        AS Inning
                FROM DATA_WORD_RESULT
                WHERE student_id   = @studentId
                  AND level        = @level
                  AND unit_no      = @unitStart
                  AND is_completed = 1
                  AND date(completed_at, 'localtime') = date('now', 'localtime')
                ORDER BY completed_at DESC
                LIMIT 1",
                new { studentId, level, unitStart });
        }

        /// <summary>
        /// Replaces the scores and correct count of an existing word result and resets is_sent and
        /// sent_at, so the row counts as unsent again. completed_at becomes now; total_count is
        /// left as it was.
        /// </summary>
        public async Task UpdateWordResultScoreAsync(long resultId, int newScoreFirst, int newScoreFinal, int newCorrectCount)
        {
            using var conn = new SqliteConnection(ConnectionString);
            await conn.ExecuteAsync(
                @"UPDATE DATA_WORD_RESULT
                  SET score_final   = @newScoreFinal,
                      score_first   = @newScoreFirst,
                      correct_count = @newCorrectCount,
                      is_sent       = 0,
                      sent_at       = NULL,
                      completed_at  = @now
                  WHERE result_id = @resultId",
                new { resultId, newScoreFirst, newScoreFinal, newCorrectCount, now = DateTime.Now.ToString("o") });
        }

        // result_id 반환용
        public async Task<long> InsertWordResultAndGetIdAsync(
            int studentId, WordSession session, WordUserLoc loc, int unitStart)
        {
            // Inserts one completed word result and returns the new row's id for
            // InsertWordLogsAsync. The level comes from loc.CurrentLevel, total_count from
            // session.NewWordCount and correct_count from session.FinalNewCorrectCount.
            using var conn = new SqliteConnection(ConnectionString);

            // The fixed is_completed = 1 makes the row visible to GetTodayWordResultAsync, which
            // filters on it. The fixed is_sent = 0 marks the row as not yet sent.
            await conn.ExecuteAsync(
                @"INSERT INTO DATA_WORD_RESULT (
                    student_id, level, unit_no,
                    total_count, correct_count, score_final, score_first,
                    session_type, completed_at, is_sent, is_completed
                ) VALUES (
                    @studentId, @level, @unitStart,
                    @totalCount, @correctCount, @scoreFinal, @scoreFirst,
                    @sessionType, @completedAt, 0, 1
                )",
                new
                {
                    studentId,
                    level = loc.CurrentLevel,
                    unitStart,
                    totalCount = session.NewWordCount,
                    correctCount = session.FinalNewCorrectCount,
                    scoreFinal = session.ScoreFinal,
                    scoreFirst = session.ScoreFirst,
                    sessionType = session.SessionType,
                    completedAt = DateTime.Now.ToString("o")
                });

            // The method returns last_insert_rowid() as the result_id of the row it just inserted.
            return await conn.ExecuteScalarAsync<long>("SELECT last_insert_rowid()");
        }

        // result_id 받아서 저장
        public async Task InsertWordLogsAsync(long resultId, int studentId, List<WordLogEntry> logs)
        {
            // The connection is opened explicitly because a transaction can only begin on an open
            // connection.
            using var conn = new SqliteConnection(ConnectionString);
            await conn.OpenAsync();
            using var transaction = await conn.BeginTransactionAsync();

            // All log rows are inserted in one transaction, so either all of them are saved or
            // none are. With an empty list, the method commits an empty transaction.
            try
            {
                foreach (var m in logs)
                {
                    // Each command is given the transaction. Microsoft.Data.Sqlite refuses to run
                    // a command without it while a transaction is pending on the connection.
                    await conn.ExecuteAsync(
                        @"INSERT INTO DATA_WORD_LOG (
                            result_id, student_id, word_id,
                            question_type, correct_answer, student_answer,
                            is_correct, score, is_new_word, exam_step, answered_at
                        ) VALUES (
                            @resultId, @studentId, @wordId,
                            @questionType, @correctAnswer, @studentAnswer,
                            @isCorrect, @score, @isNewWord, @examStep, @answeredAt
                        )",
                        new
                        {
                            resultId,
                            studentId,
                            wordId = m.WordId,
                            questionType = m.QuestionType,
                            correctAnswer = m.CorrectAnswer,
                            studentAnswer = m.StudentAnswer,
                            isCorrect = m.IsCorrect ? 1 : 0,
                            score = m.Score,
                            isNewWord = m.IsNewWord ? 1 : 0,
                            examStep = m.ExamStep,
                            answeredAt = DateTime.Now.ToString("o")
                        },
                        transaction: transaction);
                }
                await transaction.CommitAsync();
            }
            catch
            {
                // Any failing insert undoes the rows already inserted, and the exception is then
                // rethrown to the caller.
                await transaction.RollbackAsync();
                throw;
            }
        }

        /// <summary>
        /// Returns the word log of one result in insertion order.
        /// </summary>
        public async Task<List<WordLogEntry>> GetWordLogsByResultIdAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var results = await conn.QueryAsync<WordLogEntry>(
                @"SELECT log_id, result_id, student_id, word_id,
                        question_type, correct_answer, student_answer,
                        is_correct, score, is_new_word, exam_step, answered_at
                FROM DATA_WORD_LOG
                WHERE result_id = @resultId
                ORDER BY log_id ASC",
                new { resultId });
            return results.ToList();
        }

        /// <summary>
        /// Returns the current DATA_WORD_STATUS rows of the result's student, one for each distinct
        /// word logged under that result. These are today's mastery values, not the ones the words
        /// had when the result was saved. An unknown resultId makes the student subquery null, so
        /// no rows come back.
        /// </summary>
        public async Task<List<WordStatus>> GetWordStatusesByResultIdAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var results = await conn.QueryAsync<WordStatus>(
                @"SELECT s.status_id, s.student_id, s.word_id, s.mastery_level, s.next_review_date,
                       s.wrong_count, s.correct_streak, s.first_seen_date, s.last_seen_date,
                       s.total_exposed_count, s.in_error_pool, s.error_weight,
                       s.test_mastery, s.final_exposed
                FROM DATA_WORD_STATUS s
                WHERE s.student_id = (SELECT student_id FROM DATA_WORD_RESULT WHERE result_id = @resultId)
                  AND s.word_id IN (
                      SELECT DISTINCT word_id FROM DATA_WORD_LOG WHERE result_id = @resultId
                  )",
                new { resultId });
            return results.ToList();
        }

        /// <summary>
        /// Returns a student's word results newest first, at most limit rows (20 by default).
        /// </summary>
        public async Task<List<WordResultSummary>> GetRecentWordResultsAsync(int studentId, int limit = 20)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var results = await conn.QueryAsync<WordResultSummary>(
                @"SELECT result_id, level, unit_no, total_count, correct_count,
                       score_final, score_first, session_type, completed_at, inning
                FROM DATA_WORD_RESULT
                WHERE student_id = @studentId
                ORDER BY completed_at DESC
                LIMIT @limit",
                new { studentId, limit });
            return results.ToList();
        }

        /// <summary>
        /// Merges word, grammar and syntax results from all students into one list, newest first,
        /// cut to limit rows. Each of the three queries loads its whole table, and sorting and the
        /// cut happen in memory. For example, with 30 word, 40 grammar and 10 syntax rows and limit
        /// 50, all 80 rows are read and 50 are returned.
        /// </summary>
        public async Task<List<LiveResultItem>> GetAllRecentResultsAsync(int limit = 50)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var words = await conn.QueryAsync<LiveResultItem>(
                @"SELECT r.result_id      AS ResultId,
                       r.student_id    AS StudentId,
                       s.name          AS StudentName,
                       'WORD'          AS Module,
                       r.level         AS Level,
                       r.unit_no       AS UnitNo,
                       r.score_first   AS ScoreFirst,
                       r.score_final   AS ScoreFinal,
                       r.total_count   AS TotalCount,
                       r.correct_count AS CorrectCount,
                       r.session_type  AS SessionType,
                       r.completed_at  AS CompletedAt
                FROM DATA_WORD_RESULT r
                LEFT JOIN DATA_STUDENT_INFO s ON r.student_id = s.student_id");
            var grammars = await conn.QueryAsync<LiveResultItem>(
                @"SELECT r.result_id      AS ResultId,
                       r.student_id    AS StudentId,
                       s.name          AS StudentName,
                       'GRAMMAR'       AS Module,
                       1               AS Level,
                       r.unit_no       AS UnitNo,
                       r.score_first   AS ScoreFirst,
                       r.score_final   AS ScoreFinal,
                       r.total_count   AS TotalCount,
                       r.correct_count AS CorrectCount,
                       ''              AS SessionType,
                       r.completed_at  AS CompletedAt
                FROM DATA_GRAMMAR_RESULT r
                LEFT JOIN DATA_STUDENT_INFO s ON r.student_id = s.student_id");
            var syntax = await conn.QueryAsync<LiveResultItem>(
                @"SELECT r.result_id      AS ResultId,
                       r.student_id    AS StudentId,
                       s.name          AS StudentName,
                       'SYNTAX'        AS Module,
                       1               AS Level,
                       r.unit_no       AS UnitNo,
                       r.score_first   AS ScoreFirst,
                       r.score_final   AS ScoreFinal,
                       r.total_count   AS TotalCount,
                       r.correct_count AS CorrectCount,
                       ''              AS SessionType,
                       r.completed_at  AS CompletedAt
                FROM DATA_SYNTAX_RESULT r
                LEFT JOIN DATA_STUDENT_INFO s ON r.student_id = s.student_id");
            return words.Concat(grammars).Concat(syntax).OrderByDescending(x => x.CompletedAt).Take(limit).ToList();
        }

        /// <summary>
        /// Returns all DATA_USER_LOC rows of a student, sorted by module name.
        /// </summary>
        public async Task<List<UserLocSummary>> GetAllUserLocsAsync(int studentId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var results = await conn.QueryAsync<UserLocSummary>(
                @"SELECT loc_id, module_name, current_level, current_word_no,
                       current_unit_id, study_phase, prep_start_date, updated_at,
                       last_studied_date, pace, is_study, schedule_days, is_homework
                FROM DATA_USER_LOC
                WHERE student_id = @studentId
                ORDER BY module_name ASC",
                new { studentId });
            return results.ToList();
        }

        /// <summary>
        /// Returns the word results of all students completed on today's local date, newest first,
        /// each with the student's name or null when the student has no info row.
        /// </summary>
        public async Task<List<WordResultSummary>> GetTodayWordResultsAsync()
        {
            using var conn = new SqliteConnection(ConnectionString);
            var results = await conn.QueryAsync<WordResultSummary>(
                @"SELECT r.result_id, r.student_id, r.level, r.unit_no,
                       r.total_count, r.correct_count, r.score_final, r.score_first,
                       r.session_type, r.completed_at, r.inning,
                       s.name AS student_name
                FROM DATA_WORD_RESULT r
                LEFT JOIN DATA_STUDENT_INFO s ON r.student_id = s.student_id
                WHERE date(r.completed_at, 'localtime') = date('now', 'localtime')
                ORDER BY r.completed_at DESC");
            return results.ToList();
        }
    }
}
