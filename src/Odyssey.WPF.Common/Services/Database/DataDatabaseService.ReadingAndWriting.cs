/*
 * Stores and reads per-student study data for a reading module and a writing module in a local
 * SQLite database through Dapper, with each method opening its own connection from
 * ConnectionString and disposing it when it returns. Reading data is read outward as a hierarchy:
 * completed, unsent results, then their logs by result_id, then each log's chunks by log_id, and a
 * result is flagged sent afterwards. Writing data lives in one DATA_WRITING_RESULT row per student
 * and unit, which step, test and speaking methods create or update, alongside sentence and
 * speaking logs keyed by result_id. Both modules keep a position row in DATA_USER_LOC, told apart
 * by module_name.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Models.Log;
using Odyssey.WPF.Common.Models.Result;

namespace Odyssey.WPF.Common.Services.Database
{
    public partial class DataDatabaseService
    {
        /// <summary>
        /// Returns reading results that are completed but not yet sent, oldest completion first, so
        /// they can be dispatched in the order they were finished; an empty list means nothing is
        /// waiting.
        /// </summary>
        public async Task<List<ReadingResultPending>> GetPendingReadingResultsAsync()
        {
            // Dapper opens the closed connection for the call and closes it afterwards, so no
            // explicit OpenAsync is needed here or in the other single-statement methods.
            using var conn = new SqliteConnection(ConnectionString);

            var rows = await conn.QueryAsync<ReadingResultPending>(@"
SELECT result_id     AS ResultId,
       student_id    AS StudentId,
       course_id     AS CourseId,
       unit_no       AS UnitNo,
       step1_score   AS Step1Score,
       step2_passed  AS Step2Passed,
       step3_score   AS Step3Score,
       step4_score   AS Step4Score,
       step5_score   AS Step5Score,
       step6_score   AS Step6Score,
       score_final   AS ScoreFinal,
       completed_at  AS CompletedAt
FROM DATA_READING_RESULT
WHERE is_completed = 1
  AND is_sent      = 0
ORDER BY completed_at ASC");

            return rows.ToList();
        }

        /// <summary>
        /// Setting is_sent to 1 removes the row from the next GetPendingReadingResultsAsync call;
        /// an unknown resultId updates nothing and raises no error.
        /// </summary>
        public async Task MarkReadingResultSentAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);

            // The timestamp is stored as ISO 8601 round-trip text ("o" format) of local time with
            // its UTC offset, the same form used for every timestamp this class writes.
            await conn.ExecuteAsync(@"
UPDATE DATA_READING_RESULT
SET is_sent = 1,
    sent_at = @now
WHERE result_id = @resultId", new { resultId, now = DateTime.Now.ToString("o") });
        }

        /// <summary>
        /// Loads every answer log of one reading result in insertion order;
        /// GetReadingLogChunksByLogIdAsync takes a LogId from this list to fetch that log's chunks.
        /// </summary>
        public async Task<List<ReadingLogSendItem>> GetReadingLogsByResultIdAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);

            var rows = await conn.QueryAsync<ReadingLogSendItem>(@"
SELECT log_id        AS LogId,
       student_id    AS StudentId,
       step_type     AS StepType,
       item_id       AS ItemId,
       student_input AS StudentInput,
       is_correct    AS IsCorrect,
       score         AS Score,
       answered_at   AS AnsweredAt
FROM DATA_READING_LOG
WHERE result_id = @resultId
ORDER BY log_id ASC", new { resultId });

            return rows.ToList();
        }

        /// <summary>
        /// Reads the student's reading position, creating a default position row when none exists,
        /// so callers always get a usable tuple.
        /// </summary>
        public async Task<(int currentUnitId, int currentStep, int currentWordNo)> GetReadingProgressAsync(int studentId)
        {
            using var conn = new SqliteConnection(ConnectionString);

            var dto = await conn.QueryFirstOrDefaultAsync<ReadingProgressDto>(@"
SELECT current_unit_id, current_step, current_word_no
FROM DATA_USER_LOC
WHERE student_id = @studentId
  AND module_name = 'READING'", new { studentId });

            // No READING row for this student: create one at level 1, unit 1, step 0 and hand back
            // the same values, with word number 0.
            if (dto == null)
            {
                // OR IGNORE turns the insert into a no-op instead of an error when it would
                // violate a table constraint, so the method does not fail when the row already
                // exists.
                await conn.ExecuteAsync(@"
INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, current_step)
VALUES
    (@studentId, 'READING', 1, 1, 0)", new { studentId });
                return (1, 0, 0);
            }
            return (dto.CurrentUnitId, dto.CurrentStep, dto.CurrentWordNo);
        }

        /// <summary>
        /// Overwrites the reading position and stamps updated_at; it only updates, so nothing
        /// changes if GetReadingProgressAsync has not yet created the row.
        /// </summary>
        public async Task UpdateReadingProgressAsync(int studentId, int currentUnitId, int currentStep, int currentWordNo)
        {
            using var conn = new SqliteConnection(ConnectionString);

            await conn.ExecuteAsync(@"
UPDATE DATA_USER_LOC
SET current_unit_id = @currentUnitId,
    current_step    = @currentStep,
    current_word_no = @currentWordNo,
    updated_at      = @now
WHERE student_id  = @studentId
  AND module_name = 'READING'", new
            {
                studentId,
                currentUnitId,
                currentStep,
                currentWordNo,
                now = DateTime.Now.ToString("o")
            });
        }

        /// <summary>
        /// Returns the chunk-level answers of one reading log ordered by chunk_idx, empty when the
        /// log has no chunks.
        /// </summary>
        public async Task<List<ReadingLogChunkSendItem>> GetReadingLogChunksByLogIdAsync(long logId)
        {
            using var conn = new SqliteConnection(ConnectionString);

            var rows = await conn.QueryAsync<ReadingLogChunkSendItem>(@"
SELECT chunk_idx            AS ChunkIdx,
       chunk_code            AS ChunkCode,
       student_chunk_words   AS StudentChunkWords,
       syntax_correct        AS SyntaxCorrect,
       student_kor_input     AS StudentKorInput,
       kor_correct           AS KorCorrect,
       kor_score             AS KorScore,
       grade_step            AS GradeStep,
       answered_at           AS AnsweredAt
FROM DATA_READING_LOG_CHUNK
WHERE log_id = @logId
ORDER BY chunk_idx ASC", new { logId });

            return rows.ToList();
        }

        /// <summary>
        /// Returns only the writing unit, creating the WRITING row with unit 1 and step 1 when it
        /// is missing and returning 1.
        /// </summary>
        public async Task<int> GetWritingCurrentUnitIdAsync(int studentId)
        {
            using var conn = new SqliteConnection(ConnectionString);

            // Querying as int? lets a missing row come back as null rather than 0; a row whose
            // current_unit_id is NULL also yields null, the insert is then ignored and 1 is
            // returned.
            var unitId = await conn.QueryFirstOrDefaultAsync<int?>(@"
SELECT current_unit_id
FROM DATA_USER_LOC
WHERE student_id = @studentId
  AND module_name = 'WRITING'", new { studentId });

            if (unitId.HasValue) return unitId.Value;

            await conn.ExecuteAsync(@"
INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, current_step)
VALUES
    (@studentId, 'WRITING', 1, 1, 1)", new { studentId });
            return 1;
        }

        /// <summary>
        /// Writing counterpart of GetReadingProgressAsync; the default differs in that the step
        /// starts at 1, so a new student gets (1, 1, 0) rather than (1, 0, 0).
        /// </summary>
        public async Task<(int currentUnitId, int currentStep, int currentWordNo)> GetWritingProgressAsync(int studentId)
        {
            using var conn = new SqliteConnection(ConnectionString);

            var dto = await conn.QueryFirstOrDefaultAsync<WritingProgressDto>(@"
SELECT current_unit_id, current_step, current_word_no
FROM DATA_USER_LOC
WHERE student_id = @studentId
  AND module_name = 'WRITING'", new { studentId });

            if (dto == null)
            {
                await conn.ExecuteAsync(@"
INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, current_step)
VALUES
    (@studentId, 'WRITING', 1, 1, 1)", new { studentId });
                return (1, 1, 0);
            }
            return (dto.CurrentUnitId, dto.CurrentStep, dto.CurrentWordNo);
        }

        /// <summary>
        /// Overwrites the writing position and stamps updated_at; it only updates an existing
        /// WRITING row.
        /// </summary>
        public async Task UpdateWritingProgressAsync(int studentId, int currentUnitId, int currentStep, int currentWordNo)
        {
            using var conn = new SqliteConnection(ConnectionString);

            await conn.ExecuteAsync(@"
UPDATE DATA_USER_LOC
SET current_unit_id = @currentUnitId,
    current_step    = @currentStep,
    current_word_no = @currentWordNo,
    updated_at      = @now
WHERE student_id  = @studentId
  AND module_name = 'WRITING'", new
            {
                studentId,
                currentUnitId,
                currentStep,
                currentWordNo,
                now = DateTime.Now.ToString("o")
            });
        }

        /// <summary>
        /// Marks one of the three writing steps as passed for a student and unit, creating the
        /// result row on first use.
        /// </summary>
        public async Task UpsertWritingStepPassedAsync(
            int studentId, int courseId, int unitNo, int stepNo)
        {
            // The range check limits the built column name to step1_passed, step2_passed or
            // step3_passed, so no other text can reach the SQL string.
            if (stepNo < 1 || stepNo > 3)
                throw new ArgumentOutOfRangeException(nameof(stepNo), "stepNo must be 1, 2, or 3");

            // SQLite에서 SQL identifier는 파라미터 바인딩이 불가능 → 컬럼명만 문자열로 조립
            string colName = $"step{stepNo}_passed";
            // Example: stepNo 2 makes colName "step2_passed"; the first call inserts the row with
            // that flag 1 and started_at now, and later calls only set the flag.
            var now = DateTime.Now.ToString("o");

            // ON CONFLICT(student_id, unit_no) needs a unique index or key on those two columns;
            // the update branch leaves started_at and the other step flags as they were.
            string sql = $@"INSERT INTO DATA_WRITING_RESULT (
    student_id, unit_no,
    {colName}, started_at
) VALUES (
    @studentId, @unitNo,
    1, @now
)
ON CONFLICT(student_id, unit_no) DO UPDATE SET
    {colName} = 1";

            using var conn = new SqliteConnection(ConnectionString);

            await conn.ExecuteAsync(sql, new { studentId, unitNo, now });
        }

        /// <summary>
        /// Creates an empty writing result row for the student and unit if none exists, leaving an
        /// existing row, including its started_at, untouched.
        /// </summary>
        public async Task EnsureWritingResultExistsAsync(
            int studentId, int unitNo)
        {
            var now = DateTime.Now.ToString("o");

            using var conn = new SqliteConnection(ConnectionString);

            await conn.ExecuteAsync(@"INSERT INTO DATA_WRITING_RESULT (student_id, unit_no, started_at)
VALUES (@studentId, @unitNo, @now)
ON CONFLICT(student_id, unit_no) DO NOTHING", new { studentId, unitNo, now });
        }

        /// <summary>
        /// Removes all writing sentence logs of a result; rows in DATA_WRITING_LOG_SPEAKING are not
        /// touched.
        /// </summary>
        public async Task DeleteWritingLogsByResultIdAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);

            await conn.ExecuteAsync(
                "DELETE FROM DATA_WRITING_LOG WHERE result_id = @resultId",
                new { resultId });
        }

        /// <summary>
        /// Returns null when the student has no result row for the unit, so callers can tell a
        /// missing row from an id.
        /// </summary>
        public async Task<long?> GetWritingResultIdAsync(int studentId, int unitNo)
        {
            using var conn = new SqliteConnection(ConnectionString);

            return await conn.QueryFirstOrDefaultAsync<long?>(@"
SELECT result_id
FROM DATA_WRITING_RESULT
WHERE student_id = @studentId
  AND unit_no    = @unitNo", new { studentId, unitNo });
        }

        /// <summary>
        /// Adds one graded sentence answer to a writing result with exam_step fixed at 1; isCorrect
        /// is passed as an int, for example 1 or 0, and stored as given.
        /// </summary>
        public async Task InsertWritingLogAsync(
            long resultId,
            int studentId,
            int sentenceId,
            int isCorrect,
            int score,
            string gradingSource,
            string studentAnswer)
        {
            var now = DateTime.Now.ToString("o");

            using var conn = new SqliteConnection(ConnectionString);

            await conn.ExecuteAsync(@"
INSERT INTO DATA_WRITING_LOG (
    result_id, student_id, sentence_id,
    exam_step, is_correct, score, grading_source,
    student_answer, answered_at
) VALUES (
    @resultId, @studentId, @sentenceId,
    1, @isCorrect, @score, @gradingSource,
    @studentAnswer, @now
)", new
            {
                resultId,
                studentId,
                sentenceId,
                isCorrect,
                score,
                gradingSource,
                studentAnswer,
                now
            });
        }

        // 지필테스트 점수 갱신
        public async Task UpdateWritingTestScoreAsync(
            int studentId, int unitNo,
            int writeScoreFirst, int writeTotalCount, int writeCorrectCount)
        {
            // Records the written test outcome; the first and final scores both take
            // writeScoreFirst, and completed_at is stamped now.
            var now = DateTime.Now.ToString("o");

            using var conn = new SqliteConnection(ConnectionString);

            // Only updates, so it changes nothing unless UpsertWritingStepPassedAsync or
            // EnsureWritingResultExistsAsync has already created the row for this student and
            // unit.
            await conn.ExecuteAsync(@"
UPDATE DATA_WRITING_RESULT
SET write_score_first   = @writeScoreFirst,
    write_score_final   = @writeScoreFirst,
    write_total_count   = @writeTotalCount,
    write_correct_count = @writeCorrectCount,
    completed_at        = @now
WHERE student_id = @studentId
  AND unit_no    = @unitNo", new
            {
                studentId,
                unitNo,
                writeScoreFirst,
                writeTotalCount,
                writeCorrectCount,
                now
            });
        }

        /// <summary>
        /// Reads back every sentence log of a writing result in insertion order, including the
        /// grading source and the raw student answer.
        /// </summary>
        public async Task<List<WritingLogEntry>> GetWritingLogsByResultIdAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);

            var rows = await conn.QueryAsync<WritingLogEntry>(@"
SELECT log_id          AS LogId,
       result_id       AS ResultId,
       student_id      AS StudentId,
       sentence_id     AS SentenceId,
       exam_step       AS ExamStep,
       is_correct      AS IsCorrect,
       score           AS Score,
       grading_source  AS GradingSource,
       student_answer  AS StudentAnswer,
       answered_at     AS AnsweredAt
FROM DATA_WRITING_LOG
WHERE result_id = @resultId
ORDER BY log_id ASC", new { resultId });

            return rows.ToList();
        }

        /// <summary>
        /// Loads a full writing result row by id, or null when the id is unknown.
        /// </summary>
        public async Task<WritingResultRow?> GetWritingResultByIdAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);

            return await conn.QueryFirstOrDefaultAsync<WritingResultRow>(@"
SELECT result_id            AS ResultId,
       student_id           AS StudentId,
       unit_no              AS UnitNo,
       step1_passed         AS Step1Passed,
       step2_passed         AS Step2Passed,
       step3_passed         AS Step3Passed,
       write_score_first    AS WriteScoreFirst,
       write_score_final    AS WriteScoreFinal,
       write_total_count    AS WriteTotalCount,
       write_correct_count  AS WriteCorrectCount,
       started_at           AS StartedAt,
       completed_at         AS CompletedAt,
       is_sent              AS IsSent,
       sent_at              AS SentAt
FROM DATA_WRITING_RESULT
WHERE result_id = @resultId", new { resultId });
        }

        /// <summary>
        /// Saves a whole batch of speaking answers as one unit: either every row is stored or none
        /// is.
        /// </summary>
        public async Task InsertWritingLogSpeakingAsync(
            long resultId,
            int studentId,
            List<WritingPatternSpeakingResult> results)
        {
            var now = DateTime.Now.ToString("o");

            // The connection is opened explicitly because a transaction can only begin on an open
            // connection.
            using var conn = new SqliteConnection(ConnectionString);
            
            // 트랜잭션 시작
            await conn.OpenAsync();
            using var transaction = await conn.BeginTransactionAsync();
            
            try
            {
                // Rows are inserted in ascending Index order, so log_id order follows the order of
                // the questions; an empty list commits with no rows.
                foreach (var result in results.OrderBy(r => r.Index))
                {
                    // A correct answer scores 100 and a wrong one 0; match_rate is always written
                    // as NULL and exam_step as 1.
                    await conn.ExecuteAsync(@"INSERT INTO DATA_WRITING_LOG_SPEAKING (
    result_id, student_id, sentence_id,
    exam_step, is_correct, score,
    recognized_text, match_rate, answered_at
) VALUES (
    @resultId, @studentId, @sentenceId,
    1, @isCorrect, @score,
    @recognizedText, @matchRate, @now
)",
                        new
                        {
                            resultId,
                            studentId,
                            sentenceId      = result.PatternId,
                            isCorrect       = result.IsCorrect ? 1 : 0,
                            score           = result.IsCorrect ? 100 : 0,
                            recognizedText  = result.RecognizedText,
                            matchRate       = (int?)null,
                            now
                        },
                        transaction: transaction);
                }
                
                // 모든 저장 성공 시에만 커밋
                await transaction.CommitAsync();
            }
            catch
            {
                // 실패 시 롤백
                await transaction.RollbackAsync();
                // After rolling back, the original exception is rethrown so the caller still sees
                // the failure.
                throw;
            }
        }

        // SP 점수 갱신
        public async Task UpdateWritingSpeakScoreAsync(
            int studentId, int unitNo,
            int speakScoreFirst, int speakTotalCount, int speakCorrectCount)
        {
            // Speaking counterpart of UpdateWritingTestScoreAsync: first and final speaking scores
            // both take speakScoreFirst, and completed_at moves to now, overwriting the time set
            // by the written test.
            var now = DateTime.Now.ToString("o");

            using var conn = new SqliteConnection(ConnectionString);

            await conn.ExecuteAsync(@"
                    UPDATE DATA_WRITING_RESULT
                    SET speak_score_first   = @speakScoreFirst,
                        speak_score_final   = @speakScoreFirst,
                        speak_total_count   = @speakTotalCount,
                        speak_correct_count = @speakCorrectCount,
                        completed_at        = @now
                    WHERE student_id = @studentId
                        AND unit_no    = @unitNo",
                new
                {
                    studentId, unitNo,
                    speakScoreFirst, speakTotalCount, speakCorrectCount,
                    now
                });
        }
        
        // 오늘 결과 조회
        public async Task<WritingResultPending?> GetTodayWritingResultAsync(int studentId, int unitNo)
        {
            // Returns the unit's result only if its completed_at falls on today's local date,
            // otherwise null.
            using var conn = new SqliteConnection(ConnectionString);

            // completed_at is converted to local time before taking the date, so the comparison is
            // by calendar day in local time; with a row completed yesterday the date check fails
            // and null comes back.
            return await conn.QueryFirstOrDefaultAsync<WritingResultPending>(@"
        SELECT result_id            AS ResultId,
               student_id           AS StudentId,
               unit_no              AS UnitNo,
               write_score_first    AS WriteScoreFirst,
               write_score_final    AS WriteScoreFinal,
               write_total_count    AS WriteTotalCount,
               write_correct_count  AS WriteCorrectCount,
               started_at           AS StartedAt,
               completed_at         AS CompletedAt
        FROM DATA_WRITING_RESULT
        WHERE student_id = @studentId
          AND unit_no    = @unitNo
          AND date(completed_at, 'localtime') = date('now', 'localtime')
        ORDER BY completed_at DESC
        LIMIT 1", new { studentId, unitNo });
        }
        
        // 완료 상태 체크
        public async Task<bool> IsWritingUnitCompletedTodayAsync(int studentId, int unitNo)
        {
            // A unit counts as done today only when both final scores are set and completed_at is
            // today in local time.
            using var conn = new SqliteConnection(ConnectionString);

            // Example: a written score saved today with no speaking score gives count 0 and false;
            // once UpdateWritingSpeakScoreAsync runs, both scores are set, completed_at is today,
            // and the result is true.
            var count = await conn.QueryFirstOrDefaultAsync<int>(@"
        SELECT COUNT(*)
        FROM DATA_WRITING_RESULT
        WHERE student_id = @studentId
          AND unit_no    = @unitNo
          AND write_score_final IS NOT NULL
          AND speak_score_final IS NOT NULL
          AND date(completed_at, 'localtime') = date('now', 'localtime')",
                new { studentId, unitNo });

            return count > 0;
        }
        
        // Writing 점수만 조회
        public async Task<(int? writeScore, int? speakScore)> GetWritingResultScoresAsync(
            int studentId, int unitNo)
        {
            // Unlike the today checks, this read has no date filter and returns the stored final
            // scores whenever they were set.
            using var conn = new SqliteConnection(ConnectionString);

            var result = await conn.QueryFirstOrDefaultAsync<WritingScoresDto>(@"
                SELECT write_score_final, speak_score_final
                FROM DATA_WRITING_RESULT
                WHERE student_id = @studentId
                  AND unit_no    = @unitNo",
                new { studentId, unitNo });

            // No row yields (null, null); a row whose scores are NULL gives nulls from the DTO for
            // those fields as well.
            if (result == null)
                return (null, null);

            return (result.WriteScoreFinal, result.SpeakScoreFinal);
        }
        
        /// <summary>
        /// Moves completed_at to now without changing any score, which puts an existing result
        /// inside the today checks above.
        /// </summary>
        public async Task TouchWritingResultCompletedAtAsync(int studentId, int unitNo)
        {
            var now = DateTime.Now.ToString("o");

            using var conn = new SqliteConnection(ConnectionString);

            await conn.ExecuteAsync(@"
                    UPDATE DATA_WRITING_RESULT
                    SET completed_at = @now
                    WHERE student_id = @studentId
                      AND unit_no    = @unitNo",
                new { studentId, unitNo, now });
        }
        
        /// <summary>
        /// Rewrites the written scores of a result found by id, without touching write_total_count.
        /// </summary>
        public async Task UpdateWritingResultScoreAsync(
            long resultId, int writeScoreFirst, int writeScoreFinal, int writeCorrectCount)
        {
            using var conn = new SqliteConnection(ConnectionString);

            // is_sent is reset to 0 and sent_at cleared so the rescored row reads as unsent again,
            // and completed_at is refreshed to now.
            await conn.ExecuteAsync(@"
                UPDATE DATA_WRITING_RESULT
                SET write_score_first   = @writeScoreFirst,
                    write_score_final   = @writeScoreFinal,
                    write_correct_count = @writeCorrectCount,
                    is_sent             = 0,
                    sent_at             = NULL,
                    completed_at        = @now
                WHERE result_id = @resultId",
                new
                {
                    resultId,
                    writeScoreFirst,
                    writeScoreFinal,
                    writeCorrectCount,
                    now = DateTime.Now.ToString("o")
                });
        }
    }
}
