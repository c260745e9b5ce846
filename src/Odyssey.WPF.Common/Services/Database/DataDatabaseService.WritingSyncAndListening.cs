/*
 * Stores and reads the writing and listening modules' results, per-answer logs and study position
 * in a SQLite database through Dapper. Every method opens its own connection from ConnectionString
 * and issues one or two statements, so no state is shared between calls beyond the database rows.
 * Result rows move through a send queue: a row becomes pending once completed_at is set and
 * is_sent is 0, the pending readers return those rows oldest first, the per-result log readers
 * supply their details, and the Mark...SentAsync methods take them out of the queue. Listening
 * progress rows in DATA_USER_LOC are created lazily on first read, and the listening result row
 * for a student and unit must exist before its steps, scores or logs are written.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Models.Log;
using Odyssey.WPF.Common.Models.Result;

namespace Odyssey.WPF.Common.Services.Database;

public partial class DataDatabaseService
{
    /// <summary>
    /// Writes the speaking scores and also clears is_sent and sent_at and stamps completed_at, so a
    /// result that was already sent becomes pending again and will be returned by
    /// GetPendingWritingResultsAsync. An unknown resultId matches no row and changes nothing,
    /// without raising an error.
    /// </summary>
    public async Task UpdateWritingResultSpeakScoreAsync(
        long resultId,
        int speakScoreFirst,
        int speakScoreFinal,
        int speakCorrectCount)
    {
        await using var conn = new SqliteConnection(ConnectionString);

        const string sql = """
            UPDATE DATA_WRITING_RESULT
            SET speak_score_first   = @speakScoreFirst,
                speak_score_final   = @speakScoreFinal,
                speak_correct_count = @speakCorrectCount,
                is_sent             = 0,
                sent_at             = NULL,
                completed_at        = @now
            WHERE result_id = @resultId
            """;

        // The "o" format stores local time as an ISO 8601 round-trip string with its UTC offset.
        // The pending queries sort these as text, which matches time order while all values share
        // this format and offset.
        await conn.ExecuteAsync(sql, new
        {
            speakScoreFirst,
            speakScoreFinal,
            speakCorrectCount,
            resultId,
            now = DateTime.Now.ToString("o")
        });
    }

    /// <summary>
    /// Returns only finished, unsent results, earliest completed_at first. A row stays in this list
    /// until MarkWritingResultSentAsync is called for its result_id.
    /// </summary>
    public async Task<List<WritingResultPending>> GetPendingWritingResultsAsync()
    {
        await using var conn = new SqliteConnection(ConnectionString);
        var rows = await conn.QueryAsync<WritingResultPending>("""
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
                   speak_score_first    AS SpeakScoreFirst,
                   speak_score_final    AS SpeakScoreFinal,
                   speak_total_count    AS SpeakTotalCount,
                   speak_correct_count  AS SpeakCorrectCount,
                   started_at           AS StartedAt,
                   completed_at         AS CompletedAt
            FROM DATA_WRITING_RESULT
            WHERE is_sent = 0
              AND completed_at IS NOT NULL
            ORDER BY completed_at ASC
            """);
        // Yields an empty list, not null, when nothing is pending.
        return rows.ToList();
    }

    /// <summary>
    /// Takes a result out of the pending queue and records when. UpdateWritingResultSpeakScoreAsync
    /// undoes this by resetting is_sent to 0.
    /// </summary>
    public async Task MarkWritingResultSentAsync(long resultId)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            UPDATE DATA_WRITING_RESULT
            SET is_sent = 1,
                sent_at = @now
            WHERE result_id = @resultId
            """,
            new { resultId, now = DateTime.Now.ToString("o") });
    }

    /// <summary>
    /// Reads the written-answer logs that belong to one result, in log_id order, for sending
    /// alongside that result.
    /// </summary>
    public async Task<List<WritingLogSendItem>> GetWritingLogsForSyncAsync(long resultId)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        var rows = await conn.QueryAsync<WritingLogSendItem>("""
            SELECT log_id          AS LogId,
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
            ORDER BY log_id ASC
            """,
            new { resultId });
        return rows.ToList();
    }

    /// <summary>
    /// Same as GetWritingLogsForSyncAsync, but reads the speaking table, which adds the recognized
    /// text and match rate per answer.
    /// </summary>
    public async Task<List<WritingLogSpeakingSendItem>> GetWritingLogSpeakingsForSyncAsync(long resultId)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        var rows = await conn.QueryAsync<WritingLogSpeakingSendItem>("""
            SELECT log_id           AS LogId,
                   student_id       AS StudentId,
                   sentence_id      AS SentenceId,
                   exam_step        AS ExamStep,
                   is_correct       AS IsCorrect,
                   score            AS Score,
                   recognized_text  AS RecognizedText,
                   match_rate       AS MatchRate,
                   answered_at      AS AnsweredAt
            FROM DATA_WRITING_LOG_SPEAKING
            WHERE result_id = @resultId
            ORDER BY log_id ASC
            """,
            new { resultId });
        return rows.ToList();
    }

    /// <summary>
    /// Returns the LISTENING position as a tuple. When the student has no LISTENING row, one is
    /// inserted at level 1, unit 1, step 0 and (1, 0, 0) is returned without re-reading, so the
    /// returned word number is 0 whatever default the table gives current_word_no.
    /// </summary>
    public async Task<(int currentUnitId, int currentStep, int currentWordNo)>
        GetListeningProgressAsync(int studentId)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        var row = await conn.QueryFirstOrDefaultAsync<ListeningProgressDto>("""
            SELECT current_unit_id, current_step, current_word_no
            FROM DATA_USER_LOC
            WHERE student_id = @studentId
              AND module_name = 'LISTENING'
            """, new { studentId });

        if (row == null)
        {
            // INSERT OR IGNORE leaves an existing row untouched if a constraint blocks the insert,
            // instead of failing the call.
            await conn.ExecuteAsync("""
                INSERT OR IGNORE INTO DATA_USER_LOC
                    (student_id, module_name, current_level, current_unit_id, current_step)
                VALUES
                    (@studentId, 'LISTENING', 1, 1, 0)
                """, new { studentId });
            return (1, 0, 0);
        }
        return (row.CurrentUnitId, row.CurrentStep, row.CurrentWordNo);
    }

    /// <summary>
    /// Only updates; if no LISTENING row exists for the student, nothing is written and no error
    /// occurs. GetListeningProgressAsync or GetListeningCurrentUnitIdAsync creates the row.
    /// </summary>
    public async Task UpdateListeningProgressAsync(
        int studentId, int currentUnitId, int currentStep, int currentWordNo)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            UPDATE DATA_USER_LOC
            SET current_unit_id = @currentUnitId,
                current_step    = @currentStep,
                current_word_no = @currentWordNo,
                updated_at      = @now
            WHERE student_id  = @studentId
              AND module_name = 'LISTENING'
            """,
            new { studentId, currentUnitId, currentStep, currentWordNo,
                  now = DateTime.Now.ToString("o") });
    }

    public async Task<int> GetListeningCurrentUnitIdAsync(int studentId)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        // Reading as int? makes a missing row come back as null instead of 0, which is what
        // triggers the insert below. A row whose current_unit_id is NULL also reads as null.
        var unitId = await conn.QueryFirstOrDefaultAsync<int?>("""
            SELECT current_unit_id
            FROM DATA_USER_LOC
            WHERE student_id  = @studentId
              AND module_name = 'LISTENING'
            """, new { studentId });

        if (unitId.HasValue) return unitId.Value;

        // Unlike GetListeningProgressAsync, this insert does not set current_step, so that column
        // takes whatever default the table defines.
        await conn.ExecuteAsync("""
            INSERT OR IGNORE INTO DATA_USER_LOC
                (student_id, module_name, current_level, current_unit_id)
            VALUES
                (@studentId, 'LISTENING', 1, 1)
            """, new { studentId });

        return 1;
    }

    /// <summary>
    /// Like UpdateListeningProgressAsync, this changes nothing when the student has no LISTENING
    /// row.
    /// </summary>
    public async Task UpdateListeningCurrentUnitIdAsync(int studentId, int nextUnitId)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            UPDATE DATA_USER_LOC
            SET current_unit_id = @nextUnitId,
                updated_at      = @now
            WHERE student_id  = @studentId
              AND module_name = 'LISTENING'
            """,
            new { studentId, nextUnitId, now = DateTime.Now.ToString("o") });
    }

    /// <summary>
    /// Creates the result row for a student and unit once. ON CONFLICT(student_id, unit_no) needs a
    /// unique constraint on those two columns; on a repeat call the existing row, including its
    /// first started_at, is kept.
    /// </summary>
    public async Task EnsureListeningResultExistsAsync(int studentId, int unitNo)
    {
        var now = DateTime.Now.ToString("o");

        await using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            INSERT INTO DATA_LISTENING_RESULT (student_id, unit_no, started_at)
            VALUES (@studentId, @unitNo, @now)
            ON CONFLICT(student_id, unit_no) DO NOTHING
            """, new { studentId, unitNo, now });
    }

    /// <summary>
    /// Returns null when no result row exists for the student and unit, so
    /// EnsureListeningResultExistsAsync should run first when an id is required.
    /// </summary>
    public async Task<long?> GetListeningResultIdAsync(int studentId, int unitNo)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        return await conn.QueryFirstOrDefaultAsync<long?>("""
            SELECT result_id
            FROM DATA_LISTENING_RESULT
            WHERE student_id = @studentId
              AND unit_no    = @unitNo
            """, new { studentId, unitNo });
    }

    /// <summary>
    /// Removes every test-answer log of a result. Calling this before InsertListeningLogAsync for
    /// the same result replaces the answer set instead of appending to it.
    /// </summary>
    public async Task DeleteListeningLogsByResultIdAsync(long resultId)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync(
            "DELETE FROM DATA_LISTENING_LOG WHERE result_id = @resultId",
            new { resultId });
    }

    /// <summary>
    /// Records one test answer with exam_step fixed at 1. isCorrect is stored as the given integer,
    /// and answered_at is the current local time.
    /// </summary>
    public async Task InsertListeningLogAsync(
        long resultId, int studentId, int listId, int queNo,
        string studentAnswer, int isCorrect)
    {
        var now = DateTime.Now.ToString("o");
        await using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            INSERT INTO DATA_LISTENING_LOG (
                result_id, student_id, list_id, que_no,
                exam_step, student_answer, is_correct, answered_at
            ) VALUES (
                @resultId, @studentId, @listId, @queNo,
                1, @studentAnswer, @isCorrect, @now
            )
            """,
            new { resultId, studentId, listId, queNo, studentAnswer, isCorrect, now });
    }

    /// <summary>
    /// Marks step 1 passed and writes scoreFirst into both score_first and score_final, so a call
    /// with 80 sets both to 80. A later call overwrites both, and GetListeningResultScoreAsync
    /// reads score_final.
    /// </summary>
    public async Task UpdateListeningTestScoreAsync(
        int studentId, int unitNo, int scoreFirst, int totalCount, int correctCount)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            UPDATE DATA_LISTENING_RESULT
            SET step1_passed  = 1,
                score_first   = @scoreFirst,
                score_final   = @scoreFirst,
                total_count   = @totalCount,
                correct_count = @correctCount
            WHERE student_id = @studentId
              AND unit_no    = @unitNo
            """,
            new { studentId, unitNo, scoreFirst, totalCount, correctCount });
    }

    /// <summary>
    /// Sets only the step 2 flag; scores and timestamps are left as they are.
    /// </summary>
    public async Task UpdateListeningStep2PassedAsync(int studentId, int unitNo)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            UPDATE DATA_LISTENING_RESULT
            SET step2_passed = 1
            WHERE student_id = @studentId
              AND unit_no    = @unitNo
            """,
            new { studentId, unitNo });
    }

    /// <summary>
    /// Clears a result's dictation logs, so inserts that follow for the same result replace the
    /// previous set.
    /// </summary>
    public async Task DeleteListeningDictationLogsByResultIdAsync(long resultId)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync(
            "DELETE FROM DATA_LISTENING_DICTATION_LOG WHERE result_id = @resultId",
            new { resultId });
    }

    /// <summary>
    /// Records one dictation attempt with its attempt count, correctness flag and typed input,
    /// stamped with the current local time.
    /// </summary>
    public async Task InsertListeningDictationLogAsync(
        long resultId, int studentId, int sentenceId,
        int attemptCount, int isCorrect, string studentInput)
    {
        var now = DateTime.Now.ToString("o");
        await using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            INSERT INTO DATA_LISTENING_DICTATION_LOG (
                result_id, student_id, sentence_id,
                attempt_count, is_correct, student_input, answered_at
            ) VALUES (
                @resultId, @studentId, @sentenceId,
                @attemptCount, @isCorrect, @studentInput, @now
            )
            """,
            new { resultId, studentId, sentenceId, attemptCount, isCorrect, studentInput, now });
    }

    /// <summary>
    /// Setting completed_at makes the row pending for GetPendingListeningResultsAsync while its
    /// is_sent is 0. is_sent is not reset here, so a row already marked sent stays sent.
    /// </summary>
    public async Task MarkListeningSessionCompletedAsync(int studentId, int unitNo)
    {
        var now = DateTime.Now.ToString("o");
        await using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            UPDATE DATA_LISTENING_RESULT
            SET step3_passed = 1,
                completed_at = @now
            WHERE student_id = @studentId
              AND unit_no    = @unitNo
            """,
            new { studentId, unitNo, now });
    }

    /// <summary>
    /// date(completed_at, 'localtime') lets SQLite read the stored offset, convert to UTC and then
    /// to local time before taking the date. That date is compared with today's local date, so only
    /// step-3-completed rows finished today count.
    /// </summary>
    public async Task<bool> IsListeningUnitCompletedTodayAsync(int studentId, int unitNo)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        var count = await conn.QueryFirstOrDefaultAsync<int>("""
            SELECT COUNT(*)
            FROM DATA_LISTENING_RESULT
            WHERE student_id = @studentId
              AND unit_no    = @unitNo
              AND step3_passed = 1
              AND date(completed_at, 'localtime') = date('now', 'localtime')
            """, new { studentId, unitNo });
        return count > 0;
    }

    /// <summary>
    /// Returns null both when there is no result row and when score_final has not been set.
    /// </summary>
    public async Task<int?> GetListeningResultScoreAsync(int studentId, int unitNo)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        return await conn.QueryFirstOrDefaultAsync<int?>("""
            SELECT score_final
            FROM DATA_LISTENING_RESULT
            WHERE student_id = @studentId
              AND unit_no    = @unitNo
            """, new { studentId, unitNo });
    }

    /// <summary>
    /// Moves completed_at to now without touching the step flags or is_sent. This changes the
    /// result's place in the pending order, and it affects IsListeningUnitCompletedTodayAsync only
    /// when step3_passed is already 1.
    /// </summary>
    public async Task TouchListeningResultCompletedAtAsync(int studentId, int unitNo)
    {
        var now = DateTime.Now.ToString("o");
        await using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            UPDATE DATA_LISTENING_RESULT
            SET completed_at = @now
            WHERE student_id = @studentId
              AND unit_no    = @unitNo
            """, new { studentId, unitNo, now });
    }

    /// <summary>
    /// Sorted by question number, not by log_id, so answers come back in question order whatever
    /// order they were inserted in.
    /// </summary>
    public async Task<List<ListeningLogEntry>> GetListeningLogsByResultIdAsync(long resultId)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        var rows = await conn.QueryAsync<ListeningLogEntry>("""
            SELECT log_id          AS LogId,
                   result_id       AS ResultId,
                   student_id      AS StudentId,
                   list_id         AS ListId,
                   que_no          AS QueNo,
                   exam_step       AS ExamStep,
                   student_answer  AS StudentAnswer,
                   is_correct      AS IsCorrect,
                   answered_at     AS AnsweredAt
            FROM DATA_LISTENING_LOG
            WHERE result_id = @resultId
            ORDER BY que_no ASC
            """, new { resultId });
        return rows.ToList();
    }

    /// <summary>
    /// Listening counterpart of GetPendingWritingResultsAsync: finished, unsent results, earliest
    /// completed_at first, kept until MarkListeningResultSentAsync is called.
    /// </summary>
    public async Task<List<ListeningResultPending>> GetPendingListeningResultsAsync()
    {
        await using var conn = new SqliteConnection(ConnectionString);
        var rows = await conn.QueryAsync<ListeningResultPending>("""
            SELECT result_id     AS ResultId,
                   student_id    AS StudentId,
                   unit_no       AS UnitNo,
                   step1_passed  AS Step1Passed,
                   step2_passed  AS Step2Passed,
                   step3_passed  AS Step3Passed,
                   score_first   AS ScoreFirst,
                   score_final   AS ScoreFinal,
                   total_count   AS TotalCount,
                   correct_count AS CorrectCount,
                   started_at    AS StartedAt,
                   completed_at  AS CompletedAt
            FROM DATA_LISTENING_RESULT
            WHERE is_sent = 0
              AND completed_at IS NOT NULL
            ORDER BY completed_at ASC
            """);
        return rows.ToList();
    }

    /// <summary>
    /// Removes a listening result from the pending queue and records the send time.
    /// </summary>
    public async Task MarkListeningResultSentAsync(long resultId)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync("""
            UPDATE DATA_LISTENING_RESULT
            SET is_sent = 1,
                sent_at = @now
            WHERE result_id = @resultId
            """,
            new { resultId, now = DateTime.Now.ToString("o") });
    }

    /// <summary>
    /// Returns a result's dictation attempts in log_id order.
    /// </summary>
    public async Task<List<ListeningDictationLogEntry>> GetListeningDictationLogsByResultIdAsync(
        long resultId)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        var rows = await conn.QueryAsync<ListeningDictationLogEntry>("""
            SELECT log_id         AS LogId,
                   result_id      AS ResultId,
                   student_id     AS StudentId,
                   sentence_id    AS SentenceId,
                   attempt_count  AS AttemptCount,
                   is_correct     AS IsCorrect,
                   student_input  AS StudentInput,
                   answered_at    AS AnsweredAt
            FROM DATA_LISTENING_DICTATION_LOG
            WHERE result_id = @resultId
            ORDER BY log_id ASC
            """, new { resultId });
        return rows.ToList();
    }

    /// <summary>
    /// Falls back to 1 when the row is missing or its pace is NULL. A stored 0 or a negative value
    /// is returned unchanged, unlike GetUnitRangeToStudyAsync, which treats those as 1.
    /// </summary>
    public async Task<int> GetUserLocPaceAsync(int studentId, string moduleName)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        var pace = await conn.QueryFirstOrDefaultAsync<int?>("""
            SELECT pace
            FROM DATA_USER_LOC
            WHERE student_id  = @studentId
              AND module_name = @moduleName
            """,
            new { studentId, moduleName });
        return pace ?? 1;
    }

    /// <summary>
    /// Computes the inclusive range of units to study from the current unit and pace. When the
    /// student already studied today, it returns the units just behind the current one. Otherwise
    /// it returns the units starting at the current one.
    /// </summary>
    public async Task<(int start, int end)> GetUnitRangeToStudyAsync(
        int studentId, string moduleName)
    {
        await using var conn = new SqliteConnection(ConnectionString);
        var loc = await conn.QueryFirstOrDefaultAsync<UnitRangeDto>("""
            SELECT current_unit_id, last_studied_date, pace
            FROM DATA_USER_LOC
            WHERE student_id  = @studentId
              AND module_name = @moduleName
            """,
            new { studentId, moduleName });

        // With no row for the module, the range is the single unit 1.
        if (loc == null) return (1, 1);

        // Guards the arithmetic below: a pace of 0 would otherwise give an end before the start.
        var pace = loc.Pace > 0 ? loc.Pace : 1;
        // last_studied_date is compared as text, so it only matches when it is stored in this same
        // yyyy-MM-dd form.
        var today = DateTime.Now.ToString("yyyy-MM-dd");

        // With current unit 8, pace 3 and today's date stored, the range is (5, 7), the units
        // below the current one. When current_unit_id is not above pace, for example 2 with pace
        // 3, this branch is skipped because start would drop below 1, and the code falls through
        // to (2, 4).
        if (loc.LastStudiedDate == today && loc.CurrentUnitId > pace)
        {
            var start = loc.CurrentUnitId - pace;
            var end = loc.CurrentUnitId - 1;
            return (start, end);
        }

        // A new day or no study yet: current unit 8 and pace 3 give (8, 10).
        return (loc.CurrentUnitId, loc.CurrentUnitId + pace - 1);
    }
}
