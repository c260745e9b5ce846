/*
 * Persists the reading module's per-session results: it finds or creates the student's READING
 * position in DATA_USER_LOC, reads academy identifiers, and tracks one DATA_READING_RESULT row per
 * session. A session calls InsertReadingResultStartedAsync first to get a resultId, then the step
 * Update methods as each step finishes, then MarkReadingResultCompletedAsync to compute the final
 * score. InsertReadingLogsAsync writes the answers gathered for that resultId, each with its chunk
 * rows, in one transaction. Each method opens its own SqliteConnection, so the database rows are
 * the only state the methods share.
 */
using Microsoft.Data.Sqlite;
using Dapper;
using Odyssey.WPF.Common.Models.Result;
using Odyssey.WPF.Common.Models.Log;

namespace Odyssey.WPF.Common.Services.Database;

public partial class DataDatabaseService
{
    // =========================================================================
    // DATA_READING_RESULT
    // =========================================================================

    public async Task<int> GetReadingCurrentUnitIdAsync(int studentId)
    {
        // Dapper opens the closed connection for each command, and the using declaration disposes
        // it when the method returns.
        using var conn = new SqliteConnection(ConnectionString);
        // Reading int? lets a missing row come back as null rather than 0; a row whose
        // current_unit_id is NULL also comes back as null.
        var unitId = await conn.QueryFirstOrDefaultAsync<int?>(
            "SELECT current_unit_id FROM DATA_USER_LOC WHERE student_id = @studentId AND module_name = 'READING'",
            new { studentId });
        if (unitId.HasValue) return unitId.Value;
        // The new READING row starts at level 1, unit 1. If the insert hits a constraint conflict,
        // OR IGNORE skips it without error and the method still returns 1.
        await conn.ExecuteAsync(
            "INSERT OR IGNORE INTO DATA_USER_LOC (student_id, module_name, current_level, current_unit_id) VALUES (@studentId, 'READING', 1, 1)",
            new { studentId });
        // Returns the unit the insert just wrote instead of querying the row again.
        return 1;
    }

    // ─── academy_id 조회 ──────────────────────────────────────────────────────

    /// <summary>
    /// DATA_ACADEMY_INFO에서 academy_id를 조회한다.
    /// </summary>
    public async Task<int> GetAcademyIdAsync()
    {
        using var conn = new SqliteConnection(ConnectionString);
        // Takes whichever row SQLite returns first. If the table has no row, Dapper converts the
        // empty scalar to default(int), so the result is 0.
        return await conn.ExecuteScalarAsync<int>("SELECT academy_id FROM DATA_ACADEMY_INFO LIMIT 1");
    }

    public async Task<string> GetAcademyCodeAsync()
    {
        using var conn = new SqliteConnection(ConnectionString);
        // A missing row or a NULL code both come back as an empty string, so callers never receive
        // null.
        return await conn.QueryFirstOrDefaultAsync<string>(
            "SELECT academy_code FROM DATA_DEVICE_AUTH LIMIT 1") ?? string.Empty;
    }

    /// <summary>
    /// 세션 시작 시 result 레코드를 미완료 상태로 생성하고 생성된 resultId를 반환한다.
    /// 이후 각 Step 완료 시 Update* 메서드로 점수를 갱신한다.
    /// </summary>
    public async Task<long> InsertReadingResultStartedAsync(int studentId, int academyId,
        int courseId, int unitNo)
    {
        // The "o" round-trip format stores local time as ISO 8601 text with its offset. Because
        // the same value goes into started_at and created_at, both columns match exactly.
        var now = DateTime.Now.ToString("o");
        using var conn = new SqliteConnection(ConnectionString);
        // The row begins with is_completed = 0 and no step columns set. The completion update
        // later treats those unset scores as 0.
        await conn.ExecuteAsync("""
            INSERT INTO DATA_READING_RESULT (
                student_id, academy_id, course_id, unit_no,
                started_at, is_completed, created_at
            ) VALUES (
                @studentId, @academyId, @courseId, @unitNo,
                @now, 0, @now
            )
            """, new { studentId, academyId, courseId, unitNo, now });

        // last_insert_rowid reports the rowid of the most recent insert made through this
        // connection. It is returned as the resultId that the step Update methods and
        // MarkReadingResultCompletedAsync take.
        return await conn.ExecuteScalarAsync<long>("SELECT last_insert_rowid()");
    }

    /// <summary>Step 1 점수를 갱신한다.</summary>
    public async Task UpdateReadingStep1ScoreAsync(long resultId, int score)
    {
        using var conn = new SqliteConnection(ConnectionString);
        // When no row has this resultId, the update changes nothing and raises no error, because
        // the affected-row count is not checked.
        await conn.ExecuteAsync("""
            UPDATE DATA_READING_RESULT
            SET step1_score = @score
            WHERE result_id = @resultId
            """, new { resultId, score });
    }

    /// <summary>Step 2 통과 여부를 갱신한다.</summary>
    public async Task UpdateReadingStep2PassedAsync(long resultId)
    {
        using var conn = new SqliteConnection(ConnectionString);
        // Step 2 records only a pass flag and no score, and this method can set it to 1 but never
        // clear it. It is also left out of score_final.
        await conn.ExecuteAsync("""
            UPDATE DATA_READING_RESULT
            SET step2_passed = 1
            WHERE result_id = @resultId
            """, new { resultId });
    }

    /// <summary>Step 3 점수를 갱신한다.</summary>
    public async Task UpdateReadingStep3ScoreAsync(long resultId, int score)
    {
        using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            UPDATE DATA_READING_RESULT
            SET step3_score = @score
            WHERE result_id = @resultId
            """, new { resultId, score });
    }

    /// <summary>Step 4 점수를 갱신한다.</summary>
    public async Task UpdateReadingStep4ScoreAsync(long resultId, int score)
    {
        using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            UPDATE DATA_READING_RESULT
            SET step4_score = @score
            WHERE result_id = @resultId
            """, new { resultId, score });
    }

    /// <summary>Step 5 점수를 갱신한다.</summary>
    public async Task UpdateReadingStep5ScoreAsync(long resultId, int score)
    {
        using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            UPDATE DATA_READING_RESULT
            SET step5_score = @score
            WHERE result_id = @resultId
            """, new { resultId, score });
    }

    /// <summary>Step 6 점수를 갱신한다.</summary>
    public async Task UpdateReadingStep6ScoreAsync(long resultId, int score)
    {
        using var conn = new SqliteConnection(ConnectionString);
        // Calling any step update again overwrites that step's earlier score, so the final score
        // uses the last value written.
        await conn.ExecuteAsync("""
            UPDATE DATA_READING_RESULT
            SET step6_score = @score
            WHERE result_id = @resultId
            """, new { resultId, score });
    }

    /// <summary>
    /// 세션 완료 시 is_completed = 1, completed_at 기록 및 score_final 계산.
    /// score_final = ROUND(AVG(Step1, Step3, Step4, Step5, Step6))
    /// </summary>
    public async Task MarkReadingResultCompletedAsync(long resultId)
    {
        // A single timestamp is written as completed_at. Calling this method again recomputes
        // score_final from the current step scores and overwrites completed_at.
        var now = DateTime.Now.ToString("o");
        using var conn = new SqliteConnection(ConnectionString);
        // Unset steps count as 0 and the divisor is always 5. For example, steps 1, 3, 5 and 6 at
        // 80, 90, 70 and 100 with step 4 unset give 340 / 5.0 = 68.0, stored as 68. A sum of 343
        // gives 68.6, which ROUND makes 69 before the cast to INTEGER.
        await conn.ExecuteAsync("""
            UPDATE DATA_READING_RESULT
            SET is_completed = 1,
                completed_at = @now,
                score_final  = CAST(ROUND((
                    COALESCE(step1_score, 0) +
                    COALESCE(step3_score, 0) +
                    COALESCE(step4_score, 0) +
                    COALESCE(step5_score, 0) +
                    COALESCE(step6_score, 0)
                ) / 5.0) AS INTEGER)
            WHERE result_id = @resultId
            """, new { resultId, now });
    }

    /// <summary>result_id로 결과 레코드를 조회한다.</summary>
    public async Task<ReadingResult?> GetReadingResultByIdAsync(long resultId)
    {
        using var conn = new SqliteConnection(ConnectionString);
        // Each column is aliased to its ReadingResult property name so Dapper can map it. The
        // method returns null when the id matches no row.
        return await conn.QueryFirstOrDefaultAsync<ReadingResult>("""
            SELECT result_id     AS ResultId,
                   student_id    AS StudentId,
                   academy_id    AS AcademyId,
                   course_id     AS CourseId,
                   unit_no       AS UnitNo,
                   started_at    AS StartedAt,
                   completed_at  AS CompletedAt,
                   is_completed  AS IsCompleted,
                   step1_score   AS Step1Score,
                   step2_passed  AS Step2Passed,
                   step3_score   AS Step3Score,
                   step4_score   AS Step4Score,
                   step5_score   AS Step5Score,
                   step6_score   AS Step6Score,
                   score_final   AS ScoreFinal,
                   is_sent       AS IsSent,
                   sent_at       AS SentAt,
                   created_at    AS CreatedAt
            FROM DATA_READING_RESULT
            WHERE result_id = @resultId
            """, new { resultId });
    }

    /// <summary>
    /// studentId + unitNo 기준 미완료(is_completed = 0) result 중 가장 최신을 반환한다.
    /// </summary>
    public async Task<ReadingResult?> GetLatestIncompleteReadingResultAsync(int studentId, int unitNo)
    {
        using var conn = new SqliteConnection(ConnectionString);
        // Returns null when no incomplete row exists. The filter does not include course_id, and
        // started_at is compared as text, so the newest row depends on the stored ISO strings
        // sorting in time order.
        return await conn.QueryFirstOrDefaultAsync<ReadingResult>("""
            SELECT result_id     AS ResultId,
                   student_id    AS StudentId,
                   academy_id    AS AcademyId,
                   course_id     AS CourseId,
                   unit_no       AS UnitNo,
                   started_at    AS StartedAt,
                   completed_at  AS CompletedAt,
                   is_completed  AS IsCompleted,
                   step1_score   AS Step1Score,
                   step2_passed  AS Step2Passed,
                   step3_score   AS Step3Score,
                   step4_score   AS Step4Score,
                   step5_score   AS Step5Score,
                   step6_score   AS Step6Score,
                   score_final   AS ScoreFinal,
                   is_sent       AS IsSent,
                   sent_at       AS SentAt,
                   created_at    AS CreatedAt
            FROM DATA_READING_RESULT
            WHERE student_id   = @studentId
              AND unit_no      = @unitNo
              AND is_completed = 0
            ORDER BY started_at DESC
            LIMIT 1
            """, new { studentId, unitNo });
    }

    // =========================================================================
    // DATA_READING_LOG — Step별 로그
    // =========================================================================

    /// <summary>
    /// 누적된 로그를 DB에 일괄 INSERT한다.
    /// </summary>
    public async Task InsertReadingLogsAsync(long resultId, int studentId, List<ReadingLogEntry> logs)
    {
        // All logs in the batch, and their chunks, share one answered_at: the time of this call,
        // not when each answer was given.
        var now = DateTime.Now.ToString("o");
        using var conn = new SqliteConnection(ConnectionString);
        // The connection is opened explicitly because a transaction needs an open connection.
        // Every command below passes that transaction so the batch succeeds or fails as a whole.
        await conn.OpenAsync();
        using var transaction = await conn.BeginTransactionAsync();
        try
        {
            // An empty list inserts nothing and commits an empty transaction.
            foreach (var log in logs)
            {
                // IsCorrect is stored as 1 or 0 because SQLite has no boolean type.
                await conn.ExecuteAsync("""
                    INSERT INTO DATA_READING_LOG (
                        result_id, student_id, step_type, item_id,
                        student_input, is_correct, score, answered_at
                    ) VALUES (
                        @resultId, @studentId, @stepType, @itemId,
                        @studentInput, @isCorrect, @score, @now
                    )
                    """,
                    new
                    {
                        resultId,
                        studentId,
                        stepType     = log.StepType,
                        itemId       = log.ItemId,
                        studentInput = log.StudentInput,
                        isCorrect    = log.IsCorrect ? 1 : 0,
                        score        = log.Score,
                        now
                    },
                    transaction: transaction);

                // A log without chunks skips the rowid lookup, since no child rows need its id.
                if (log.Chunks.Count == 0)
                    continue;

                // The id must be read right after the log insert and before the chunk loop. Each
                // chunk insert changes last_insert_rowid, so reading it later would return a
                // chunk's rowid instead of the log's.
                var logId = await conn.ExecuteScalarAsync<long>(
                    "SELECT last_insert_rowid()", transaction: transaction);

                // 청크 레코드 INSERT
                foreach (var chunk in log.Chunks)
                {
                    // SyntaxCorrect keeps three states: null stays NULL, true becomes 1 and false
                    // becomes 0. KorCorrect is always stored as 1 or 0.
                    await conn.ExecuteAsync("""
                        INSERT INTO DATA_READING_LOG_CHUNK (
                            log_id, chunk_idx, chunk_code,
                            student_chunk_words, syntax_correct,
                            student_kor_input, kor_correct, kor_score,
                            grade_step, answered_at
                        ) VALUES (
                            @logId, @chunkIdx, @chunkCode,
                            @studentChunkWords, @syntaxCorrect,
                            @studentKorInput, @korCorrect, @korScore,
                            @gradeStep, @now
                        )
                        """,
                        new
                        {
                            logId,
                            chunkIdx           = chunk.ChunkIdx,
                            chunkCode         = chunk.ChunkCode,
                            studentChunkWords  = chunk.StudentChunkWords,
                            syntaxCorrect      = chunk.SyntaxCorrect.HasValue ? (chunk.SyntaxCorrect.Value ? 1 : 0) : (int?)null,
                            studentKorInput    = chunk.StudentKorInput,
                            korCorrect         = chunk.KorCorrect ? 1 : 0,
                            korScore           = chunk.KorScore,
                            gradeStep          = chunk.GradeStep,
                            now
                        },
                        transaction: transaction);
                }
            }
            // The commit runs only after every log and chunk row has been written.
            await transaction.CommitAsync();
        }
        catch
        {
            // Any failure rolls back the whole batch, so no partial logs remain. The bare throw
            // then passes the original exception to the caller.
            await transaction.RollbackAsync();
            throw;
        }
    }

}
