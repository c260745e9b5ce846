/*
 * Reads learning content from the app's SQLite content database, strictly read-only, through
 * Dapper, and maps rows onto the content model types by column aliases or by underscore-to-Pascal
 * name matching. Every query method builds a new connection from one lazily built connection
 * string, runs one or two parameterized SELECTs, and disposes the connection. The connection
 * string depends on the file's first bytes: a file without the plain SQLite header is opened with
 * a key from ContentKeyStore. That string is built once and then cached, so after the key or file
 * changes, ResetConnectionCache must run before the next call. TryOpenAsync can be called first to
 * check that the file opens at all. Lookups return empty lists, null, zero or a fixed fallback
 * when no row matches, and the by-id batch methods skip the database entirely for an empty id
 * list.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Constants;
using Odyssey.WPF.Common.Models.Content.Word;
using Odyssey.WPF.Common.Models.Content.Grammar;
using Odyssey.WPF.Common.Models.Content.Syntax;
using Odyssey.WPF.Common.Models.Content.Common;
using Odyssey.WPF.Common.Models.Content.Reading;
using Odyssey.WPF.Common.Models.Content.Speaking;
using Odyssey.WPF.Common.Models.Content.Writing;
using Odyssey.WPF.Common.Models.Content.Listening;
using Odyssey.WPF.Common.Models.Content.LevelTest;
using Odyssey.WPF.Common.Models.Content.Ebooks;
using Odyssey.WPF.Common.Services.Security;
using System.IO;

namespace Odyssey.WPF.Common.Services.Database
{
    /// <summary>
    /// Holds no state besides the path and the cached connection string, so one instance can serve
    /// every content screen. Each query method creates its own SqliteConnection in a using
    /// declaration and hands it to Dapper closed; Dapper opens it for the call and the using
    /// disposes it when the method returns.
    /// </summary>
    public class ContentDatabaseService
    {
        /// <summary>
        /// Full path of the content database, fixed at construction from the AppConfig folder and
        /// file name. Both the header probe in IsEncrypted and the Data Source of every connection
        /// use it.
        /// </summary>
        private readonly string _dbPath;

        // 앱 수명 동안 고정되는 연결 문자열 — 한 번 구성 후 재사용
        private string _cachedConnectionString;
        /// <summary>
        /// Built on first access and reused after that, so the file-header probe and
        /// ContentKeyStore.Load run only once until ResetConnectionCache sets the backing field to
        /// null again.
        /// </summary>
        private string ConnectionString =>
            _cachedConnectionString ?? (_cachedConnectionString = BuildConnectionString());

        /// <summary>
        /// Touches no file: the database is first probed when TryOpenAsync or a query first reads
        /// ConnectionString.
        /// </summary>
        public ContentDatabaseService()
        {
            // This is a static, process-wide Dapper switch, so it also changes every other Dapper
            // mapping in the process. It lets a column such as word_id fill a WordId property with
            // no alias, and the word-list queries rely on that because they select bare column
            // names.
            DefaultTypeMap.MatchNamesWithUnderscores = true;
            _dbPath = Path.Combine(AppConfig.ContentDbFolder, AppConfig.ContentDbFileName);
        }

        /// <summary>
        /// Produces "Data Source=&lt;path&gt;;Mode=ReadOnly", and appends ";Password=&lt;key&gt;"
        /// only when the file does not start with the plain SQLite header and the stored key is
        /// non-empty. An absent file counts as unencrypted, so it gets no password, and any query
        /// against it then fails when the connection opens.
        /// </summary>
        private string BuildConnectionString()
        {
            // ReadOnly mode keeps the connection from writing to or creating the content file.
            // Every statement in this class is a SELECT.
            var connectionString = $"Data Source={_dbPath};Mode=ReadOnly";
            if (IsEncrypted(_dbPath))
            {
                var key = ContentKeyStore.Load();
                // A null or empty key leaves the password off. An encrypted file then fails to
                // open, and TryOpenAsync reports false rather than throwing.
                if (!string.IsNullOrEmpty(key))
                    connectionString += $";Password={key}";
            }
            return connectionString;
        }

        // 키 교체 등으로 연결 문자열이 바뀌었을 때 캐시 초기화
        public void ResetConnectionCache() => _cachedConnectionString = null;

        // DB 파일 열기 시도 — 성공 시 true, 키 불일치·잠김·없음 시 false
        public async Task<bool> TryOpenAsync()
        {
            // The result comes from a real read, not just from opening the connection. Counting
            // sqlite_master makes the engine read the schema, and that is where a wrong key or a
            // non-database file raises an error. Every exception becomes false. The connection
            // string built here stays cached, so after a failure caused by the key, call
            // ResetConnectionCache before retrying.
            try
            {
                // An absent file returns false before ConnectionString is read, so no connection
                // string is cached for it. If the file appears later, the next call probes it
                // fresh.
                if (!File.Exists(_dbPath)) return false;
                using var conn = new SqliteConnection(ConnectionString);
                // The count itself is discarded; only whether the query throws matters.
                await conn.ExecuteScalarAsync<long>("SELECT COUNT(*) FROM sqlite_master");
                return true;
            }
            catch (Exception) { return false; }
        }

        // 파일 앞 16바이트가 SQLite 헤더이면 평문, 아니면 암호화
        private static bool IsEncrypted(string path)
        {
            // An absent file, any I/O error, or a file shorter than 16 bytes all count as not
            // encrypted. Only a readable file whose leading bytes differ from the SQLite header
            // text gets a password.
            try
            {
                if (!File.Exists(path)) return false;
                // FileShare.ReadWrite lets the probe read the header even while another handle,
                // such as an open SQLite connection, holds the file.
                using var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                var header = new byte[16];
                // If one Read returns fewer than 16 bytes, the method yields false, the same
                // answer as for a plain database.
                if (fs.Read(header, 0, header.Length) < header.Length) return false;
                // A plain SQLite file begins with the 16-byte header "SQLite format 3" plus a NUL,
                // so StartsWith is true and the method returns false. The prefix is 15 characters,
                // so only the first 15 bytes decide. Any other prefix, including encrypted bytes,
                // returns true.
                return !global::System.Text.Encoding.ASCII.GetString(header).StartsWith("SQLite format 3");
            }
            catch { return false; }
        }

        /// <summary>
        /// Pages through one course's words in word_id order. startNo is 1-based: startNo 21 with
        /// count 10 becomes OFFSET 20 LIMIT 10, which returns the 21st to 30th words. level is
        /// matched against CONTENT_WORD_COURSE.course, not course_id. GetTotalWordCountAsync uses
        /// the same joins and filter, so its result is the highest word position a caller can page
        /// to.
        /// </summary>
        public async Task<List<WordItem>> GetWordsByRangeAsync(int level, int startNo, int count)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // None of the columns has an alias, so filling WordItem depends on the
            // MatchNamesWithUnderscores switch set in the constructor.
            var sql = @"SELECT w.word_id, w.unit_id, w.word, w.meaning,
       w.part_of_speech,
       w.audio_url, w.image_url, w.video_url,
       w.etymology_split, w.etymology_hints, w.syllable_split
FROM CONTENT_WORD_LIST w
INNER JOIN CONTENT_WORD_UNIT u   ON u.unit_id   = w.unit_id
INNER JOIN CONTENT_WORD_COURSE c ON c.course_id = u.course_id
WHERE c.course = @level
ORDER BY w.word_id
LIMIT @count OFFSET @offset";
            // The offset is derived here rather than passed in, so callers keep the 1-based
            // numbering used by startNo.
            return (await conn.QueryAsync<WordItem>(sql, new {
                level  = level,
                count  = count,
                offset = startNo - 1
            })).ToList();
        }

        public async Task<List<WordItem>> GetWordsByIdsAsync(List<int> wordIds)
        {
            if (wordIds.Count == 0) return new List<WordItem>();
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT word_id, unit_id, word, meaning,
       part_of_speech,
       audio_url, image_url, video_url,
       etymology_split, etymology_hints, syllable_split
FROM CONTENT_WORD_LIST
WHERE word_id IN @ids";
            // Duplicate ids in the input still yield each matching row only once, because IN tests
            // membership.
            return (await conn.QueryAsync<WordItem>(sql, new { ids = wordIds })).ToList();
        }

        /// <summary>
        /// Uses the same joins and the same course filter as GetWordsByRangeAsync, so the two stay
        /// consistent for paging. A level with no matching course gives 0.
        /// </summary>
        public async Task<int> GetTotalWordCountAsync(int level)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT COUNT(*)
FROM CONTENT_WORD_LIST w
INNER JOIN CONTENT_WORD_UNIT u   ON u.unit_id   = w.unit_id
INNER JOIN CONTENT_WORD_COURSE c ON c.course_id = u.course_id
WHERE c.course = @level";
            return await conn.ExecuteScalarAsync<int>(sql, new { level = level });
        }

        // 유의어 조회 — wordId로 CONTENT_WORD_KOREAN_SYN에서 동의어 텍스트만 반환
        public async Task<List<string>> GetKoreanSynonymsAsync(int wordId)
        {
            // There is no ORDER BY, so the synonyms come back in the order the engine finds them.
            // A word with no rows gives an empty list.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT meaning_text
FROM CONTENT_WORD_KOREAN_SYN
WHERE word_id = @wordId";
            return (await conn.QueryAsync<string>(sql, new { wordId })).ToList();
        }

        /// <summary>
        /// Same shape as the Korean lookup but reads synonym_word from the English table. Dapper
        /// maps each single-column row straight to a string, and a word with no synonyms yields an
        /// empty list.
        /// </summary>
        public async Task<List<string>> GetEnglishSynonymsAsync(int wordId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT synonym_word
FROM CONTENT_WORD_ENGLISH_SYN
WHERE word_id = @wordId";
            return (await conn.QueryAsync<string>(sql, new { wordId })).ToList();
        }

        // =====================
        // WORD UNIT
        // =====================
        public async Task<WordUnit?> GetWordUnitAsync(int course, int unitNo)
        {
            // Finds the unit by course number and unit number through the join to the course
            // table. QuerySingleOrDefault returns null when nothing matches and throws when more
            // than one unit shares that pair, so the pair must be unique in the data.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT u.unit_id    AS UnitId,
       u.course_id  AS CourseId,
       u.unit_no    AS UnitNo,
       u.unit_title AS UnitTitle
FROM CONTENT_WORD_UNIT u
INNER JOIN CONTENT_WORD_COURSE c ON c.course_id = u.course_id
WHERE c.course = @course
  AND u.unit_no = @unitNo";
            // course is compared with CONTENT_WORD_COURSE.course, the same column the word paging
            // queries use for their level argument.
            return await conn.QuerySingleOrDefaultAsync<WordUnit>(sql, new {
                course = course,
                unitNo = unitNo
            });
        }

        /// <summary>
        /// Returns the first course_title for the given course value, or null. QueryFirstOrDefault
        /// tolerates duplicate rows instead of throwing. Unlike the other course-name lookups, this
        /// one filters on course, not course_id.
        /// </summary>
        public async Task<string?> GetWordCourseNameAsync(int course)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT course_title
FROM CONTENT_WORD_COURSE
WHERE course = @course";
            return await conn.QueryFirstOrDefaultAsync<string>(sql, new { course = course });
        }

        // =====================
        // GRAMMAR EXPL (문법 해설 질문)
        // =====================
        public async Task<List<GrammarExplSentence>> GetExplSentencesAsync(int unitId)
        {
            // Returns a grammar explanation's lines in line_no order. LineType is passed through
            // unchanged so the caller can decide how each line renders.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT unit_id   AS UnitId,
       line_no   AS LineNo,
       line_type AS LineType,
       sentence  AS Sentence
FROM CONTENT_GRAMMAR_EXPL_SENTENCE
WHERE unit_id = @unitId
ORDER BY line_no";
            return (await conn.QueryAsync<GrammarExplSentence>(sql, new { unitId = unitId })).ToList();
        }

        // =====================
        // GRAMMAR UNIT
        // =====================
        public async Task<GrammarUnit?> GetGrammarUnitByIdAsync(int unitId)
        {
            // Besides direct use, this lookup feeds GetNextUnitIdAsync, which needs its CourseId
            // and OrderNo. It returns null for an unknown id and throws if the id appears twice.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT unit_id      AS UnitId,
       course_id    AS CourseId,
       unit_no      AS UnitNo,
       unit_title   AS UnitTitle,
       unit_type    AS UnitType,
       video_loc_1  AS VideoLoc1,
       video_loc_2  AS VideoLoc2,
       video_loc_3  AS VideoLoc3,
       order_no     AS OrderNo,
       tag_code     AS TagCode
FROM CONTENT_GRAMMAR_UNIT
WHERE unit_id = @unitId";
            return await conn.QuerySingleOrDefaultAsync<GrammarUnit>(sql, new { unitId = unitId });
        }

        /// <summary>
        /// Course titles are looked up by course_id with QueryFirstOrDefault: null when no row
        /// matches, the first row when several do. The syntax, reading, speaking, writing and
        /// listening lookups below follow the same pattern on their own course tables.
        /// </summary>
        public async Task<string?> GetGrammarCourseNameAsync(int courseId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT course_title
FROM CONTENT_GRAMMAR_COURSE
WHERE course_id = @courseId";
            return await conn.QueryFirstOrDefaultAsync<string>(sql, new { courseId = courseId });
        }

        /// <summary>
        /// Syntax course title by course_id, or null.
        /// </summary>
        public async Task<string?> GetSyntaxCourseNameAsync(int courseId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT course_title
FROM CONTENT_SYNTAX_COURSE
WHERE course_id = @courseId";
            return await conn.QueryFirstOrDefaultAsync<string>(sql, new { courseId = courseId });
        }

        /// <summary>
        /// Reading course title by course_id, or null. There is no is_active filter, unlike the
        /// speaking and listening course queries keyed by level or blank number.
        /// </summary>
        public async Task<string?> GetReadingCourseNameAsync(int courseId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT course_title
FROM CONTENT_READING_COURSE
WHERE course_id = @courseId";
            return await conn.QueryFirstOrDefaultAsync<string>(sql, new { courseId = courseId });
        }

        /// <summary>
        /// Speaking course title by course_id. GetSpeakingCourseNameByLevelAsync reads the same
        /// table by level instead and only considers active rows.
        /// </summary>
        public async Task<string?> GetSpeakingCourseNameAsync(int courseId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT course_title
FROM CONTENT_SPEAKING_COURSE
WHERE course_id = @courseId";
            return await conn.QueryFirstOrDefaultAsync<string>(sql, new { courseId = courseId });
        }

        /// <summary>
        /// Writing course title by course_id, or null.
        /// </summary>
        public async Task<string?> GetWritingCourseNameAsync(int courseId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT course_title
FROM CONTENT_WRITING_COURSE
WHERE course_id = @courseId";
            return await conn.QueryFirstOrDefaultAsync<string>(sql, new { courseId = courseId });
        }

        /// <summary>
        /// Listening course title by course_id, or null, with no is_active filter.
        /// </summary>
        public async Task<string?> GetListeningCourseNameAsync(int courseId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT course_title
FROM CONTENT_LISTENING_COURSE
WHERE course_id = @courseId";
            return await conn.QueryFirstOrDefaultAsync<string>(sql, new { courseId = courseId });
        }

        public async Task<List<GrammarGroup>> GetGroupsByTagsAsync(List<string> tagCodes)
        {
            // A null or empty tag list returns an empty list without a query, so Dapper is never
            // asked to expand an empty IN list. Groups come back in database order.
            if (tagCodes == null || tagCodes.Count == 0) return new List<GrammarGroup>();

            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT group_no     AS GroupNo,
       tag_code     AS TagCode,
       c_num        AS CNum,
       total_count  AS TotalCount,
       description  AS Description
FROM CONTENT_GRAMMAR_GROUP
WHERE tag_code IN @tagCodes";
            return (await conn.QueryAsync<GrammarGroup>(sql, new { tagCodes })).ToList();
        }

        /// <summary>
        /// Returns only rows whose del_flag is exactly 'N'. There is no ORDER BY, so a caller that
        /// needs question order must sort by QueNo itself. This query reads the full column set,
        /// including Tag2 to Tag5, RegDate and DelFlag, which GetItemsByIdsAsync leaves out.
        /// </summary>
        public async Task<List<GrammarItem>> GetItemsByGroupAsync(int groupNo)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT grammar_id  AS GrammarId,
       tag_code    AS TagCode,
       c_num       AS CNum,
       group_no    AS GroupNo,
       que_no      AS QueNo,
       direction   AS Direction,
       example     AS Example,
       choice_1    AS Choice1,
       choice_2    AS Choice2,
       choice_3    AS Choice3,
       choice_4    AS Choice4,
       choice_5    AS Choice5,
       tag_2       AS Tag2,
       tag_3       AS Tag3,
       tag_4       AS Tag4,
       tag_5       AS Tag5,
       comment_2   AS Comment2,
       comment_3   AS Comment3,
       comment_4   AS Comment4,
       comment_5   AS Comment5,
       answer      AS Answer,
       reg_date    AS RegDate,
       del_flag    AS DelFlag
FROM CONTENT_GRAMMAR_LIST
WHERE group_no = @groupNo
  AND del_flag = 'N'";
            return (await conn.QueryAsync<GrammarItem>(sql, new { groupNo = groupNo })).ToList();
        }

        /// <summary>
        /// Returns the accepted answers for one grammar item, keyed by grammar_id, in database
        /// order; an item without rows gives an empty list.
        /// </summary>
        public async Task<List<GrammarAnswer>> GetAnswersByItemIdAsync(int grammarId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT answer_id    AS AnswerId,
       grammar_id   AS GrammarId,
       answer_text  AS AnswerText
FROM CONTENT_GRAMMAR_ANSWER
WHERE grammar_id = @grammarId";
            return (await conn.QueryAsync<GrammarAnswer>(sql, new { grammarId = grammarId })).ToList();
        }

        /// <summary>
        /// Returns the same GrammarAnswer shape but reads the review answer table and filters on
        /// review_id. GrammarId in each result carries that table's grammar_id column, not the
        /// review id passed in.
        /// </summary>
        public async Task<List<GrammarAnswer>> GetAnswersByReviewItemIdAsync(int reviewId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT answer_id    AS AnswerId,
       grammar_id   AS GrammarId,
       answer_text  AS AnswerText
FROM CONTENT_GRAMMAR_REVIEW_ANSWER
WHERE review_id = @reviewId";
            return (await conn.QueryAsync<GrammarAnswer>(sql, new { reviewId = reviewId })).ToList();
        }

        /// <summary>
        /// ORDER BY RANDOM() with LIMIT draws a fresh random sample on every call. With 12 active
        /// matching rows and count 5, it returns five distinct rows in random order; with only 3
        /// rows, it returns all 3. Separate calls can return overlapping rows.
        /// </summary>
        public async Task<List<GrammarReviewItem>> GetReviewItemsByTagAndDifficultyAsync(string tagCode, int difficulty, int count)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT review_id   AS ReviewId,
       tag_code    AS TagCode,
       difficulty  AS Difficulty,
       c_num       AS CNum,
       direction   AS Direction,
       example     AS Example,
       choice_1    AS Choice1,
       choice_2    AS Choice2,
       choice_3    AS Choice3,
       choice_4    AS Choice4,
       choice_5    AS Choice5,
       comment_2   AS Comment2,
       comment_3   AS Comment3,
       comment_4   AS Comment4,
       comment_5   AS Comment5,
       answer      AS Answer
FROM CONTENT_GRAMMAR_REVIEW_LIST
WHERE tag_code  = @tagCode
  AND difficulty = @difficulty
  AND del_flag  = 'N'
ORDER BY RANDOM()
LIMIT @count";
            return (await conn.QueryAsync<GrammarReviewItem>(sql, new {
                tagCode     = tagCode,
                difficulty  = difficulty,
                count       = count
            })).ToList();
        }

        // 배치 조회: 그룹 여러 개 문제를 한 번에 로드
        public async Task<List<GrammarItem>> GetItemsByIdsAsync(List<int> grammarIds)
        {
            // The list must not be null; an empty list returns without a query. The SELECT omits
            // que_no, tag_2 to tag_5, reg_date and del_flag, so those properties keep their
            // defaults on the returned items. Deleted rows (del_flag other than 'N') are dropped,
            // and results do not follow the input order.
            if (grammarIds.Count == 0) return new List<GrammarItem>();
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT grammar_id  AS GrammarId,
       tag_code    AS TagCode,
       c_num       AS CNum,
       group_no    AS GroupNo,
       direction   AS Direction,
       example     AS Example,
       choice_1    AS Choice1,
       choice_2    AS Choice2,
       choice_3    AS Choice3,
       choice_4    AS Choice4,
       choice_5    AS Choice5,
       comment_2   AS Comment2,
       comment_3   AS Comment3,
       comment_4   AS Comment4,
       comment_5   AS Comment5,
       answer      AS Answer
FROM CONTENT_GRAMMAR_LIST
WHERE grammar_id IN @ids
  AND del_flag = 'N'";
            return (await conn.QueryAsync<GrammarItem>(sql, new { ids = grammarIds })).ToList();
        }

        // =====================
        // GRAMMAR NEXT UNIT ID
        // =====================
        public async Task<int?> GetNextUnitIdAsync(int currentUnitId)
        {
            // Loads the current unit through GetGrammarUnitByIdAsync, which uses its own
            // connection, then looks for the unit with the next higher order_no in the same
            // course. Example: a course has units with order_no 1, 3 and 4. From order 3 the
            // method returns the unit at 4; from order 4 no row exists and it returns null. An
            // unknown current id also returns null.
            using var conn = new SqliteConnection(ConnectionString);
            var current = await GetGrammarUnitByIdAsync(currentUnitId);
            if (current == null) return null;

            var sql = @"SELECT unit_id
FROM CONTENT_GRAMMAR_UNIT
WHERE course_id = @courseId
  AND order_no  > @orderNo
ORDER BY order_no ASC
LIMIT 1";
            // Reading the result as int? makes an empty result null instead of 0, so "no next
            // unit" stays distinguishable from an id.
            return await conn.QueryFirstOrDefaultAsync<int?>(sql, new { courseId = current.CourseId, orderNo = current.OrderNo });
        }

        // =====================
        // SYNTAX NEXT UNIT ID
        // =====================
        public async Task<int?> GetNextSyntaxUnitIdAsync(int currentUnitId)
        {
            // Follows the same steps as the grammar version but steps by unit_no rather than
            // order_no. Neither query checks is_active, unlike the reading and listening versions,
            // so an inactive syntax unit can be returned as the next one.
            using var conn = new SqliteConnection(ConnectionString);
            var current = await GetSyntaxUnitByIdAsync(currentUnitId);
            if (current == null) return null;

            var sql = @"SELECT unit_id
FROM CONTENT_SYNTAX_UNIT
WHERE course_id = @courseId
  AND unit_no   > @unitNo
ORDER BY unit_no ASC
LIMIT 1";
            return await conn.QueryFirstOrDefaultAsync<int?>(sql, new { courseId = current.CourseId, unitNo = current.UnitNo });
        }

        // =====================
        // SYNTAX
        // =====================
        public async Task<List<SyntaxSentence>> GetReadingSyntaxSentencesAsync(int unitId)
        {
            // Returns every usage type for the unit, study and exam sentences together, restricted
            // to active rows and sorted by que_no. The two methods below narrow this to a single
            // usage type.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT sentence_id   AS SentenceId,
       unit_id       AS UnitId,
       usage_type    AS UsageType,
       que_no        AS QueNo,
       tag_code      AS TagCode,
       eng_text      AS EngText,
       eng_chunk     AS EngChunk,
       kor_text      AS KorText,
       kor_chunk     AS KorChunk,
       syntax_chunk  AS SyntaxChunk,
       is_active     AS IsActive,
       created_dt    AS CreatedDt
FROM CONTENT_SYNTAX_LIST
WHERE unit_id   = @unitId
  AND is_active = 1
ORDER BY que_no ASC";
            return (await conn.QueryAsync<SyntaxSentence>(sql, new { unitId = unitId })).ToList();
        }

        /// <summary>
        /// Reads the unit with no is_active filter and supplies CourseId and UnitNo to
        /// GetNextSyntaxUnitIdAsync. It returns null for an unknown id and throws on duplicates.
        /// </summary>
        public async Task<SyntaxUnit?> GetSyntaxUnitByIdAsync(int unitId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT unit_id     AS UnitId,
       course_id   AS CourseId,
       unit_no     AS UnitNo,
       unit_title  AS UnitTitle,
       tag_code    AS TagCode,
       description AS Description,
       created_dt  AS CreatedDt
FROM CONTENT_SYNTAX_UNIT
WHERE unit_id = @unitId";
            return await conn.QuerySingleOrDefaultAsync<SyntaxUnit>(sql, new { unitId = unitId });
        }

        /// <summary>
        /// Returns only rows with usage_type 'STUDY'; the literal must match the stored text
        /// exactly.
        /// </summary>
        public async Task<List<SyntaxSentence>> GetSyntaxStudySentencesAsync(int unitId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT sentence_id   AS SentenceId,
       unit_id       AS UnitId,
       usage_type    AS UsageType,
       que_no        AS QueNo,
       tag_code      AS TagCode,
       eng_text      AS EngText,
       eng_chunk     AS EngChunk,
       kor_text      AS KorText,
       kor_chunk     AS KorChunk,
       syntax_chunk  AS SyntaxChunk,
       is_active     AS IsActive,
       created_dt    AS CreatedDt
FROM CONTENT_SYNTAX_LIST
WHERE unit_id    = @unitId
  AND usage_type = 'STUDY'
  AND is_active  = 1
ORDER BY que_no ASC";
            return (await conn.QueryAsync<SyntaxSentence>(sql, new { unitId = unitId })).ToList();
        }

        /// <summary>
        /// Returns only rows with usage_type 'EXAM'. Otherwise it is identical to the study query,
        /// so both lists share que_no ordering and the active filter.
        /// </summary>
        public async Task<List<SyntaxSentence>> GetSyntaxExamSentencesAsync(int unitId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT sentence_id   AS SentenceId,
       unit_id       AS UnitId,
       usage_type    AS UsageType,
       que_no        AS QueNo,
       tag_code      AS TagCode,
       eng_text      AS EngText,
       eng_chunk     AS EngChunk,
       kor_text      AS KorText,
       kor_chunk     AS KorChunk,
       syntax_chunk  AS SyntaxChunk,
       is_active     AS IsActive,
       created_dt    AS CreatedDt
FROM CONTENT_SYNTAX_LIST
WHERE unit_id    = @unitId
  AND usage_type = 'EXAM'
  AND is_active  = 1
ORDER BY que_no ASC";
            return (await conn.QueryAsync<SyntaxSentence>(sql, new { unitId = unitId })).ToList();
        }

        /// <summary>
        /// Returns the whole active review pool for one tag, unsorted and unlimited. Choosing or
        /// shuffling sentences is left to the caller, unlike the grammar review query, which
        /// samples in SQL.
        /// </summary>
        public async Task<List<SyntaxReviewSentence>> GetSyntaxReviewSentencesByTagAsync(string tagCode)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT sentence_id   AS SentenceId,
       unit_id       AS UnitId,
       tag_code      AS TagCode,
       eng_text      AS EngText,
       eng_chunk     AS EngChunk,
       kor_text      AS KorText,
       kor_chunk     AS KorChunk,
       syntax_chunk  AS SyntaxChunk,
       difficulty    AS Difficulty,
       is_active     AS IsActive,
       created_dt    AS CreatedDt
FROM CONTENT_SYNTAX_REVIEW_LIST
WHERE tag_code  = @tagCode
  AND is_active = 1";
            return (await conn.QueryAsync<SyntaxReviewSentence>(sql, new { tagCode = tagCode })).ToList();
        }

        /// <summary>
        /// Sorting by chunk_idx and then seq keeps all accepted inputs for one chunk together. For
        /// example, rows (chunk 0, seq 2), (chunk 1, seq 1) and (chunk 0, seq 1) come back as
        /// (0,1), (0,2), (1,1).
        /// </summary>
        public async Task<List<SyntaxKorAnswer>> GetSyntaxKorAnswersAsync(int sentenceId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT seq          AS Seq,
       sentence_id  AS SentenceId,
       chunk_idx    AS ChunkIdx,
       kor_input    AS KorInput,
       created_dt   AS CreatedDt
FROM CONTENT_SYNTAX_KOR_ANSWER
WHERE sentence_id = @sentenceId
ORDER BY chunk_idx, seq";
            return (await conn.QueryAsync<SyntaxKorAnswer>(sql, new { sentenceId = sentenceId })).ToList();
        }

        /// <summary>
        /// Uses the same ordering and result type as the study answers but reads the review answer
        /// table, so review and study sentences with the same id do not share answers.
        /// </summary>
        public async Task<List<SyntaxKorAnswer>> GetSyntaxReviewKorAnswersAsync(int sentenceId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT seq          AS Seq,
       sentence_id  AS SentenceId,
       chunk_idx    AS ChunkIdx,
       kor_input    AS KorInput,
       created_dt   AS CreatedDt
FROM CONTENT_SYNTAX_REVIEW_ANSWER
WHERE sentence_id = @sentenceId
ORDER BY chunk_idx, seq";
            return (await conn.QueryAsync<SyntaxKorAnswer>(sql, new { sentenceId = sentenceId })).ToList();
        }

        // IdList로 읽기 구문 문장 일괄 조회
        public async Task<List<SyntaxSentence>> GetSyntaxSentencesByIdsAsync(List<int> sentenceIds)
        {
            // There is no is_active filter, so sentences switched off after their ids were saved
            // still load. Results follow database order, not the input list.
            if (sentenceIds == null || sentenceIds.Count == 0) return new List<SyntaxSentence>();
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT sentence_id   AS SentenceId,
       unit_id       AS UnitId,
       usage_type    AS UsageType,
       que_no        AS QueNo,
       tag_code      AS TagCode,
       eng_text      AS EngText,
       eng_chunk     AS EngChunk,
       kor_text      AS KorText,
       kor_chunk     AS KorChunk,
       syntax_chunk  AS SyntaxChunk,
       is_active     AS IsActive,
       created_dt    AS CreatedDt
FROM CONTENT_SYNTAX_LIST
WHERE sentence_id IN @ids";
            return (await conn.QueryAsync<SyntaxSentence>(sql, new { ids = sentenceIds })).ToList();
        }

        // IdList로 복습 구문 문장 일괄 조회
        public async Task<List<SyntaxReviewSentence>> GetSyntaxReviewSentencesByIdsAsync(List<int> sentenceIds)
        {
            // Returns review sentences by id with the same null or empty guard and no is_active
            // filter. Order follows the database, not sentenceIds.
            if (sentenceIds == null || sentenceIds.Count == 0) return new List<SyntaxReviewSentence>();
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT sentence_id   AS SentenceId,
       unit_id       AS UnitId,
       tag_code      AS TagCode,
       eng_text      AS EngText,
       eng_chunk     AS EngChunk,
       kor_text      AS KorText,
       kor_chunk     AS KorChunk,
       syntax_chunk  AS SyntaxChunk,
       difficulty    AS Difficulty,
       is_active     AS IsActive,
       created_dt    AS CreatedDt
FROM CONTENT_SYNTAX_REVIEW_LIST
WHERE sentence_id IN @ids";
            return (await conn.QueryAsync<SyntaxReviewSentence>(sql, new { ids = sentenceIds })).ToList();
        }

        // =====================
        // HELPER
        // =====================
        public async Task<SyntaxHelper?> GetSyntaxHelperAsync(int courseId, string chunkCode, string messageType)
        {
            // Fetches a course-wide default message. The condition sentence_id IS NULL excludes
            // sentence-specific rows, and the chunk code and message type pick the text. When
            // several active rows match, LIMIT 1 without ORDER BY returns whichever the engine
            // finds first. The method returns null when none match.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT helper_id      AS HelperId,
       course_id      AS CourseId,
       unit_id        AS UnitId,
       sentence_id    AS SentenceId,
       chunk_idx      AS ChunkIdx,
       chunk_code     AS ChunkCode,
       message_type   AS MessageType,
       student_input  AS StudentInput,
       message_text   AS MessageText,
       is_active      AS IsActive,
       created_dt     AS CreatedDt
FROM CONTENT_SYNTAX_HELPER
WHERE course_id    = @courseId
  AND sentence_id IS NULL
  AND chunk_code   = @chunkCode
  AND message_type = @messageType
  AND is_active    = 1
LIMIT 1";
            return await conn.QueryFirstOrDefaultAsync<SyntaxHelper>(sql, new {
                courseId    = courseId,
                chunkCode   = chunkCode,
                messageType = messageType
            });
        }

        // =====================
        // MORPH DATA
        // =====================
        public async Task<List<MorphEntry>> GetMorphDataAsync()
        {
            // Loads the whole table, sorted by type, then by longest word first, then by seq.
            // Within one type, an entry "ABC" precedes "AB", which precedes "A", so a caller
            // scanning in list order meets a longer entry before any shorter one that shares its
            // start.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT seq        AS Seq,
       type       AS Type,
       word       AS Word,
       group_id   AS GroupId,
       group_name AS GroupName
FROM CONTENT_KOREAN_MORPH_DATA
ORDER BY type, LENGTH(word) DESC, seq";
            return (await conn.QueryAsync<MorphEntry>(sql)).ToList();
        }

        // KOREAN MEANING SYN (문장 첨삭 유사어 비교용)
        public async Task<List<KoreanMeaningSynEntry>> GetMeaningSynEntriesAsync()
        {
            // Returns flat GroupId and Word pairs in database order. Words that share a GroupId
            // form one synonym set, and building those sets is left to the caller.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT group_id AS GroupId,
       word     AS Word
FROM CONTENT_KOREAN_MEANING_SYN";
            return (await conn.QueryAsync<KoreanMeaningSynEntry>(sql)).ToList();
        }

        // ENGLISH MEANING SYN (첨삭 강조용)
        public async Task<List<EnglishMeaningSynEntry>> GetEnglishMeaningSynEntriesAsync()
        {
            // Returns the same flat group and word pairs from the English table, with no ordering
            // or filtering.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT group_id AS GroupId,
       word     AS Word
FROM CONTENT_ENGLISH_MEANING_SYN";
            return (await conn.QueryAsync<EnglishMeaningSynEntry>(sql)).ToList();
        }

        // =====================
        // READING TRAINING
        // =====================
        public async Task<ReadingUnit?> GetReadingUnitByIdAsync(int unitId)
        {
            // There is no is_active filter, so an inactive unit still loads by id, while
            // GetNextReadingUnitIdAsync only steps to active units.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT unit_id          AS UnitId,
       course_id        AS CourseId,
       unit_no          AS UnitNo,
       unit_title       AS UnitTitle,
       pdf_url          AS PdfUrl,
       image_url        AS ImageUrl,
       audio_url        AS AudioUrl,
       total_sentences  AS TotalSentences,
       is_active        AS IsActive,
       created_dt       AS CreatedDt
FROM CONTENT_READING_UNIT
WHERE unit_id = @unitId";
            return await conn.QuerySingleOrDefaultAsync<ReadingUnit>(sql, new { unitId = unitId });
        }

        public async Task<int?> GetNextReadingUnitIdAsync(int currentUnitId)
        {
            // Unlike the grammar and syntax versions, this skips inactive units when choosing the
            // next one. Example: current unit_no 1, unit 2 inactive, unit 3 active, so it returns
            // unit 3's id. The current unit itself may be inactive, because the lookup above does
            // not filter on is_active.
            using var conn = new SqliteConnection(ConnectionString);
            var current = await GetReadingUnitByIdAsync(currentUnitId);
            if (current == null) return null;
            var sql = @"SELECT unit_id
FROM CONTENT_READING_UNIT
WHERE course_id = @courseId
  AND unit_no   > @unitNo
  AND is_active = 1
ORDER BY unit_no ASC
LIMIT 1";
            return await conn.QueryFirstOrDefaultAsync<int?>(sql,
                new { courseId = current.CourseId, unitNo = current.UnitNo });
        }

        // IDs로 읽기 단어 일괄 조회 (타입 무관)
        public async Task<List<ReadingWordItem>> GetReadingWordsByIdsAsync(List<int> wordIds)
        {
            // Selects fewer columns than the per-unit query. SentenceId, WordIndex, WordType and
            // Decomp are not read and keep their defaults. There is no is_active or word_type
            // filter, and a null or empty list returns without a query.
            if (wordIds == null || wordIds.Count == 0) return new List<ReadingWordItem>();
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT word_id    AS WordId,
       unit_id    AS UnitId,
       word_no    AS WordNo,
       word       AS Word,
       meaning    AS Meaning,
       pos        AS Pos,
       audio_url  AS AudioUrl,
       is_active  AS IsActive,
       created_dt AS CreatedDt
FROM CONTENT_READING_WORD_LIST
WHERE word_id IN @ids";
            return (await conn.QueryAsync<ReadingWordItem>(sql, new { ids = wordIds })).ToList();
        }

        public async Task<List<ReadingWordItem>> GetReadingWordsByUnitAsync(int unitId)
        {
            // This query, unlike the by-ids version, reads the position fields sentence_id,
            // word_index, word_type and decomp. It returns only active words, in word_no order.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT word_id     AS WordId,
       unit_id     AS UnitId,
       word_no     AS WordNo,
       word        AS Word,
       meaning     AS Meaning,
       pos         AS Pos,
       sentence_id AS SentenceId,
       word_index  AS WordIndex,
       word_type   AS WordType,
       decomp      AS Decomp,
       audio_url   AS AudioUrl,
       is_active   AS IsActive,
       created_dt  AS CreatedDt
FROM CONTENT_READING_WORD_LIST
WHERE unit_id    = @unitId
  AND is_active  = 1
ORDER BY word_no ASC";
            return (await conn.QueryAsync<ReadingWordItem>(sql, new { unitId = unitId })).ToList();
        }

        public async Task<List<WordWrongChoice>> GetWordWrongChoicesAsync(string word)
        {
            // Distractor meanings are keyed by the word's text, not an id, so only an exact text
            // match finds them. It returns active rows in w_num order, or an empty list for a word
            // without entries.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT wrong_id       AS WrongId,
       word           AS Word,
       w_num          AS WNum,
       wrong_meaning  AS WrongMeaning,
       is_active      AS IsActive,
       created_dt     AS CreatedDt
FROM CONTENT_WORD_WRONG_LIST
WHERE word      = @word
  AND is_active = 1
ORDER BY w_num ASC";
            return (await conn.QueryAsync<WordWrongChoice>(sql, new { word = word })).ToList();
        }

        public async Task<List<ReadingSentence>> GetReadingSentencesByUnitAsync(int unitId)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Returns active sentences in que_no order. AudioStart and AudioEnd pass through
            // unchanged for the caller to position playback.
            var sql = @"SELECT sentence_id   AS SentenceId,
       unit_id       AS UnitId,
       que_no        AS QueNo,
       eng_text      AS EngText,
       eng_chunk     AS EngChunk,
       kor_text      AS KorText,
       kor_chunk     AS KorChunk,
       syntax_chunk  AS SyntaxChunk,
       audio_start   AS AudioStart,
       audio_end     AS AudioEnd,
       word_plus     AS WordPlus,
       is_active     AS IsActive,
       created_dt    AS CreatedDt
FROM CONTENT_READING_SENTENCE_LIST
WHERE unit_id    = @unitId
  AND is_active  = 1
ORDER BY que_no ASC";
            return (await conn.QueryAsync<ReadingSentence>(sql, new { unitId = unitId })).ToList();
        }

        // IdList로 문장 일괄 조회
        public async Task<List<ReadingSentence>> GetReadingSentencesByIdsAsync(List<int> sentenceIds)
        {
            // Loads sentences by id with a null or empty guard and no is_active filter. Results
            // follow database order, not the order of sentenceIds.
            if (sentenceIds == null || sentenceIds.Count == 0) return new List<ReadingSentence>();
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT sentence_id   AS SentenceId,
       unit_id       AS UnitId,
       que_no        AS QueNo,
       eng_text      AS EngText,
       eng_chunk     AS EngChunk,
       kor_text      AS KorText,
       kor_chunk     AS KorChunk,
       syntax_chunk  AS SyntaxChunk,
       audio_start   AS AudioStart,
       audio_end     AS AudioEnd,
       word_plus     AS WordPlus,
       is_active     AS IsActive,
       created_dt    AS CreatedDt
FROM CONTENT_READING_SENTENCE_LIST
WHERE sentence_id IN @ids";
            return (await conn.QueryAsync<ReadingSentence>(sql, new { ids = sentenceIds })).ToList();
        }

        public async Task<List<ReadingGrammarExpl>> GetReadingGrammarExplAsync(int unitId)
        {
            // Returns active explanation lines in line_no order, with LineType passed through for
            // rendering.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT grammar_id  AS GrammarId,
       unit_id     AS UnitId,
       line_no     AS LineNo,
       line_type   AS LineType,
       content     AS Content,
       is_active   AS IsActive,
       created_dt  AS CreatedDt
FROM CONTENT_READING_GRAMMAR_LIST
WHERE unit_id    = @unitId
  AND is_active  = 1
ORDER BY line_no ASC";
            return (await conn.QueryAsync<ReadingGrammarExpl>(sql, new { unitId = unitId })).ToList();
        }

        // courseId + sentenceId + chunkIdx + studentInput 으로 케이스 답변 조회
        public async Task<ReadingSyntaxHelper?> GetReadingHelperByCaseAsync(int courseId, int sentenceId, int chunkIdx, string studentInput)
        {
            // All four keys must match exactly, including the raw studentInput text, so input that
            // differs from the stored text by even a space finds nothing. Rows whose sentence_id
            // is NULL never match here, because = never succeeds against NULL; those rows are only
            // reachable through GetReadingHelperByDefaultAsync.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT helper_id      AS HelperId,
       course_id      AS CourseId,
       sentence_id    AS SentenceId,
       chunk_idx      AS ChunkIdx,
       chunk_code     AS ChunkCode,
       student_input  AS StudentInput,
       message        AS Message,
       is_active      AS IsActive,
       created_dt     AS CreatedDt
FROM CONTENT_READING_SYNTAX_HELPER
WHERE course_id     = @courseId
  AND sentence_id   = @sentenceId
  AND chunk_idx     = @chunkIdx
  AND student_input = @studentInput
  AND is_active     = 1
LIMIT 1";
            return await conn.QueryFirstOrDefaultAsync<ReadingSyntaxHelper>(sql, new {
                courseId     = courseId,
                sentenceId   = sentenceId,
                chunkIdx     = chunkIdx,
                studentInput = studentInput
            });
        }

        // courseId + chunkCode 로 기본 안내 문구 조회
        public async Task<ReadingSyntaxHelper?> GetReadingHelperByDefaultAsync(int courseId, string chunkCode)
        {
            // Matches only course-wide rows (sentence_id IS NULL) for the chunk code, so
            // sentence-specific case rows never answer here. It returns null when none is active,
            // and the first found row when several are.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT helper_id      AS HelperId,
       course_id      AS CourseId,
       sentence_id    AS SentenceId,
       chunk_idx      AS ChunkIdx,
       chunk_code     AS ChunkCode,
       student_input  AS StudentInput,
       message        AS Message,
       is_active      AS IsActive,
       created_dt     AS CreatedDt
FROM CONTENT_READING_SYNTAX_HELPER
WHERE course_id    = @courseId
  AND sentence_id IS NULL
  AND chunk_code   = @chunkCode
  AND is_active    = 1
LIMIT 1";
            return await conn.QueryFirstOrDefaultAsync<ReadingSyntaxHelper>(sql, new {
                courseId  = courseId,
                chunkCode = chunkCode
            });
        }

        public async Task<ReadingGrammarCard?> GetReadingGrammarCardAsync(int unitId)
        {
            // Reads at most one active card per unit. The three JSON columns come back as raw
            // strings, with blank_word_indices aliased to BlankWordIndicesJson, and the caller
            // parses them.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT card_id              AS CardId,
       unit_id              AS UnitId,
       card_text            AS CardText,
       audio_url            AS AudioUrl,
       word_timing_json     AS WordTimingJson,
       blank_word_indices   AS BlankWordIndicesJson,
       blank_choices_json   AS BlankChoicesJson,
       is_active            AS IsActive,
       created_dt           AS CreatedDt
FROM CONTENT_READING_GRAMMAR_CARD
WHERE unit_id   = @unitId
  AND is_active = 1
LIMIT 1";
            return await conn.QueryFirstOrDefaultAsync<ReadingGrammarCard>(sql, new { unitId = unitId });
        }

        public async Task<List<ReadingGrammarTestQuestion>> GetReadingGrammarTestQuestionsAsync(int cardId)
        {
            // Returns the active test questions for a card in que_no order. Each row has exactly
            // two options and an answer.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT test_id        AS TestId,
       card_id        AS CardId,
       que_no         AS QueNo,
       question_text  AS QuestionText,
       option1        AS Option1,
       option2        AS Option2,
       answer         AS Answer,
       explanation    AS Explanation,
       is_active      AS IsActive,
       created_dt     AS CreatedDt
FROM CONTENT_READING_GRAMMAR_TEST
WHERE card_id   = @cardId
  AND is_active = 1
ORDER BY que_no ASC";
            return (await conn.QueryAsync<ReadingGrammarTestQuestion>(sql, new { cardId = cardId })).ToList();
        }

        // =====================
        // SPEAKING DIALOG
        // =====================
        public async Task<List<SpeakingSentence>> GetSpeakingSentencesByUnitAsync(int unitId)
        {
            // created_dt is aliased to CreatedAt here rather than CreatedDt, matching the
            // SpeakingSentence property. It returns active sentences in sentence_no order.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT sentence_id        AS SentenceId,
       unit_id             AS UnitId,
       sentence_no         AS SentenceNo,
       sentence_en         AS SentenceEn,
       sentence_ko         AS SentenceKo,
       situation_question  AS SituationQuestion,
       video_clip_url      AS VideoClipUrl,
       audio_clip_url      AS AudioClipUrl,
       created_dt          AS CreatedAt
FROM CONTENT_SPEAKING_LIST
WHERE unit_id   = @unitId
  AND is_active = 1
ORDER BY sentence_no ASC";
            return (await conn.QueryAsync<SpeakingSentence>(sql, new { unitId = unitId })).ToList();
        }

        // IDs로 스피킹 문장 일괄 조회
        public async Task<List<SpeakingSentence>> GetSpeakingSentencesByIdsAsync(List<int> sentenceIds)
        {
            // Uses the same columns and alias as the per-unit query, but with no is_active filter
            // and no ordering, so results follow database order.
            if (sentenceIds == null || sentenceIds.Count == 0) return new List<SpeakingSentence>();
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT sentence_id        AS SentenceId,
       unit_id             AS UnitId,
       sentence_no         AS SentenceNo,
       sentence_en         AS SentenceEn,
       sentence_ko         AS SentenceKo,
       situation_question  AS SituationQuestion,
       video_clip_url      AS VideoClipUrl,
       audio_clip_url      AS AudioClipUrl,
       created_dt          AS CreatedAt
FROM CONTENT_SPEAKING_LIST
WHERE sentence_id IN @ids";
            return (await conn.QueryAsync<SpeakingSentence>(sql, new { ids = sentenceIds })).ToList();
        }

        // Level 기반 단원수 조회
        public async Task<int> GetSpeakingTotalUnitsByLevelAsync(int level)
        {
            // Reads total_units from the first active course row for the level.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT total_units
FROM CONTENT_SPEAKING_COURSE
WHERE level     = @level
  AND is_active = 1
LIMIT 1";
            var val = await conn.QueryFirstOrDefaultAsync<int?>(sql, new { level = level });
            // Reading the value as int? makes both "no active course for this level" and a NULL
            // total_units come back as null, and either case falls back to 80. Example: a level
            // with no active course returns 80.
            return val ?? 80;
        }

        public async Task<SpeakingUnit?> GetSpeakingUnitByIdAsync(int unitId)
        {
            // Has no is_active filter, returns null for an unknown id, and throws if the id is
            // duplicated.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT unit_id     AS UnitId,
       course_id   AS CourseId,
       unit_no     AS UnitNo,
       unit_title  AS UnitTitle,
       is_test     AS IsTest,
       description AS Description,
       created_dt  AS CreatedDt
FROM CONTENT_SPEAKING_UNIT
WHERE unit_id = @unitId";
            return await conn.QuerySingleOrDefaultAsync<SpeakingUnit>(sql, new { unitId = unitId });
        }

        // =====================
        // SPEAKING COURSE (level 기준 과정명 조회)
        // =====================
        public async Task<string?> GetSpeakingCourseNameByLevelAsync(int level)
        {
            // Returns the first active course title for the level, or null. It shares its level
            // filter with GetSpeakingTotalUnitsByLevelAsync, so the two read the same row when
            // exactly one active course exists.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT course_title
FROM CONTENT_SPEAKING_COURSE
WHERE level     = @level
  AND is_active = 1
LIMIT 1";
            return await conn.QueryFirstOrDefaultAsync<string>(sql, new { level = level });
        }

        // =====================
        // WRITING 학습
        // =====================
        public async Task<WritingUnit?> GetWritingUnitByIdAsync(int unitId)
        {
            // This by-id lookup filters on is_active, so an inactive unit returns null.
            // QuerySingleOrDefault throws if the id appears more than once among active rows.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT unit_id     AS UnitId,
       course_id   AS CourseId,
       unit_no     AS UnitNo,
       unit_title  AS UnitTitle,
       tag_code    AS TagCode,
       video_url   AS VideoUrl,
       img         AS Img,
       description AS Description,
       is_active   AS IsActive,
       created_dt  AS CreatedDt
FROM CONTENT_WRITING_UNIT
WHERE unit_id   = @unitId
  AND is_active = 1";
            return await conn.QuerySingleOrDefaultAsync<WritingUnit>(sql, new { unitId = unitId });
        }

        public async Task<List<WritingWordItem>> GetWritingWordsByUnitIdAsync(int unitId)
        {
            // Returns active words in word_no order; an empty list means the unit has no active
            // words.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT word_id    AS WordId,
       unit_id    AS UnitId,
       word_no    AS WordNo,
       word       AS Word,
       meaning    AS Meaning,
       img        AS Img,
       is_active  AS IsActive,
       created_dt AS CreatedDt
FROM CONTENT_WRITING_WORD_LIST
WHERE unit_id   = @unitId
  AND is_active = 1
ORDER BY word_no ASC";
            return (await conn.QueryAsync<WritingWordItem>(sql, new { unitId = unitId })).ToList();
        }

        public async Task<List<WritingSentenceLine>> GetWritingSentencesByUnitAsync(int unitId, string usageType)
        {
            // usageType must equal usage_type exactly. Sorting by que_no and then line_no keeps
            // each question's lines together and in order: rows (q2,l1), (q1,l2), (q1,l1) come
            // back as (q1,l1), (q1,l2), (q2,l1).
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT sentence_id  AS SentenceId,
       unit_id      AS UnitId,
       que_no       AS QueNo,
       line_no      AS LineNo,
       usage_type   AS UsageType,
       kor_text     AS KorText,
       eng_text     AS EngText,
       img          AS Img,
       is_active    AS IsActive,
       created_dt   AS CreatedDt
FROM CONTENT_WRITING_SENTENCE_LIST
WHERE unit_id    = @unitId
  AND usage_type = @usageType
  AND is_active  = 1
ORDER BY que_no ASC, line_no ASC";
            return (await conn.QueryAsync<WritingSentenceLine>(sql, new
            {
                unitId    = unitId,
                usageType = usageType
            })).ToList();
        }

        // word(원본 단어)로 모듈 라인 조회
        public async Task<List<WritingModuleWord>> GetWritingModulePathsAsync(string word)
        {
            // Returns every module row for an exact word text, grouped by word_repl and then
            // module_no. There is no is_active filter, and an unknown word gives an empty list.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT word        AS Word,
       word_repl   AS WordRepl,
       module_no   AS ModuleNo,
       words       AS Words
FROM CONTENT_WRITING_MODULE_LIST
WHERE word = @word
ORDER BY word_repl ASC, module_no ASC";
            return (await conn.QueryAsync<WritingModuleWord>(sql, new { word = word })).ToList();
        }

        public async Task<List<WritingLineWrongWord>> GetLineWrongWordsByUnitAsync(int unitId, string usageType)
        {
            // The inner join limits wrong-word rows to active sentences of the given unit and
            // usage type. The wrong-word rows have no filter of their own, and any row whose
            // sentence_id has no sentence row is dropped by the join. Results are unordered.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT lw.sentence_id  AS SentenceId,
       lw.position     AS Position,
       lw.case_text    AS CaseText,
       lw.comment_code AS CommentCode
FROM CONTENT_WRITING_LINE_WRONG_WORD lw
INNER JOIN CONTENT_WRITING_SENTENCE_LIST s
    ON s.sentence_id = lw.sentence_id
WHERE s.unit_id    = @unitId
  AND s.usage_type = @usageType
  AND s.is_active  = 1";
            return (await conn.QueryAsync<WritingLineWrongWord>(sql, new
            {
                unitId    = unitId,
                usageType = usageType
            })).ToList();
        }

        // word(원본 단어)로 모듈 전용 오답 단어 조회
        public async Task<List<WritingModuleWrongWord>> GetModuleWrongWordsByWordAsync(string word)
        {
            // Returns every wrong-word row for the word across all its modules, unordered. The
            // caller must match WordRepl and ModuleNo to tie a row to one module line.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT word         AS Word,
       word_repl    AS WordRepl,
       module_no    AS ModuleNo,
       case_text    AS CaseText,
       comment_code AS CommentCode
FROM CONTENT_WRITING_MODULE_WRONG_WORD
WHERE word = @word";
            return (await conn.QueryAsync<WritingModuleWrongWord>(sql, new { word = word })).ToList();
        }

        public async Task<List<WritingCommentMaster>> GetWritingCommentMastersByCodesAsync(List<string> commentCodes)
        {
            // A null or empty code list returns without a query. Codes without a master row are
            // simply absent, and a code repeated in the input yields its row only once.
            if (commentCodes == null || commentCodes.Count == 0) return new List<WritingCommentMaster>();
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT comment_code   AS CommentCode,
       comment_text   AS CommentText,
       mp3_file_name  AS Mp3FileName
FROM CONTENT_WRITING_COMMENT_LIST
WHERE comment_code IN @codes";
            return (await conn.QueryAsync<WritingCommentMaster>(sql, new { codes = commentCodes })).ToList();
        }

        public async Task<WritingCommentMaster?> GetWritingCommentMasterAsync(string commentCode)
        {
            // Returns null for an unknown code and throws if the code appears in more than one
            // row, so comment_code must be unique.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT comment_code   AS CommentCode,
       comment_text   AS CommentText,
       mp3_file_name  AS Mp3FileName
FROM CONTENT_WRITING_COMMENT_LIST
WHERE comment_code = @commentCode";
            return await conn.QuerySingleOrDefaultAsync<WritingCommentMaster>(sql, new { commentCode = commentCode });
        }

        public async Task<List<WritingPatternSpeaking>> GetWritingPatternSpeakingByUnitAsync(int unitId)
        {
            // Returns active pattern sentences for the unit in sentence_no order.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT pattern_id      AS PatternId,
       course_id       AS CourseId,
       unit_id         AS UnitId,
       sentence_no     AS SentenceNo,
       sentence_en     AS SentenceEn,
       sentence_ko     AS SentenceKo,
       audio_clip_url  AS AudioClipUrl,
       is_active       AS IsActive
FROM CONTENT_WRITING_PATTERN_SPEAKING_LIST
WHERE unit_id   = @unitId
  AND is_active = 1
ORDER BY sentence_no ASC";
            return (await conn.QueryAsync<WritingPatternSpeaking>(sql, new { unitId = unitId })).ToList();
        }

        // =====================
        // Listening 학습
        // =====================
        public async Task<ListeningUnit?> GetListeningUnitByIdAsync(int unitId)
        {
            // This by-id lookup filters on is_active, so an inactive unit returns null, and
            // GetNextListeningUnitIdAsync then returns null as well.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT unit_id     AS UnitId,
       course_id   AS CourseId,
       unit_no     AS UnitNo,
       unit_title  AS UnitTitle,
       description AS Description,
       is_active   AS IsActive,
       created_dt  AS CreatedDt
FROM CONTENT_LISTENING_UNIT
WHERE unit_id   = @unitId
  AND is_active = 1";
            return await conn.QuerySingleOrDefaultAsync<ListeningUnit>(sql, new { unitId = unitId });
        }

        public async Task<int?> GetNextListeningUnitIdAsync(int currentUnitId)
        {
            // Steps to the next active unit by unit_no in the same course. Example: unit_no 2 is
            // current, 3 is inactive, 4 is active, so it returns unit 4's id. It returns null when
            // the current unit is unknown or inactive, or when no later active unit exists.
            using var conn = new SqliteConnection(ConnectionString);
            var current = await GetListeningUnitByIdAsync(currentUnitId);
            if (current == null) return null;
            var sql = @"SELECT unit_id
FROM CONTENT_LISTENING_UNIT
WHERE course_id = @courseId
  AND unit_no   > @unitNo
  AND is_active = 1
ORDER BY unit_no ASC
LIMIT 1";
            return await conn.QueryFirstOrDefaultAsync<int?>(sql,
                new { courseId = current.CourseId, unitNo = current.UnitNo });
        }

        public async Task<int> GetListeningBlankNoByCourseAsync(int courseId)
        {
            // Reads blank_no from the first active row for the course.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT blank_no
FROM CONTENT_LISTENING_COURSE
WHERE course_id = @courseId
  AND is_active = 1
LIMIT 1";
            var val = await conn.QueryFirstOrDefaultAsync<int?>(sql, new { courseId = courseId });
            // Falls back to 1 both when no active course row exists and when blank_no is NULL.
            return val ?? 1;
        }

        public async Task<List<ListeningQuestion>> GetListeningQuestionsByUnitAsync(int unitId)
        {
            // Returns active questions in que_no order. Every question carries five option columns
            // and an answer, whatever number of them the content actually fills.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT list_id        AS ListId,
       unit_id         AS UnitId,
       que_no          AS QueNo,
       direction       AS Direction,
       audio_clip_url  AS AudioClipUrl,
       option1         AS Option1,
       option2         AS Option2,
       option3         AS Option3,
       option4         AS Option4,
       option5         AS Option5,
       answer          AS Answer,
       is_active       AS IsActive,
       created_dt      AS CreatedDt
FROM CONTENT_LISTENING_LIST
WHERE unit_id   = @unitId
  AND is_active = 1
ORDER BY que_no ASC";
            return (await conn.QueryAsync<ListeningQuestion>(sql, new { unitId = unitId })).ToList();
        }

        public async Task<List<ListeningSentence>> GetListeningSentencesByListIdsAsync(List<int> listIds)
        {
            // A null or empty list returns without a query. Sorting by list_id and then
            // sentence_no keeps each question's sentences contiguous and in order, so a caller can
            // group by ListId without re-sorting.
            if (listIds == null || listIds.Count == 0) return new List<ListeningSentence>();
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT sentence_id     AS SentenceId,
       list_id         AS ListId,
       sentence_no     AS SentenceNo,
       sentence_en     AS SentenceEn,
       sentence_ko     AS SentenceKo,
       audio_clip_url  AS AudioClipUrl,
       speaker         AS Speaker,
       is_active       AS IsActive,
       created_dt      AS CreatedDt
FROM CONTENT_LISTENING_SENTENCE
WHERE list_id IN @ids
  AND is_active = 1
ORDER BY list_id ASC, sentence_no ASC";
            return (await conn.QueryAsync<ListeningSentence>(sql, new { ids = listIds })).ToList();
        }

        // =====================
        // LEVEL TEST
        // =====================
        public async Task<int> GetLevelTestWordCountByLevelAsync(int level)
        {
            // Counts the level's words across all batches, not a single batch.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT COUNT(*)
FROM CONTENT_LEVELTEST_WORD
WHERE level = @level";
            return await conn.ExecuteScalarAsync<int>(sql, new { level = level });
        }

        public async Task<List<LevelTestWordItem>> GetLevelTestWordsByLevelAndBatchAsync(int level, int batchNo)
        {
            // Loads in two steps on one connection object, which Dapper opens and closes for each
            // call: first the batch's words in word_id order, then every accepted meaning for
            // those ids in one IN query. Example: the batch has words 7 and 9, and the meaning
            // rows are (7,"a") and (7,"b"). Word 7 gets ["a","b"] and word 9 gets an empty list.
            using var conn = new SqliteConnection(ConnectionString);
            var wordSql = @"SELECT word_id         AS WordId,
       level           AS Level,
       word            AS Word,
       primary_meaning AS PrimaryMeaning
FROM CONTENT_LEVELTEST_WORD
WHERE level    = @level
  AND batch_no = @batchNo
ORDER BY word_id ASC";
            var words = (await conn.QueryAsync<LevelTestWordItem>(wordSql, new { level = level, batchNo = batchNo })).ToList();
            // An empty batch returns here, before the meaning query, so no IN query with an empty
            // list is sent.
            if (words.Count == 0) return words;

            var ids = words.Select(w => w.WordId).ToList();
            var meaningSql = @"SELECT word_id AS WordId,
       meaning AS Meaning
FROM CONTENT_LEVELTEST_WORD_MEANING
WHERE word_id IN @ids";
            // The SELECT lists word_id before meaning, matching the element order of the tuple the
            // rows are read into.
            var meaningRows = await conn.QueryAsync<(int WordId, string Meaning)>(meaningSql, new { ids = ids });
            // Grouping gives one dictionary key per word id. Each value keeps that word's meanings
            // in the order the rows arrived.
            var meaningDict = meaningRows
                .GroupBy(m => m.WordId)
                .ToDictionary(g => g.Key, g => g.Select(m => m.Meaning).ToList());

            foreach (var w in words)
            {
                // A word with no meaning rows gets a new empty list, so AllowedMeanings is never
                // null on a returned word.
                w.AllowedMeanings = meaningDict.TryGetValue(w.WordId, out var found) ? found : new List<string>();
            }

            return words;
        }

        public async Task<int> GetLevelTestGrammarCountByLevelAsync(int level)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Counts every grammar question for the level across all batches.
            var sql = @"SELECT COUNT(*)
FROM CONTENT_LEVELTEST_GRAMMAR
WHERE level = @level";
            return await conn.ExecuteScalarAsync<int>(sql, new { level = level });
        }

        public async Task<List<LevelTestGrammarItem>> GetLevelTestGrammarByLevelAndBatchAsync(int level, int batchNo)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Returns the questions of one batch in question_no order.
            var sql = @"SELECT grammar_id     AS GrammarId,
       level          AS Level,
       batch_no       AS BatchNo,
       question_no    AS QuestionNo,
       question_type  AS QuestionType,
       direction      AS Direction,
       question_text  AS QuestionText,
       primary_answer AS PrimaryAnswer
FROM CONTENT_LEVELTEST_GRAMMAR
WHERE level    = @level
  AND batch_no = @batchNo
ORDER BY question_no ASC";
            return (await conn.QueryAsync<LevelTestGrammarItem>(sql, new { level = level, batchNo = batchNo })).ToList();
        }

        public async Task<int> GetLevelTestReadingCountByLevelAsync(int level)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Counts every reading item for the level.
            var sql = @"SELECT COUNT(*)
FROM CONTENT_LEVELTEST_READING
WHERE level = @level";
            return await conn.ExecuteScalarAsync<int>(sql, new { level = level });
        }

        public async Task<List<LevelTestReadingItem>> GetLevelTestReadingByLevelAsync(int level, int count = 5)
        {
            using var conn = new SqliteConnection(ConnectionString);
            // Takes the first count items by reading_id rather than a random pick. For a level
            // with 8 items and the default count of 5, it returns the five lowest reading_ids on
            // every call.
            var sql = @"SELECT reading_id          AS ReadingId,
       level               AS Level,
       sentence            AS Sentence,
       primary_translation AS PrimaryTranslation
FROM CONTENT_LEVELTEST_READING
WHERE level = @level
ORDER BY reading_id ASC
LIMIT @count";
            return (await conn.QueryAsync<LevelTestReadingItem>(sql, new { level = level, count = count })).ToList();
        }

        // =====================
        // IDs 기반 재조회 (복원용)
        // =====================
        public async Task<List<LevelTestWordItem>> GetLevelTestWordsByIdsAsync(List<int> wordIds)
        {
            // Restores words from saved ids and attaches meanings the same way as the batch
            // method. It has no level or batch filter and no ordering, so words follow database
            // order, not the saved list.
            if (wordIds == null || wordIds.Count == 0) return new List<LevelTestWordItem>();
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT word_id         AS WordId,
       level           AS Level,
       word            AS Word,
       primary_meaning AS PrimaryMeaning
FROM CONTENT_LEVELTEST_WORD
WHERE word_id IN @ids";
            var words = (await conn.QueryAsync<LevelTestWordItem>(sql, new { ids = wordIds })).ToList();

            var meaningSql = @"SELECT word_id AS WordId,
       meaning AS Meaning
FROM CONTENT_LEVELTEST_WORD_MEANING
WHERE word_id IN @ids";
            // The meaning query uses the input ids, not the found words, and it still runs when no
            // word matched; the loop below then has nothing to fill.
            var meaningRows = await conn.QueryAsync<(int WordId, string Meaning)>(meaningSql, new { ids = wordIds });
            var meaningDict = meaningRows
                .GroupBy(m => m.WordId)
                .ToDictionary(g => g.Key, g => g.Select(m => m.Meaning).ToList());

            foreach (var w in words)
            {
                // As in the batch method, a word without meaning rows gets an empty list rather
                // than null.
                w.AllowedMeanings = meaningDict.TryGetValue(w.WordId, out var found) ? found : new List<string>();
            }

            return words;
        }

        public async Task<List<LevelTestGrammarItem>> GetLevelTestGrammarByIdsAsync(List<int> grammarIds)
        {
            // Restores grammar questions from saved ids with no level, batch or order constraint.
            // A null or empty list returns without a query.
            if (grammarIds == null || grammarIds.Count == 0) return new List<LevelTestGrammarItem>();
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT grammar_id     AS GrammarId,
       level          AS Level,
       batch_no       AS BatchNo,
       question_no    AS QuestionNo,
       question_type  AS QuestionType,
       direction      AS Direction,
       question_text  AS QuestionText,
       primary_answer AS PrimaryAnswer
FROM CONTENT_LEVELTEST_GRAMMAR
WHERE grammar_id IN @ids";
            return (await conn.QueryAsync<LevelTestGrammarItem>(sql, new { ids = grammarIds })).ToList();
        }

        public async Task<List<LevelTestReadingItem>> GetLevelTestReadingByIdsAsync(List<int> readingIds)
        {
            // Restores reading items from saved ids. Results follow database order, and ids
            // without a row are absent.
            if (readingIds == null || readingIds.Count == 0) return new List<LevelTestReadingItem>();
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT reading_id          AS ReadingId,
       level               AS Level,
       sentence            AS Sentence,
       primary_translation AS PrimaryTranslation
FROM CONTENT_LEVELTEST_READING
WHERE reading_id IN @ids";
            return (await conn.QueryAsync<LevelTestReadingItem>(sql, new { ids = readingIds })).ToList();
        }

        // =====================
        // EBOOKS COURSE
        // =====================
        public async Task<List<EbookBook>> GetEbookCoursesAsync(int level)
        {
            // Returns the level's active books in book_order. course_id becomes BookNo and the
            // small cover column becomes CoverImagePath, so EbookBook never sees the raw column
            // names.
            using var conn = new SqliteConnection(ConnectionString);
            var sql = @"SELECT course_id     AS BookNo,
       course_title  AS BookTitle,
       book_cover_sm AS CoverImagePath,
       level         AS Level,
       book_order    AS BookOrder,
       total_units   AS TotalUnits
FROM CONTENT_EBOOKS_COURSE
WHERE level     = @level
  AND is_active = 1
ORDER BY book_order ASC";
            return (await conn.QueryAsync<EbookBook>(sql, new { level = level })).ToList();
        }
    }
}
