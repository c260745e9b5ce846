/*
 * Persists the syntax module's data. It saves the student's SYNTAX position in DATA_USER_LOC and
 * keeps one mastery row per student and tag code, scheduled by unit number rather than by date. It
 * also reads result logs with their chunk details and a map of REVIEW sentences the student has
 * already seen. Callers use InsertSyntaxMasteryAsync for a tag the student does not have yet and
 * UpdateSyntaxMasteryAsync afterwards; GetSyntaxReviewDueTagsAsync selects the tags due at the
 * current unit. Each method opens its own connection.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Models.Log;
using Odyssey.WPF.Common.Models.Mastery;

namespace Odyssey.WPF.Common.Services.Database;

public partial class DataDatabaseService
{
    // =========================================================================
    // SYNTAX_PROGRESS
    // =========================================================================

    /// <summary>
    /// (UnitId, Step, WordNo) 진행 위치를 UPDATE한다.
    /// last_attempt_at은 SET절에서 제외 — 대시보드 정렬 기준 불변.
    /// </summary>
    public async Task UpdateSyntaxProgressAsync(int studentId, int currentUnitId, int currentStep, int currentWordNo)
    {
        using var conn = new SqliteConnection(ConnectionString);
        // This is a plain UPDATE with no insert fallback, so if the student has no SYNTAX row,
        // nothing is saved and no error is raised.
        await conn.ExecuteAsync("""
            UPDATE DATA_USER_LOC
            SET current_unit_id = @currentUnitId,
                current_step    = @currentStep,
                current_word_no = @currentWordNo,
                updated_at      = @now
            WHERE student_id  = @studentId
              AND module_name = 'SYNTAX'
            """,
            new { studentId, currentUnitId, currentStep, currentWordNo, now = DateTime.Now.ToString("o") });
    }

    // =========================================================================
    // SYNTAX_MASTERY
    // =========================================================================

    /// <summary>
    /// 오늘 복습 대상 태그를 반환한다.
    /// next_review_unit <= currentUnitNo 기준.
    /// </summary>
    public async Task<List<SyntaxMastery>> GetSyntaxReviewDueTagsAsync(int studentId, int currentUnitNo)
    {
        using var conn = new SqliteConnection(ConnectionString);
        // A tag is due once its next_review_unit has been reached. For example, with currentUnitNo
        // 5, rows due at units 3 and 5 are returned but one due at 6 is not. The longest-overdue
        // tags come first, and among equals the lowest mastery comes first.
        var results = await conn.QueryAsync<SyntaxMastery>("""
            SELECT mastery_id         AS MasteryId,
                   student_id         AS StudentId,
                   tag_code           AS TagCode,
                   mastery            AS Mastery,
                   next_review_unit   AS NextReviewUnit,
                   last_reviewed_unit AS LastReviewedUnit
            FROM DATA_SYNTAX_MASTERY
            WHERE student_id = @studentId
              AND next_review_unit <= @currentUnitNo
            ORDER BY next_review_unit ASC, mastery ASC
            """,
            new { studentId, currentUnitNo });
        return results.ToList();
    }

    /// <summary>
    /// 새 태그 숙련도 행을 삽입한다 (초기값 mastery=1).
    /// UNIQUE(student_id, tag_code) 충돌 시 건너뜀.
    /// </summary>
    public async Task InsertSyntaxMasteryAsync(int studentId, string tagCode, int currentUnitNo, int nextReviewUnit)
    {
        using var conn = new SqliteConnection(ConnectionString);
        // When the row already exists, its mastery and schedule stay unchanged and the
        // nextReviewUnit passed here is discarded. The new row records currentUnitNo as its last
        // reviewed unit.
        await conn.ExecuteAsync("""
            INSERT OR IGNORE INTO DATA_SYNTAX_MASTERY
                (student_id, tag_code, mastery, next_review_unit, last_reviewed_unit)
            VALUES
                (@studentId, @tagCode, 1, @nextReviewUnit, @currentUnitNo)
            """,
            new { studentId, tagCode, nextReviewUnit, currentUnitNo });
    }

    /// <summary>
    /// 기존 태그 숙련도를 갱신한다.
    /// </summary>
    public async Task UpdateSyntaxMasteryAsync(int studentId, string tagCode, int newMastery,
                                                int nextReviewUnit, int currentUnitNo)
    {
        using var conn = new SqliteConnection(ConnectionString);
        // The caller supplies the new mastery and next unit; nothing is computed here. If the
        // student has no row for this tag, the update changes nothing.
        await conn.ExecuteAsync("""
            UPDATE DATA_SYNTAX_MASTERY
            SET mastery            = @newMastery,
                next_review_unit   = @nextReviewUnit,
                last_reviewed_unit = @currentUnitNo
            WHERE student_id = @studentId
              AND tag_code   = @tagCode
            """,
            new { studentId, tagCode, newMastery, nextReviewUnit, currentUnitNo });
    }

    /// <summary>
    /// GetSyntaxMasteriesByResultId — resultId로 해당 학생의 전체 숙련도 목록 조회.
    /// </summary>
    public async Task<List<SyntaxMastery>> GetSyntaxMasteriesByResultIdAsync(long resultId)
    {
        using var conn = new SqliteConnection(ConnectionString);
        // The student is resolved through DATA_SYNTAX_RESULT, and every mastery row of that
        // student is returned, not only the tags in that result. For an unknown resultId the
        // subquery yields NULL, no row matches, and the list is empty.
        var results = await conn.QueryAsync<SyntaxMastery>("""
            SELECT mastery_id         AS MasteryId,
                   student_id         AS StudentId,
                   tag_code           AS TagCode,
                   mastery            AS Mastery,
                   next_review_unit   AS NextReviewUnit,
                   last_reviewed_unit AS LastReviewedUnit
            FROM DATA_SYNTAX_MASTERY
            WHERE student_id = (SELECT student_id FROM DATA_SYNTAX_RESULT WHERE result_id = @resultId)
            """,
            new { resultId });
        return results.ToList();
    }

    // =========================================================================
    // SYNTAX_LOG
    // =========================================================================

    /// <summary>
    /// SYNTAX_LOG + SYNTAX_LOG_CHUNK를 조합해 결과 상세 목록 반환.
    /// </summary>
    public async Task<List<SyntaxLogDetail>> GetSyntaxLogDetailsByResultIdAsync(long resultId)
    {
        // Both queries share this connection: the log headers first, then all their chunks in one
        // query instead of one query per log.
        using var conn = new SqliteConnection(ConnectionString);

        // 로그 헤더
        var logs = (await conn.QueryAsync<SyntaxLogDetail>("""
            SELECT log_id        AS LogId,
                   sentence_id   AS SentenceId,
                   list_type     AS ListType,
                   step_type     AS StepType,
                   tag_code      AS TagCode,
                   is_correct    AS IsCorrect,
                   syntax_score  AS SyntaxScore,
                   kor_score     AS KorScore,
                   sentence_score AS SentenceScore
            FROM DATA_SYNTAX_LOG
            WHERE result_id = @resultId
            ORDER BY log_id ASC
            """, new { resultId })).ToList();

        // When there are no logs, the method returns the empty list and skips the chunk query.
        if (logs.Count == 0)
            return logs;

        // 청크 로그 일괄 조회 후 log_id 기준 그룹핑
        var chunks = await conn.QueryAsync<ChunkRow>("""
            SELECT log_id              AS LogId,
                   chunk_idx           AS ChunkIdx,
                   chunk_code           AS ChunkCode,
                   student_chunk_words  AS StudentChunkWords,
                   syntax_correct       AS SyntaxCorrect,
                   student_kor_input    AS StudentKorInput,
                   kor_correct          AS KorCorrect,
                   kor_score            AS KorScore
            FROM DATA_SYNTAX_LOG_CHUNK
            WHERE log_id IN @logIds
            ORDER BY log_id ASC, chunk_idx ASC
            """, new { logIds = logs.Select(l => l.LogId).ToList() });

        // Chunks are grouped by log_id and sorted by ChunkIdx within each group, then converted
        // from ChunkRow to SyntaxLogChunkDetail.
        var chunkMap = chunks.GroupBy(c => c.LogId)
            .ToDictionary(g => g.Key, g => g.OrderBy(c => c.ChunkIdx).Select(c => new SyntaxLogChunkDetail
            {
                ChunkIdx          = c.ChunkIdx,
                ChunkCode          = c.ChunkCode,
                StudentChunkWords = c.StudentChunkWords,
                SyntaxCorrect     = c.SyntaxCorrect,
                StudentKorInput   = c.StudentKorInput,
                KorCorrect        = c.KorCorrect,
                KorScore          = c.KorScore
            }).ToList());

        // A log with no chunk rows gets an empty list, so Chunks is never null after this loop.
        foreach (var log in logs)
            log.Chunks = chunkMap.TryGetValue(log.LogId, out var logChunks) ? logChunks : new List<SyntaxLogChunkDetail>();

        // The logs keep the log_id order from the header query.
        return logs;
    }

    /// <summary>
    /// GetSyntaxReviewSeenMap — 학생이 이전에 본 REVIEW 문장 맵
    /// </summary>
    public async Task<Dictionary<int, string>> GetSyntaxReviewSeenMapAsync(int studentId)
    {
        using var conn = new SqliteConnection(ConnectionString);
        // MAX(answered_at) compares the stored timestamp strings and returns the latest per
        // sentence. Because of the GROUP BY, each sentence_id appears exactly once.
        var rows = await conn.QueryAsync<(int SentenceId, string? LastSeen)>("""
            SELECT sentence_id AS SentenceId,
                   MAX(answered_at) AS LastSeen
            FROM DATA_SYNTAX_LOG
            WHERE student_id = @studentId
              AND list_type  = 'REVIEW'
            GROUP BY sentence_id
            """, new { studentId });
        // A NULL last-seen time becomes an empty string. The ids are unique after grouping, so
        // ToDictionary cannot hit a duplicate key.
        return rows.ToDictionary(r => r.SentenceId, r => r.LastSeen ?? "");
    }
}
