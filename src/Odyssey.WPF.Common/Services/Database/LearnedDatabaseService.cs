/*
 * Keeps answers the app has learned in a local SQLite file under the app data folder, in five
 * tables: Korean answers for syntax and reading chunks, English answers for writing sentences,
 * grammar item answers, and Korean synonym meanings for words. InitializeAsync has to run before
 * any other method, because it creates the tables and indexes that every other query expects. Each
 * method then opens its own short-lived connection, runs one Dapper statement and disposes it, so
 * only the file path is shared between calls. Inserts use INSERT OR IGNORE against each table's
 * UNIQUE key, so recording the same answer twice adds nothing. For reading, writing, grammar and
 * word synonyms, a pending query returns rows with is_synced_to_hq = 0 and a mark method flags one
 * row by seq once the caller has handled it.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Constants;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Odyssey.WPF.Common.Services.Database;

/// <summary>
/// Holds no open connection or cache between calls, so several callers can use one instance;
/// SQLite's own file locking is what orders their writes.
/// </summary>
public class LearnedDatabaseService
{
    /// <summary>
    /// Full path of the database file, fixed in the constructor and read only through
    /// ConnectionString.
    /// </summary>
    private readonly string _dbPath;
    /// <summary>
    /// Rebuilt on each access; every method creates a new SqliteConnection from it, so a connection
    /// never outlives the method that made it.
    /// </summary>
    private string ConnectionString => $"Data Source={_dbPath}";

    public LearnedDatabaseService()
    {
        // CreateDirectory does nothing if the folder already exists. It runs here because opening
        // the database can create the file but not a missing parent folder, and the constructor
        // itself never touches the database.
        Directory.CreateDirectory(AppConfig.AppDataFolder);
        _dbPath = Path.Combine(AppConfig.AppDataFolder, AppConfig.LearnedDbFileName);
    }

    // ─────────────────────────────────────────────────────────────────────────────
    // 초기화
    // ─────────────────────────────────────────────────────────────────────────────
    public async Task InitializeAsync()
    {
        // This method opens the connection once and keeps it open, so all the schema statements
        // below run on the same connection instead of each call opening and closing one.
        using var conn = new SqliteConnection(ConnectionString);
        await conn.OpenAsync();

        // Sets user_version to 1 on every call, whatever it held before; nothing in this class
        // reads it back.
        await conn.ExecuteAsync("PRAGMA user_version = 1;");

        // Syntax answers are kept per chunk of a sentence. list_type is part of the UNIQUE key, so
        // the same kor_input for the same chunk can be stored once under '-' and once under
        // 'REVIEW'. score may only be 50 or 100. The IF NOT EXISTS clauses make the whole method
        // safe to call again on an existing file, but they also mean a table that already exists
        // is never changed to a newer definition.
        await conn.ExecuteAsync(@"
CREATE TABLE IF NOT EXISTS LEARNED_SYNTAX_KOR_ANSWER (
    seq              INTEGER PRIMARY KEY AUTOINCREMENT,
    course_id        INTEGER NOT NULL,
    unit_id          INTEGER NOT NULL,
    sentence_id      INTEGER NOT NULL,
    chunk_idx        INTEGER NOT NULL,
    kor_input        TEXT    NOT NULL,
    score            INTEGER NOT NULL CHECK(score IN (50, 100)),
    list_type        TEXT    NOT NULL CHECK(list_type IN ('-', 'REVIEW')),
    source           TEXT    NOT NULL CHECK(source IN ('AUTO', 'ADMIN')),
    student_id       INTEGER,
    academy_id       INTEGER,
    is_synced_to_hq  INTEGER NOT NULL DEFAULT 0,
    is_promoted      INTEGER NOT NULL DEFAULT 0,
    created_dt       TEXT    NOT NULL,
    UNIQUE (course_id, unit_id, sentence_id, chunk_idx, kor_input, list_type)
);");

        // Leads with sentence_id, so the per-sentence lookups, which also filter on course and
        // unit, can narrow rows by sentence and list type.
        await conn.ExecuteAsync(@"CREATE INDEX IF NOT EXISTS idx_learned_syntax_lookup
    ON LEARNED_SYNTAX_KOR_ANSWER(sentence_id, chunk_idx, list_type);");

        // Serves the pending queries, which filter on is_synced_to_hq = 0.
        await conn.ExecuteAsync(@"CREATE INDEX IF NOT EXISTS idx_learned_syntax_sync
    ON LEARNED_SYNTAX_KOR_ANSWER(is_synced_to_hq);");

        // The reading table has the same shape as the syntax table, but list_type is pinned to '-'
        // by both its default and a CHECK. For that reason list_type is left out of the UNIQUE
        // key.
        await conn.ExecuteAsync(@"
CREATE TABLE IF NOT EXISTS LEARNED_READING_KOR_ANSWER (
    seq              INTEGER PRIMARY KEY AUTOINCREMENT,
    course_id        INTEGER NOT NULL,
    unit_id          INTEGER NOT NULL,
    sentence_id      INTEGER NOT NULL,
    chunk_idx        INTEGER NOT NULL,
    kor_input        TEXT    NOT NULL,
    score            INTEGER NOT NULL CHECK(score IN (50, 100)),
    list_type        TEXT    NOT NULL DEFAULT '-' CHECK(list_type = '-'),
    source           TEXT    NOT NULL CHECK(source IN ('AUTO', 'ADMIN')),
    student_id       INTEGER,
    academy_id       INTEGER,
    is_synced_to_hq  INTEGER NOT NULL DEFAULT 0,
    is_promoted      INTEGER NOT NULL DEFAULT 0,
    created_dt       TEXT    NOT NULL,
    UNIQUE (course_id, unit_id, sentence_id, chunk_idx, kor_input)
);");

        await conn.ExecuteAsync(@"CREATE INDEX IF NOT EXISTS idx_learned_reading_lookup
    ON LEARNED_READING_KOR_ANSWER(sentence_id, chunk_idx);");

        await conn.ExecuteAsync(@"CREATE INDEX IF NOT EXISTS idx_learned_reading_sync
    ON LEARNED_READING_KOR_ANSWER(is_synced_to_hq);");

        // Writing answers cover a whole sentence, so there is no chunk_idx, and only a score of
        // 100 passes the CHECK. The UNIQUE key is course, unit, sentence and the exact English
        // text, so two inputs that differ only by case or spacing are stored as separate rows.
        await conn.ExecuteAsync(@"
CREATE TABLE IF NOT EXISTS LEARNED_WRITING_ENG_ANSWER (
    seq              INTEGER PRIMARY KEY AUTOINCREMENT,
    course_id        INTEGER NOT NULL,
    unit_id           INTEGER NOT NULL,
    sentence_id      INTEGER NOT NULL,
    eng_input        TEXT    NOT NULL,
    score            INTEGER NOT NULL CHECK(score = 100),
    list_type        TEXT    NOT NULL DEFAULT '-' CHECK(list_type = '-'),
    source           TEXT    NOT NULL CHECK(source IN ('AUTO', 'ADMIN')),
    student_id       INTEGER,
    academy_id       INTEGER,
    is_synced_to_hq  INTEGER NOT NULL DEFAULT 0,
    is_promoted      INTEGER NOT NULL DEFAULT 0,
    created_dt       TEXT    NOT NULL,
    UNIQUE (course_id, unit_id, sentence_id, eng_input)
);");

        await conn.ExecuteAsync(@"CREATE INDEX IF NOT EXISTS idx_learned_writing_lookup
    ON LEARNED_WRITING_ENG_ANSWER(sentence_id);");

        await conn.ExecuteAsync(@"CREATE INDEX IF NOT EXISTS idx_learned_writing_sync
    ON LEARNED_WRITING_ENG_ANSWER(is_synced_to_hq);");

        // Grammar answers are keyed by item, direction and example and have no list_type column.
        // example defaults to an empty string, and that string takes part in the UNIQUE key, so an
        // empty example counts as a distinct value that can repeat only once.
        await conn.ExecuteAsync(@"
CREATE TABLE IF NOT EXISTS LEARNED_GRAMMAR_ANSWER (
    seq              INTEGER PRIMARY KEY AUTOINCREMENT,
    course_id        INTEGER NOT NULL,
    unit_id          INTEGER NOT NULL,
    item_id          INTEGER NOT NULL,
    direction        TEXT    NOT NULL,
    example          TEXT    NOT NULL DEFAULT '',
    answer_input     TEXT    NOT NULL,
    score            INTEGER NOT NULL CHECK(score = 100),
    source           TEXT    NOT NULL CHECK(source IN ('AUTO', 'ADMIN')),
    student_id       INTEGER,
    academy_id       INTEGER,
    is_synced_to_hq  INTEGER NOT NULL DEFAULT 0,
    is_promoted      INTEGER NOT NULL DEFAULT 0,
    created_dt       TEXT    NOT NULL,
    UNIQUE (course_id, unit_id, item_id, direction, example, answer_input)
);");

        await conn.ExecuteAsync(@"CREATE INDEX IF NOT EXISTS idx_learned_grammar_lookup
    ON LEARNED_GRAMMAR_ANSWER(item_id);");

        await conn.ExecuteAsync(@"CREATE INDEX IF NOT EXISTS idx_learned_grammar_sync
    ON LEARNED_GRAMMAR_ANSWER(is_synced_to_hq);");

        // Synonyms belong to a word and one of its accepted meanings. They carry no course, unit,
        // student or academy columns, so a synonym learned anywhere applies to that word
        // everywhere.
        await conn.ExecuteAsync(@"
CREATE TABLE IF NOT EXISTS LEARNED_WORD_KOREAN_SYN (
    seq              INTEGER PRIMARY KEY AUTOINCREMENT,
    word_id          INTEGER NOT NULL,
    answer_meaning   TEXT    NOT NULL,
    syn_meaning      TEXT    NOT NULL,
    source           TEXT    NOT NULL CHECK(source IN ('AUTO', 'ADMIN')),
    is_synced_to_hq  INTEGER NOT NULL DEFAULT 0,
    is_promoted      INTEGER NOT NULL DEFAULT 0,
    created_dt       TEXT    NOT NULL,
    UNIQUE (word_id, answer_meaning, syn_meaning)
);");

        // Matches exactly the two columns that GetCachedWordSynonymsAsync filters on.
        await conn.ExecuteAsync(@"CREATE INDEX IF NOT EXISTS idx_learned_word_syn_lookup
    ON LEARNED_WORD_KOREAN_SYN(word_id, answer_meaning);");

        await conn.ExecuteAsync(@"CREATE INDEX IF NOT EXISTS idx_learned_word_syn_sync
    ON LEARNED_WORD_KOREAN_SYN(is_synced_to_hq);");
    }

    // ─────────────────────────────────────────────────────────────────────────────
    // Syntax 관련 메서드
    // ─────────────────────────────────────────────────────────────────────────────
    public async Task<List<LearnedKorEntry>> GetCachedAnswersAsync(
        int courseId, int unitId, int sentenceId, string listType)
    {
        // No explicit OpenAsync is needed here: Dapper opens a closed connection for the call and
        // closes it afterwards.
        using var conn = new SqliteConnection(ConnectionString);
        // Returns every stored chunk answer for one sentence within one list type, with ChunkIdx
        // on each row so the caller can group answers by chunk. There is no ORDER BY, so row order
        // is not guaranteed. An empty list means nothing has been learned for that sentence yet.
        // The AS aliases match the property names so Dapper can map each column.
        return (await conn.QueryAsync<LearnedKorEntry>(
            @"SELECT chunk_idx AS ChunkIdx,
       kor_input AS KorInput,
       score     AS Score
FROM LEARNED_SYNTAX_KOR_ANSWER
WHERE course_id   = @courseId
  AND unit_id     = @unitId
  AND sentence_id = @sentenceId
  AND list_type   = @listType",
            new { courseId, unitId, sentenceId, listType })).ToList();
    }

    /// <summary>
    /// The first row stored for a key wins. If kor_input was first stored with score 50, a later
    /// call with score 100 for the same course, unit, sentence, chunk, input and list type leaves
    /// the row at 50, with its original source. OR IGNORE also skips, without raising an error, a
    /// row that breaks a NOT NULL or CHECK rule, such as a score of 70 or a list type other than
    /// '-' or 'REVIEW'.
    /// </summary>
    public async Task InsertLearnedAsync(
        int courseId, int unitId, int sentenceId,
        int chunkIdx, string korInput, int score,
        string listType, string source,
        int? studentId, int? academyId)
    {
        using var conn = new SqliteConnection(ConnectionString);
        // created_dt is local time in a fixed-width year-first format, so sorting these strings
        // gives chronological order.
        await conn.ExecuteAsync(
            @"INSERT OR IGNORE INTO LEARNED_SYNTAX_KOR_ANSWER
    (course_id, unit_id, sentence_id, chunk_idx, kor_input, score,
     list_type, source, student_id, academy_id, created_dt)
VALUES
    (@courseId, @unitId, @sentenceId, @chunkIdx, @korInput, @score,
     @listType, @source, @studentId, @academyId, @createdDt)",
            new
            {
                courseId,
                unitId,
                sentenceId,
                chunkIdx,
                korInput,
                score,
                listType,
                source,
                studentId,
                academyId,
                createdDt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            });
    }

    // ─────────────────────────────────────────────────────────────────────────────
    // READING 학습 테이블 메서드
    // ─────────────────────────────────────────────────────────────────────────────
    public class LearnedKorEntry
    {
        /// <summary>
        /// Used by both the syntax and the reading lookups, since both tables return the same three
        /// columns.
        /// </summary>
        public int ChunkIdx { get; set; }
        public string KorInput { get; set; } = "";
        public int Score { get; set; }
    }

    /// <summary>
    /// Works like the syntax lookup, but takes no list type because reading rows only ever hold
    /// '-'.
    /// </summary>
    public async Task<List<LearnedKorEntry>> GetCachedReadingAnswersAsync(
        int courseId, int unitId, int sentenceId)
    {
        using var conn = new SqliteConnection(ConnectionString);
        return (await conn.QueryAsync<LearnedKorEntry>(
            @"SELECT chunk_idx AS ChunkIdx,
       kor_input AS KorInput,
       score     AS Score
FROM LEARNED_READING_KOR_ANSWER
WHERE course_id   = @courseId
  AND unit_id     = @unitId
  AND sentence_id = @sentenceId",
            new { courseId, unitId, sentenceId })).ToList();
    }

    /// <summary>
    /// list_type is written as the literal '-' because that is the only value the reading table's
    /// CHECK accepts. Duplicate and out-of-range rows are dropped in the same way as for syntax
    /// inserts.
    /// </summary>
    public async Task InsertReadingLearnedAsync(
        int courseId, int unitId, int sentenceId,
        int chunkIdx, string korInput, int score,
        string source, int? studentId, int? academyId)
    {
        using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync(
            @"INSERT OR IGNORE INTO LEARNED_READING_KOR_ANSWER
    (course_id, unit_id, sentence_id, chunk_idx, kor_input, score,
     list_type, source, student_id, academy_id, created_dt)
VALUES
    (@courseId, @unitId, @sentenceId, @chunkIdx, @korInput, @score,
     '-', @source, @studentId, @academyId, @createdDt)",
            new
            {
                courseId,
                unitId,
                sentenceId,
                chunkIdx,
                korInput,
                score,
                source,
                studentId,
                academyId,
                createdDt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            });
    }

    /// <summary>
    /// A complete reading row as it waits to be sent on. Seq is included so the caller can pass it
    /// back to MarkReadingLearnedSyncedAsync after handling the row.
    /// </summary>
    public class ReadingLearnedPending
    {
        /// <summary>
        /// long, because the seq rowid is a 64-bit integer.
        /// </summary>
        public long Seq { get; set; }
        public int CourseId { get; set; }
        public int UnitId { get; set; }
        public int SentenceId { get; set; }
        public int ChunkIdx { get; set; }
        public string KorInput { get; set; } = "";
        public int Score { get; set; }
        public string Source { get; set; } = "";
        /// <summary>
        /// Nullable because student_id and academy_id allow NULL.
        /// </summary>
        public int? StudentId { get; set; }
        public int? AcademyId { get; set; }
        public string CreatedDt { get; set; } = "";
    }

    /// <summary>
    /// Returns all unsynced reading rows at once, with no limit, oldest first by seq. Rows stay in
    /// this result until each one is marked, so a pass that stops partway repeats the unmarked rows
    /// on the next call.
    /// </summary>
    public async Task<List<ReadingLearnedPending>> GetPendingReadingLearnedAsync()
    {
        using var conn = new SqliteConnection(ConnectionString);
        return (await conn.QueryAsync<ReadingLearnedPending>(
            @"SELECT seq          AS Seq,
       course_id    AS CourseId,
       unit_id      AS UnitId,
       sentence_id  AS SentenceId,
       chunk_idx    AS ChunkIdx,
       kor_input    AS KorInput,
       score        AS Score,
       source       AS Source,
       student_id   AS StudentId,
       academy_id   AS AcademyId,
       created_dt   AS CreatedDt
FROM LEARNED_READING_KOR_ANSWER
WHERE is_synced_to_hq = 0
ORDER BY seq ASC")).ToList();
    }

    /// <summary>
    /// Flags one row by its seq. An unknown seq updates nothing and raises no error, and marking an
    /// already marked row leaves it unchanged. The flag is never reset here, so a marked row drops
    /// out of the pending query for good.
    /// </summary>
    public async Task MarkReadingLearnedSyncedAsync(long seq)
    {
        using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync(
            @"UPDATE LEARNED_READING_KOR_ANSWER
SET is_synced_to_hq = 1
WHERE seq = @seq",
            new { seq });
    }

    // ─────────────────────────────────────────────────────────────────────────────
    // WRITING 학습 테이블 메서드
    // ─────────────────────────────────────────────────────────────────────────────
    public class LearnedEngEntry
    {
        /// <summary>
        /// Holds no chunk index, because writing answers are stored for the whole sentence.
        /// </summary>
        public string EngInput { get; set; } = "";
        public int Score { get; set; }
    }

    /// <summary>
    /// Returns every stored English answer for one sentence, in no guaranteed order, or an empty
    /// list if none has been stored.
    /// </summary>
    public async Task<List<LearnedEngEntry>> GetCachedWritingAnswersAsync(
        int courseId, int unitId, int sentenceId)
    {
        using var conn = new SqliteConnection(ConnectionString);
        return (await conn.QueryAsync<LearnedEngEntry>(
            @"SELECT eng_input AS EngInput,
       score     AS Score
FROM LEARNED_WRITING_ENG_ANSWER
WHERE course_id   = @courseId
  AND unit_id     = @unitId
  AND sentence_id = @sentenceId",
            new { courseId, unitId, sentenceId })).ToList();
    }

    /// <summary>
    /// Only a score of 100 fits the writing table, so calls with any other score, or a repeat of an
    /// English text already stored for the sentence, add no row.
    /// </summary>
    public async Task InsertWritingLearnedAsync(
        int courseId, int unitId, int sentenceId,
        string engInput, int score,
        string source, int? studentId, int? academyId)
    {
        using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync(
            @"INSERT OR IGNORE INTO LEARNED_WRITING_ENG_ANSWER
    (course_id, unit_id, sentence_id, eng_input, score,
     list_type, source, student_id, academy_id, created_dt)
VALUES
    (@courseId, @unitId, @sentenceId, @engInput, @score,
     '-', @source, @studentId, @academyId, @createdDt)",
            new
            {
                courseId,
                unitId,
                sentenceId,
                engInput,
                score,
                source,
                studentId,
                academyId,
                createdDt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            });
    }

    /// <summary>
    /// The same as ReadingLearnedPending but with the English input and no chunk index; Seq is what
    /// MarkWritingLearnedSyncedAsync expects.
    /// </summary>
    public class WritingLearnedPending
    {
        public long Seq { get; set; }
        public int CourseId { get; set; }
        public int UnitId { get; set; }
        public int SentenceId { get; set; }
        public string EngInput { get; set; } = "";
        public int Score { get; set; }
        public string Source { get; set; } = "";
        public int? StudentId { get; set; }
        public int? AcademyId { get; set; }
        public string CreatedDt { get; set; } = "";
    }

    /// <summary>
    /// Returns all unsynced writing rows, oldest first, with no limit.
    /// </summary>
    public async Task<List<WritingLearnedPending>> GetPendingWritingLearnedAsync()
    {
        using var conn = new SqliteConnection(ConnectionString);
        return (await conn.QueryAsync<WritingLearnedPending>(
            @"SELECT seq          AS Seq,
       course_id    AS CourseId,
       unit_id      AS UnitId,
       sentence_id  AS SentenceId,
       eng_input    AS EngInput,
       score        AS Score,
       source       AS Source,
       student_id   AS StudentId,
       academy_id   AS AcademyId,
       created_dt   AS CreatedDt
FROM LEARNED_WRITING_ENG_ANSWER
WHERE is_synced_to_hq = 0
ORDER BY seq ASC")).ToList();
    }

    /// <summary>
    /// Same contract as the reading mark: a seq that is unknown or already marked changes nothing.
    /// </summary>
    public async Task MarkWritingLearnedSyncedAsync(long seq)
    {
        using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync(
            @"UPDATE LEARNED_WRITING_ENG_ANSWER
SET is_synced_to_hq = 1
WHERE seq = @seq",
            new { seq });
    }

    // ─────────────────────────────────────────────────────────────────────────────
    // GRAMMAR 학습 테이블 메서드
    // ─────────────────────────────────────────────────────────────────────────────
    public class LearnedGrammarEntry
    {
        /// <summary>
        /// Direction and Example are returned alongside the answer, because one item can hold
        /// answers for several directions and examples.
        /// </summary>
        public string Direction { get; set; } = "";
        public string Example { get; set; } = "";
        public string AnswerInput { get; set; } = "";
        public int Score { get; set; }
    }

    /// <summary>
    /// Filters only by course, unit and item and returns every direction and example stored for
    /// them, so the caller chooses the matching direction and example itself.
    /// </summary>
    public async Task<List<LearnedGrammarEntry>> GetCachedGrammarAnswersAsync(
        int courseId, int unitId, int itemId)
    {
        using var conn = new SqliteConnection(ConnectionString);
        return (await conn.QueryAsync<LearnedGrammarEntry>(
            @"SELECT direction    AS Direction,
       example      AS Example,
       answer_input AS AnswerInput,
       score        AS Score
FROM LEARNED_GRAMMAR_ANSWER
WHERE course_id = @courseId
  AND unit_id   = @unitId
  AND item_id   = @itemId",
            new { courseId, unitId, itemId })).ToList();
    }

    /// <summary>
    /// The example column is always listed in the insert, so its empty-string default never applies
    /// here. A null example is bound as NULL, breaks NOT NULL and, like a score other than 100 or a
    /// duplicate key, is skipped by OR IGNORE.
    /// </summary>
    public async Task InsertGrammarLearnedAsync(
        int courseId, int unitId, int itemId,
        string direction, string example, string answerInput,
        int score, string source, int? studentId, int? academyId)
    {
        using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync(
            @"INSERT OR IGNORE INTO LEARNED_GRAMMAR_ANSWER
    (course_id, unit_id, item_id, direction, example, answer_input,
     score, source, student_id, academy_id, created_dt)
VALUES
    (@courseId, @unitId, @itemId, @direction, @example, @answerInput,
     @score, @source, @studentId, @academyId, @createdDt)",
            new
            {
                courseId,
                unitId,
                itemId,
                direction,
                example,
                answerInput,
                score,
                source,
                studentId,
                academyId,
                createdDt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            });
    }

    /// <summary>
    /// Unsynced grammar row with the full key and Seq, for sending on and then passing to
    /// MarkGrammarLearnedSyncedAsync.
    /// </summary>
    public class GrammarLearnedPending
    {
        public long Seq { get; set; }
        public int CourseId { get; set; }
        public int UnitId { get; set; }
        public int ItemId { get; set; }
        public string Direction { get; set; } = "";
        public string Example { get; set; } = "";
        public string AnswerInput { get; set; } = "";
        public int Score { get; set; }
        public string Source { get; set; } = "";
        public int? StudentId { get; set; }
        public int? AcademyId { get; set; }
        public string CreatedDt { get; set; } = "";
    }

    /// <summary>
    /// Returns every unsynced grammar row, oldest first, with no limit.
    /// </summary>
    public async Task<List<GrammarLearnedPending>> GetPendingGrammarLearnedAsync()
    {
        using var conn = new SqliteConnection(ConnectionString);
        return (await conn.QueryAsync<GrammarLearnedPending>(
            @"SELECT seq          AS Seq,
       course_id    AS CourseId,
       unit_id      AS UnitId,
       item_id      AS ItemId,
       direction    AS Direction,
       example      AS Example,
       answer_input AS AnswerInput,
       score        AS Score,
       source       AS Source,
       student_id   AS StudentId,
       academy_id   AS AcademyId,
       created_dt   AS CreatedDt
FROM LEARNED_GRAMMAR_ANSWER
WHERE is_synced_to_hq = 0
ORDER BY seq ASC")).ToList();
    }

    /// <summary>
    /// Flags a single grammar row; a seq that is missing or already marked has no effect.
    /// </summary>
    public async Task MarkGrammarLearnedSyncedAsync(long seq)
    {
        using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync(
            @"UPDATE LEARNED_GRAMMAR_ANSWER
SET is_synced_to_hq = 1
WHERE seq = @seq",
            new { seq });
    }

    // ─────────────────────────────────────────────────────────────────────────────
    // WORD_SYN 학습 테이블 메서드
    // ─────────────────────────────────────────────────────────────────────────────
    public class LearnedWordSynEntry
    {
        /// <summary>
        /// Only the synonym text is returned, since the caller already knows the word and meaning
        /// it searched for.
        /// </summary>
        public string SynMeaning { get; set; } = "";
    }

    /// <summary>
    /// Matching on answerMeaning is exact text equality, so the caller must pass the meaning
    /// exactly as it was stored.
    /// </summary>
    public async Task<List<LearnedWordSynEntry>> GetCachedWordSynonymsAsync(
        int wordId, string answerMeaning)
    {
        using var conn = new SqliteConnection(ConnectionString);
        return (await conn.QueryAsync<LearnedWordSynEntry>(
            @"SELECT syn_meaning AS SynMeaning
FROM LEARNED_WORD_KOREAN_SYN
WHERE word_id        = @wordId
  AND answer_meaning = @answerMeaning",
            new { wordId, answerMeaning })).ToList();
    }

    /// <summary>
    /// Stores no student or academy, unlike the answer tables. A pair of word and meaning can gain
    /// many synonyms, but each synonym only once.
    /// </summary>
    public async Task InsertWordSynonymAsync(
        int wordId, string answerMeaning, string synMeaning, string source)
    {
        using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync(
            @"INSERT OR IGNORE INTO LEARNED_WORD_KOREAN_SYN
    (word_id, answer_meaning, syn_meaning, source, created_dt)
VALUES
    (@wordId, @answerMeaning, @synMeaning, @source, @createdDt)",
            new
            {
                wordId,
                answerMeaning,
                synMeaning,
                source,
                createdDt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            });
    }

    /// <summary>
    /// Carries only the columns the word synonym table has, with Seq kept for the mark step.
    /// </summary>
    public class WordSynPending
    {
        public long Seq { get; set; }
        public int WordId { get; set; }
        public string AnswerMeaning { get; set; } = "";
        public string SynMeaning { get; set; } = "";
        public string Source { get; set; } = "";
        public string CreatedDt { get; set; } = "";
    }

    /// <summary>
    /// Returns all unsynced synonym rows, oldest first.
    /// </summary>
    public async Task<List<WordSynPending>> GetPendingWordSynonymsAsync()
    {
        using var conn = new SqliteConnection(ConnectionString);
        return (await conn.QueryAsync<WordSynPending>(
            @"SELECT seq            AS Seq,
       word_id        AS WordId,
       answer_meaning AS AnswerMeaning,
       syn_meaning    AS SynMeaning,
       source         AS Source,
       created_dt     AS CreatedDt
FROM LEARNED_WORD_KOREAN_SYN
WHERE is_synced_to_hq = 0
ORDER BY seq ASC")).ToList();
    }

    /// <summary>
    /// Marks one synonym row as synced by seq. Unknown or already marked seq values leave the table
    /// unchanged.
    /// </summary>
    public async Task MarkWordSynonymSyncedAsync(long seq)
    {
        using var conn = new SqliteConnection(ConnectionString);
        await conn.ExecuteAsync(
            @"UPDATE LEARNED_WORD_KOREAN_SYN
SET is_synced_to_hq = 1
WHERE seq = @seq",
            new { seq });
    }
}
