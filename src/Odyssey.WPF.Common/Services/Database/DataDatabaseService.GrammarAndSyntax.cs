/*
 * Reads and writes, through Dapper on SQLite, the grammar and syntax grading tables, a shared
 * weekly class count, and a list of students with low recent word scores. Each method opens its
 * own connection, so calls share no state beyond the database. For grading, the current unit comes
 * from DATA_USER_LOC. A same-day result lookup then decides between inserting a new result row and
 * overwriting today's row. Log rows are keyed by the id the insert returns, so that insert must
 * come before the log write. Inserted or overwritten result rows always have is_sent set to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Models.Domain;
using Odyssey.WPF.Common.Models.Mastery;
using Odyssey.WPF.Common.Models.Log;
using Odyssey.WPF.Common.Models.Result;

namespace Odyssey.WPF.Common.Services.Database
{
    public partial class DataDatabaseService
    {
        // ──────────────────────────────────────────────
        // 단어 관심 대상 조회
        // DATA_WORD_RESULT에서 각 학생의 개인별 최근 1건 기준
        // 기준 점수 미달 학생 목록 반환
        // ──────────────────────────────────────────────
        public async Task<List<AttentionStudent>> GetAttentionStudentsAsync()
        {
            // The inner join keeps only students with at least one word result. ROW_NUMBER,
            // partitioned by student and ordered by completed_at descending, tags each student's
            // latest attempt as rn = 1, so only that one attempt is judged. Example: a latest
            // score_first of 55 after an earlier 80 lists the student, while a latest 70 after an
            // earlier 40 does not. Students whose student_code starts with DELETED_ are skipped.
            // The reason column is the same literal for every row, and the list is ordered newest
            // attempt first.
            using var conn = new SqliteConnection(ConnectionString);
            var rows = await conn.QueryAsync<AttentionStudent>(@"
SELECT s.student_id, s.name AS student_name,
       r.score_first AS recent_score,
       r.completed_at AS last_completed_at,
       '단어 저득점' AS reason
FROM DATA_STUDENT_INFO s
INNER JOIN (
    SELECT student_id, score_first, completed_at,
           ROW_NUMBER() OVER (PARTITION BY student_id ORDER BY completed_at DESC) AS rn
    FROM DATA_WORD_RESULT
) r ON r.student_id = s.student_id AND r.rn = 1
WHERE s.student_code NOT LIKE 'DELETED_%'
  AND r.score_first < 60
ORDER BY r.completed_at DESC");
            return rows.ToList();
        }

        // ──────────────────────────────────────────────
        // 주간 수업 횟수 설정 조회/수정
        // ──────────────────────────────────────────────
        public async Task<int> GetWeeklyClassCountAsync()
        {
            // Reading the value as a nullable int makes both an empty DATA_ACADEMY_INFO table and
            // a NULL column come back as null, instead of as 0. LIMIT 1 has no ORDER BY, so with
            // several rows the value comes from whichever row SQLite returns first.
            using var conn = new SqliteConnection(ConnectionString);
            var count = await conn.QueryFirstOrDefaultAsync<int?>(@"
SELECT weekly_class_count
FROM DATA_ACADEMY_INFO
LIMIT 1");
            // Example: no row gives null and then 3, while a stored 5 gives 5.
            return count ?? 3;
        }

        public async Task UpdateWeeklyClassCountAsync(int count)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // There is no WHERE clause, so every row of DATA_ACADEMY_INFO receives the new count.
            // On an empty table nothing is written, and GetWeeklyClassCountAsync keeps returning
            // its fallback of 3.
            await conn.ExecuteAsync(@"
UPDATE DATA_ACADEMY_INFO
SET weekly_class_count = @count", new { count });
        }

        /// <summary>
        /// 복습 대상 취약 개념 조회
        /// DATA_GRAMMAR_MASTERY의 next_review_unit 기반
        /// 현재 unit_no <= next_review_unit 조건 충족 시 반환
        /// </summary>
        public async Task<List<GrammarMastery>> GetReviewDueTagsAsync(int studentId, int currentUnitNo)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // A tag is due when next_review_unit is at or below the current unit. With
            // currentUnitNo 5, rows scheduled for units 3 and 5 are returned and one scheduled for
            // 7 is not. The sort puts the longest-overdue tags first and, among tags due at the
            // same unit, the lowest mastery first.
            var results = await conn.QueryAsync<GrammarMastery>(@"
SELECT mastery_id      AS MasteryId,
       student_id      AS StudentId,
       tag_code        AS TagCode,
       mastery         AS Mastery,
       next_review_unit  AS NextReviewUnit,
       last_reviewed_unit AS LastReviewedUnit
FROM DATA_GRAMMAR_MASTERY
WHERE student_id = @studentId
  AND next_review_unit <= @currentUnitNo
ORDER BY next_review_unit ASC, mastery ASC",
                new { studentId, currentUnitNo });

            return results.ToList();
        }

        /// <summary>
        /// 숙달도 신규 행 삽입 (tag_code가 처음 나온 경우)
        /// </summary>
        public async Task InsertGrammarMasteryAsync(int studentId, string tagCode, int currentUnitNo, int nextReviewUnit)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // A new tag starts at mastery 1, with last_reviewed_unit set to the current unit and
            // next_review_unit taken as given. OR IGNORE makes SQLite skip the row without an
            // error when a table constraint rejects it, so later value changes have to go through
            // UpdateGrammarMasteryAsync.
            await conn.ExecuteAsync(@"
INSERT OR IGNORE INTO DATA_GRAMMAR_MASTERY
    (student_id, tag_code, mastery, next_review_unit, last_reviewed_unit)
VALUES
    (@studentId, @tagCode, 1, @nextReviewUnit, @currentUnitNo)",
                new { studentId, tagCode, currentUnitNo, nextReviewUnit });
        }

        /// <summary>
        /// 숙달도 수치 업데이트
        /// </summary>
        public async Task UpdateGrammarMasteryAsync(int studentId, string tagCode, int newMastery, int nextReviewUnit, int currentUnitNo)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // All three scheduling fields are overwritten together for the matching student and
            // tag. If no row matches, nothing changes and no error is raised, so the row has to
            // exist first.
            await conn.ExecuteAsync(@"
UPDATE DATA_GRAMMAR_MASTERY
SET mastery            = @newMastery,
    next_review_unit   = @nextReviewUnit,
    last_reviewed_unit = @currentUnitNo
WHERE student_id = @studentId
  AND tag_code   = @tagCode",
                new { studentId, tagCode, newMastery, nextReviewUnit, currentUnitNo });
        }

        /// <summary>
        /// 채점 결과 원본 저장 (DATA_GRAMMAR_RESULT)
        /// </summary>
        public async Task<long> InsertGrammarResultAsync(int studentId, int unitNo,
            int scoreFirst, int scoreFinal, int totalCount, int correctCount)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // The connection is opened explicitly so the insert and the last_insert_rowid query
            // run on the same open connection. On a closed connection Dapper opens and closes it
            // around each call, and last_insert_rowid is tracked per connection.
            await conn.OpenAsync();
            // completed_at is stored as local time in round-trip ("o") format, and is_sent starts
            // at 0 so the row begins unsent.
            await conn.ExecuteAsync(@"INSERT INTO DATA_GRAMMAR_RESULT (
    student_id, unit_no,
    score_first, score_final,
    total_count, correct_count,
    completed_at, is_sent
) VALUES (
    @studentId, @unitNo,
    @scoreFirst, @scoreFinal,
    @totalCount, @correctCount,
    @completedAt, 0
)", new
            {
                studentId,
                unitNo,
                scoreFirst,
                scoreFinal,
                totalCount,
                correctCount,
                completedAt = DateTime.Now.ToString("o")
            });

            // Returns the rowid of the row just inserted, which the log insert and the by-result
            // lookups below take as resultId.
            return await conn.ExecuteScalarAsync<long>("SELECT last_insert_rowid()");
        }

        /// <summary>
        /// 오늘 해당 학생+unit의 텀 개념 결과 행 조회 (같은 날 재시험 감지용)
        /// </summary>
        public async Task<GrammarResultPending?> GetTodayGrammarResultAsync(int studentId, int unitNo)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Rows are matched when the local calendar date of completed_at equals today's local
            // date, and ORDER BY with LIMIT 1 picks the newest match. A null result means there
            // was no attempt today, which separates a first attempt (insert) from a same-day
            // retake (UpdateGrammarResultScoreAsync).
            return await conn.QueryFirstOrDefaultAsync<GrammarResultPending>(@"
SELECT result_id     AS ResultId,
       student_id    AS StudentId,
       unit_no       AS UnitNo,
       score_first   AS ScoreFirst,
       score_final   AS ScoreFinal,
       total_count   AS TotalCount,
       correct_count AS CorrectCount,
       completed_at  AS CompletedAt
FROM DATA_GRAMMAR_RESULT
WHERE student_id = @studentId
  AND unit_no    = @unitNo
  AND date(completed_at, 'localtime') = date('now', 'localtime')
ORDER BY completed_at DESC
LIMIT 1",
                new { studentId, unitNo });
        }

        /// <summary>
        /// 같은 날 재시험 시 결과 행 갱신 (2차 최고점으로 덮어쓰기)
        /// is_sent=0 으로 초기화 → 다음 전송에 최신 결과가 포함됨
        /// </summary>
        public async Task UpdateGrammarResultScoreAsync(long resultId,
            int scoreFirst, int scoreFinal, int correctCount)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Clearing sent_at and setting is_sent to 0 return the row to the unsent state.
            // Refreshing completed_at keeps the row dated today, so another retake finds it again,
            // and moves it to the top of newest-first listings. total_count keeps its first stored
            // value.
            await conn.ExecuteAsync(@"
UPDATE DATA_GRAMMAR_RESULT
SET score_first   = @scoreFirst,
    score_final   = @scoreFinal,
    correct_count = @correctCount,
    is_sent       = 0,
    sent_at       = NULL,
    completed_at  = @now
WHERE result_id = @resultId",
                new { resultId, scoreFirst, scoreFinal, correctCount, now = DateTime.Now.ToString("o") });
        }

        /// <summary>
        /// 텀 개념 현재 진행 레벨 조회 (DATA_USER_LOC.current_unit_id)
        /// </summary>
        public async Task<int> GetGrammarCurrentUnitIdAsync(int studentId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // When the student has no GRAMMAR row, the nullable read and ?? give 1. Unlike
            // GetSyntaxCurrentUnitIdAsync, this method inserts nothing, so
            // UpdateGrammarCurrentUnitIdAsync changes nothing for such a student until a row
            // exists.
            return await conn.QueryFirstOrDefaultAsync<int?>(@"
SELECT current_unit_id
FROM DATA_USER_LOC
WHERE student_id = @studentId
  AND module_name = 'GRAMMAR'",
                new { studentId }) ?? 1;
        }

        /// <summary>
        /// 텀 개념 레벨 이동 시 DATA_USER_LOC.current_unit_id 갱신
        /// </summary>
        public async Task UpdateGrammarCurrentUnitIdAsync(int studentId, int nextUnitId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Only an existing GRAMMAR row is updated, and updated_at is stamped with local
            // round-trip time on each move.
            await conn.ExecuteAsync(@"
UPDATE DATA_USER_LOC
SET current_unit_id = @nextUnitId,
    updated_at      = @now
WHERE student_id  = @studentId
  AND module_name = 'GRAMMAR'",
                new { studentId, nextUnitId, now = DateTime.Now.ToString("o") });
        }

        /// <summary>
        /// 실시간 시험 결과 조회 — 텀 개념만
        /// (DATA_GRAMMAR_RESULT + DATA_STUDENT_INFO 조인)
        /// </summary>
        public async Task<List<LiveResultItem>> GetAllRecentGrammarResultsAsync(int limit = 50)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // The LEFT JOIN keeps results whose student row is missing, leaving StudentName null
            // for them. Module, Level and SessionType are fixed constants on every row. The limit
            // caps the row count, 50 by default, newest first.
            var list = await conn.QueryAsync<LiveResultItem>(@"
SELECT r.result_id        AS ResultId,
       r.student_id      AS StudentId,
       s.name            AS StudentName,
       'GRAMMAR'         AS Module,
       1                 AS Level,
       r.unit_no         AS UnitNo,
       r.score_first     AS ScoreFirst,
       r.score_final     AS ScoreFinal,
       r.total_count     AS TotalCount,
       r.correct_count   AS CorrectCount,
       ''                AS SessionType,
       r.completed_at    AS CompletedAt
FROM DATA_GRAMMAR_RESULT r
LEFT JOIN DATA_STUDENT_INFO s ON r.student_id = s.student_id
ORDER BY r.completed_at DESC
LIMIT @limit",
                new { limit });
            return list.ToList();
        }

        /// <summary>
        /// 텀 개념 채점 로그 저장 (DATA_GRAMMAR_LOG batch insert)
        /// </summary>
        public async Task InsertGrammarLogsAsync(long resultId, int studentId, List<GrammarLogEntry> logs)
        {
            using var conn = new SqliteConnection(ConnectionString);
            await conn.OpenAsync();
            // All log rows share one transaction. Any failed insert rolls back the whole batch and
            // the exception is rethrown, so no result is left with a partial set of logs. An empty
            // list commits no rows.
            using var transaction = await conn.BeginTransactionAsync();
            try
            {
                foreach (var m in logs)
                {
                    // Each entry is stamped with the time of its own insert, not with the result's
                    // completed_at, and IsCorrect is stored as 1 or 0.
                    await conn.ExecuteAsync(@"INSERT INTO DATA_GRAMMAR_LOG (
    result_id, student_id, grammar_id,
    exam_step, is_correct, student_answer, answered_at
) VALUES (
    @resultId, @studentId, @grammarId,
    @examStep, @isCorrect, @studentAnswer, @answeredAt
)", new
                    {
                        resultId,
                        studentId,
                        grammarId = m.GrammarId,
                        examStep = m.ExamStep,
                        isCorrect = m.IsCorrect ? 1 : 0,
                        studentAnswer = m.StudentAnswer,
                        answeredAt = DateTime.Now.ToString("o")
                    }, transaction: transaction);
                }
                await transaction.CommitAsync();
            }
            catch { await transaction.RollbackAsync(); throw; }
        }

        /// <summary>
        /// 특정 결과 ID 기준 숙달도 조회 (채점 결과창 표시용)
        /// </summary>
        public async Task<List<GrammarMastery>> GetGrammarMasteriesByResultIdAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // The subquery finds the result's student, and every mastery row of that student is
            // returned, not only the tags of that result. An unknown resultId gives NULL from the
            // subquery, and student_id = NULL matches nothing, so the list comes back empty.
            var rows = await conn.QueryAsync<GrammarMastery>(@"
SELECT mastery_id         AS MasteryId,
       student_id         AS StudentId,
       tag_code           AS TagCode,
       mastery            AS Mastery,
       next_review_unit   AS NextReviewUnit,
       last_reviewed_unit AS LastReviewedUnit
FROM DATA_GRAMMAR_MASTERY
WHERE student_id = (SELECT student_id FROM DATA_GRAMMAR_RESULT WHERE result_id = @resultId)",
                new { resultId });
            return rows.ToList();
        }

        /// <summary>
        /// 특정 결과 ID 기준 채점 로그 조회 (채점 결과창 표시용)
        /// </summary>
        public async Task<List<GrammarLogEntry>> GetGrammarLogsByResultIdAsync(long resultId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Log rows are returned ordered by log_id ascending, restricted to the given result.
            var rows = await conn.QueryAsync<GrammarLogEntry>(@"
SELECT log_id         AS LogId,
       result_id      AS ResultId,
       grammar_id     AS GrammarId,
       exam_step      AS ExamStep,
       is_correct     AS IsCorrect,
       student_answer AS StudentAnswer,
       answered_at    AS AnsweredAt
FROM DATA_GRAMMAR_LOG
WHERE result_id = @resultId
ORDER BY log_id ASC",
                new { resultId });
            return rows.ToList();
        }

        // ══════════════════════════════════════════════════════
        // Syntax 모듈 전용 쓰기 메서드
        // ══════════════════════════════════════════════════════

        /// <summary>
        /// 구문 채점 결과 저장 (DATA_SYNTAX_RESULT)
        /// - scoreReview  : 재시험 점수, 해당 없으면 null
        /// - scoreFinal   : 최고 점수
        /// </summary>
        public async Task<long> InsertSyntaxResultAsync(int studentId, int unitNo,
            int scoreFirst, int? scoreReview, int scoreFinal,
            int totalCount, int correctCount)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // The connection is opened explicitly, as in InsertGrammarResultAsync, so that
            // last_insert_rowid reads this connection's own insert.
            await conn.OpenAsync();
            // A null scoreReview is written as SQL NULL. scoreFinal is stored as passed in and is
            // not derived here.
            await conn.ExecuteAsync(@"INSERT INTO DATA_SYNTAX_RESULT (
    student_id, unit_no,
    score_first, score_review, score_final,
    total_count, correct_count,
    completed_at, is_sent
) VALUES (
    @studentId, @unitNo,
    @scoreFirst, @scoreReview, @scoreFinal,
    @totalCount, @correctCount,
    @completedAt, 0
)", new
            {
                studentId,
                unitNo,
                scoreFirst,
                scoreReview,
                scoreFinal,
                totalCount,
                correctCount,
                completedAt = DateTime.Now.ToString("o")
            });

            return await conn.ExecuteScalarAsync<long>("SELECT last_insert_rowid()");
        }

        /// <summary>
        /// 오늘 해당 학생+unit의 구문 결과 행 조회 (재시험 감지용)
        /// </summary>
        public async Task<SyntaxResultPending?> GetTodaySyntaxResultAsync(int studentId, int unitNo)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // This mirrors the grammar same-day lookup. score_review is not selected, so the
            // returned row carries no review score.
            return await conn.QueryFirstOrDefaultAsync<SyntaxResultPending>(@"
SELECT result_id     AS ResultId,
       student_id    AS StudentId,
       unit_no       AS UnitNo,
       score_first   AS ScoreFirst,
       score_final   AS ScoreFinal,
       total_count   AS TotalCount,
       correct_count AS CorrectCount,
       completed_at  AS CompletedAt
FROM DATA_SYNTAX_RESULT
WHERE student_id = @studentId
  AND unit_no    = @unitNo
  AND date(completed_at, 'localtime') = date('now', 'localtime')
ORDER BY completed_at DESC
LIMIT 1",
                new { studentId, unitNo });
        }

        /// <summary>
        /// 구문 재시험 시 결과 행 갱신
        /// - scoreReview : 재시험 점수 (조건 미충족 시 null)
        /// - scoreFinal  : 갱신된 최고점
        /// → is_sent = 0 초기화 → 다음 전송에 포함
        /// </summary>
        public async Task UpdateSyntaxResultScoreAsync(long resultId,
            int scoreFirst, int? scoreReview, int scoreFinal, int correctCount)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Unlike the grammar update, this also rewrites score_review, so passing null clears a
            // stored review score. The unsent reset and the refreshed completed_at work as in
            // UpdateGrammarResultScoreAsync.
            await conn.ExecuteAsync(@"
UPDATE DATA_SYNTAX_RESULT
SET score_first   = @scoreFirst,
    score_review  = @scoreReview,
    score_final   = @scoreFinal,
    correct_count = @correctCount,
    is_sent       = 0,
    sent_at       = NULL,
    completed_at  = @now
WHERE result_id = @resultId",
                new { resultId, scoreFirst, scoreReview, scoreFinal, correctCount, now = DateTime.Now.ToString("o") });
        }

        /// <summary>
        /// 구문 채점 로그 저장 (DATA_SYNTAX_LOG + DATA_SYNTAX_LOG_CHUNK)
        /// - log.Chunks : Chunk 로그도 함께 저장
        /// </summary>
        public async Task InsertSyntaxLogsAsync(long resultId, int studentId, List<SyntaxLogEntry> logs)
        {
            using var conn = new SqliteConnection(ConnectionString);
            await conn.OpenAsync();
            // One transaction covers every sentence log and all of its chunk rows, so a failure
            // anywhere rolls back the whole batch before the exception is rethrown.
            using var transaction = await conn.BeginTransactionAsync();
            try
            {
                foreach (var log in logs)
                {
                    await conn.ExecuteAsync(@"INSERT INTO DATA_SYNTAX_LOG (
    result_id, student_id, sentence_id,
    list_type, step_type, tag_code,
    is_correct, syntax_score, kor_score, sentence_score,
    answered_at
) VALUES (
    @resultId, @studentId, @sentenceId,
    @listType, @stepType, @tagCode,
    @isCorrect, @syntaxScore, @korScore, @sentenceScore,
    @answeredAt
)", new
                    {
                        resultId,
                        studentId,
                        sentenceId = log.SentenceId,
                        listType = log.ListType,
                        stepType = log.StepType,
                        tagCode = log.TagCode,
                        isCorrect = log.IsCorrect ? 1 : 0,
                        syntaxScore = log.SyntaxScore,
                        korScore = log.KorScore,
                        sentenceScore = log.SentenceScore,
                        answeredAt = DateTime.Now.ToString("o")
                    }, transaction: transaction);

                    // This must be read right after the sentence insert and before any chunk
                    // insert, because each chunk insert replaces last_insert_rowid. Example: if a
                    // sentence log gets rowid 12, each of its chunks is written with log_id 12,
                    // and the next sentence's insert then sets a fresh id.
                    long logId = await conn.ExecuteScalarAsync<long>(
                        "SELECT last_insert_rowid()", transaction: transaction);

                    // Chunk 로그 저장
                    foreach (var chunk in log.Chunks)
                    {
                        // Chunk booleans are stored as 1 or 0. A log with an empty Chunks list
                        // writes only its sentence row.
                        await conn.ExecuteAsync(@"INSERT INTO DATA_SYNTAX_LOG_CHUNK (
    log_id, chunk_idx, chunk_code,
    student_chunk_words, syntax_correct,
    student_kor_input, kor_correct, kor_score,
    grade_step, answered_at
) VALUES (
    @logId, @chunkIdx, @chunkCode,
    @studentChunkWords, @syntaxCorrect,
    @studentKorInput, @korCorrect, @korScore,
    @gradeStep, @answeredAt
)", new
                        {
                            logId,
                            chunkIdx = chunk.ChunkIdx,
                            chunkCode = chunk.ChunkCode,
                            studentChunkWords = chunk.StudentChunkWords,
                            syntaxCorrect = chunk.SyntaxCorrect ? 1 : 0,
                            studentKorInput = chunk.StudentKorInput,
                            korCorrect = chunk.KorCorrect ? 1 : 0,
                            korScore = chunk.KorScore,
                            gradeStep = chunk.GradeStep,
                            answeredAt = DateTime.Now.ToString("o")
                        }, transaction: transaction);
                    }
                }
                await transaction.CommitAsync();
            }
            catch { await transaction.RollbackAsync(); throw; }
        }

        /// <summary>
        /// 구문 현재 레벨 조회 (DATA_USER_LOC.current_unit_id)
        /// DATA_USER_LOC에 SYNTAX 행이 없으면 행을 생성하고 1 반환
        /// </summary>
        public async Task<int> GetSyntaxCurrentUnitIdAsync(int studentId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Reading the value as int? lets a missing SYNTAX row show up as null, which triggers
            // the row creation below.
            int? unitId = await conn.QueryFirstOrDefaultAsync<int?>(@"
SELECT current_unit_id
FROM DATA_USER_LOC
WHERE student_id = @studentId
  AND module_name = 'SYNTAX'", new { studentId });

            // The row is created so that later reads and UpdateSyntaxCurrentUnitIdAsync find an
            // existing row. OR IGNORE skips the insert without an error if a constraint rejects
            // it.
            if (unitId == null)
            {
                // 구문 첫 시도 — DATA_USER_LOC에 SYNTAX 행 생성 (unit_id = 1 기본값)
                await conn.ExecuteAsync(@"INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id)
VALUES
    (@studentId, 'SYNTAX', 1, 1)", new { studentId });
                return 1;
            }
            return unitId.Value;
        }

        /// <summary>
        /// 구문 레벨 이동 시 DATA_USER_LOC.current_unit_id 갱신
        /// </summary>
        public async Task UpdateSyntaxCurrentUnitIdAsync(int studentId, int nextUnitId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // This changes nothing when no SYNTAX row exists. GetSyntaxCurrentUnitIdAsync and
            // GetSyntaxProgressAsync both create that row when it is missing.
            await conn.ExecuteAsync(@"
UPDATE DATA_USER_LOC
SET current_unit_id = @nextUnitId,
    updated_at      = @now
WHERE student_id  = @studentId
  AND module_name = 'SYNTAX'",
                new { studentId, nextUnitId, now = DateTime.Now.ToString("o") });
        }

        /// <summary>
        /// 구문 현재 진행 상태 조회 (unit / step / curWordNo)
        /// </summary>
        public async Task<(int unitId, int step, int wordNo)> GetSyntaxProgressAsync(int studentId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Unit, step and word position are read in one query, and a null row means the student
            // has no SYNTAX entry yet.
            var row = await conn.QueryFirstOrDefaultAsync<SyntaxProgressDto>(@"
SELECT current_unit_id, current_step, current_word_no
FROM DATA_USER_LOC
WHERE student_id = @studentId
  AND module_name = 'SYNTAX'",
                new { studentId });

            if (row == null)
            {
                // The starting row sets unit 1 and step 0 but leaves current_word_no out of the
                // insert.
                await conn.ExecuteAsync(@"INSERT OR IGNORE INTO DATA_USER_LOC
    (student_id, module_name, current_level, current_unit_id, current_step)
VALUES
    (@studentId, 'SYNTAX', 1, 1, 0)", new { studentId });
                // The row is not read back, so a new student gets (1, 0, 0), with 0 reported for
                // the word position.
                return (1, 0, 0);
            }
            return (row.CurrentUnitId, row.CurrentStep, row.CurrentWordNo);
        }
    }
}
