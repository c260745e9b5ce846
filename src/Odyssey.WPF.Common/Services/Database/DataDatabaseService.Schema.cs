/*
 * Creates the local SQLite schema for student, teacher, device and academy records, and for each
 * study area's per-unit results and per-answer logs. InitializeAsync opens one connection and runs
 * the steps in a fixed order: it creates each table and its indexes, calls EnsureColumnAsync with
 * a table, a column name and a column definition, and inserts one academy row and one device-auth
 * row when those tables are empty. Every CREATE uses IF NOT EXISTS, and both inserts first query
 * for an existing row, so running it again leaves existing tables and rows alone. An index that
 * names a column supplied through EnsureColumnAsync is created only after that call. No
 * transaction wraps the steps, so a failure part-way keeps whatever ran before it.
 */
using Dapper;
using Microsoft.Data.Sqlite;

namespace Odyssey.WPF.Common.Services.Database;

public partial class DataDatabaseService
{
    /// <summary>
    /// Runs about forty statements one after another on a single connection. Each ExecuteAsync
    /// commits on its own because no transaction is opened. An exception stops the method at that
    /// statement, and the tables, indexes and columns created before it stay in the file.
    /// </summary>
    public async Task InitializeAsync()
    {
        // The using declaration disposes the connection when the method returns or throws, so
        // nothing outlives this call.
        using var conn = new SqliteConnection(ConnectionString);
        // The connection must be open before the first ExecuteAsync. SQLite creates the database
        // file on open if it does not exist yet, unless the connection string sets a mode that
        // forbids it.
        await conn.OpenAsync();

        // This table is created empty. Nothing in this method inserts into it or reads from it.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_SCHEMA_VERSION (
                version INTEGER NOT NULL,
                applied_at TEXT NOT NULL
            );
            """);

        // student_code has no UNIQUE constraint, so the same code can appear in more than one row.
        // DATA_TEACHER_INFO.teacher_code, by contrast, is declared UNIQUE. auth_token and
        // token_expires_at are nullable, so a student row can exist before any token is stored.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_STUDENT_INFO (
                student_id INTEGER PRIMARY KEY AUTOINCREMENT,
                academy_code TEXT NOT NULL DEFAULT '',
                student_code TEXT NOT NULL,
                name TEXT NOT NULL DEFAULT '',
                level INTEGER NOT NULL DEFAULT 1,
                auth_token TEXT,
                token_expires_at TEXT,
                orientation_completed INTEGER NOT NULL DEFAULT 0
            );
            """);

        // photo_path and photo_updated_at are not in the CREATE TABLE above. A new database
        // therefore gets these two columns only through these calls, so they must stay after the
        // CREATE.
        await EnsureColumnAsync(conn, "DATA_STUDENT_INFO", "photo_path", "TEXT");
        await EnsureColumnAsync(conn, "DATA_STUDENT_INFO", "photo_updated_at", "TEXT");

        // The composite primary key allows one row per student per domain, and the table has no
        // AUTOINCREMENT id. For example, a second insert of (5, 'X') fails unless it is written as
        // an upsert.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_DOMAIN_TRACK_STATUS (
                student_id INTEGER NOT NULL,
                domain TEXT NOT NULL,
                current_level INTEGER NOT NULL DEFAULT 1,
                updated_at TEXT NOT NULL,
                PRIMARY KEY (student_id, domain)
            );
            """);

        // UNIQUE (student_id, module_name) allows one row per student per module. The CHECK
        // rejects any pace outside 1–4, so an insert or update with pace 5 or 0 fails with a
        // constraint error. Dates such as prep_start_date and last_studied_date are TEXT because
        // SQLite has no date type.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_USER_LOC (
                loc_id INTEGER PRIMARY KEY AUTOINCREMENT,
                student_id INTEGER NOT NULL,
                module_name TEXT NOT NULL,
                current_level INTEGER NOT NULL DEFAULT 1,
                current_word_no INTEGER NOT NULL DEFAULT 0,
                daily_word_count INTEGER NOT NULL DEFAULT 10,
                study_phase TEXT NOT NULL DEFAULT 'daily',
                prep_start_date TEXT,
                updated_at TEXT,
                current_unit_id INTEGER NOT NULL DEFAULT 1,
                current_step INTEGER NOT NULL DEFAULT 0,
                last_studied_date TEXT,
                pace INTEGER NOT NULL DEFAULT 1 CHECK (pace BETWEEN 1 AND 4),
                is_study INTEGER NOT NULL DEFAULT 1,
                schedule_days TEXT NOT NULL DEFAULT '12345',
                is_homework INTEGER NOT NULL DEFAULT 1,
                UNIQUE (student_id, module_name)
            );
            """);

        // UNIQUE (student_id, word_id) keeps a single status row per student and word.
        // test_mastery is the only nullable counter, so it can stay NULL while the other counters
        // start at 0.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_WORD_STATUS (
                status_id INTEGER PRIMARY KEY AUTOINCREMENT,
                student_id INTEGER NOT NULL,
                word_id INTEGER NOT NULL,
                mastery_level INTEGER NOT NULL DEFAULT 0,
                next_review_date TEXT,
                wrong_count INTEGER NOT NULL DEFAULT 0,
                correct_streak INTEGER NOT NULL DEFAULT 0,
                first_seen_date TEXT,
                last_seen_date TEXT,
                total_exposed_count INTEGER NOT NULL DEFAULT 0,
                in_error_pool INTEGER NOT NULL DEFAULT 0,
                error_weight INTEGER NOT NULL DEFAULT 0,
                test_mastery INTEGER,
                final_exposed INTEGER NOT NULL DEFAULT 0,
                UNIQUE (student_id, word_id)
            );
            """);

        // This table is created without a unique key. The uniqueness over student, unit, inning
        // and session type comes from the separate index built below, after the column backfill.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_WORD_RESULT (
                result_id INTEGER PRIMARY KEY AUTOINCREMENT,
                student_id INTEGER NOT NULL,
                level INTEGER NOT NULL,
                unit_no INTEGER NOT NULL,
                total_count INTEGER NOT NULL DEFAULT 0,
                correct_count INTEGER NOT NULL DEFAULT 0,
                score_final INTEGER NOT NULL DEFAULT 0,
                score_first INTEGER NOT NULL DEFAULT 0,
                session_type TEXT NOT NULL DEFAULT 'daily',
                completed_at TEXT,
                is_sent INTEGER NOT NULL DEFAULT 0,
                sent_at TEXT,
                inning INTEGER NOT NULL DEFAULT 1,
                step1_1_passed INTEGER NOT NULL DEFAULT 0,
                step1_2_passed INTEGER NOT NULL DEFAULT 0,
                step1_3_passed INTEGER NOT NULL DEFAULT 0,
                is_completed INTEGER NOT NULL DEFAULT 0
            );
            """);

        // 기존 DB는 CREATE 가 무시되므로 ALTER 백필
        await EnsureColumnAsync(conn, "DATA_WORD_RESULT", "inning", "INTEGER NOT NULL DEFAULT 1");
        // These four calls, with the one for inning before them, run before
        // idx_word_result_unique. On a table created before inning existed, the CREATE INDEX below
        // would otherwise fail because it names inning.
        await EnsureColumnAsync(conn, "DATA_WORD_RESULT", "step1_1_passed", "INTEGER NOT NULL DEFAULT 0");
        await EnsureColumnAsync(conn, "DATA_WORD_RESULT", "step1_2_passed", "INTEGER NOT NULL DEFAULT 0");
        await EnsureColumnAsync(conn, "DATA_WORD_RESULT", "step1_3_passed", "INTEGER NOT NULL DEFAULT 0");
        await EnsureColumnAsync(conn, "DATA_WORD_RESULT", "is_completed", "INTEGER NOT NULL DEFAULT 0");

        // Allows one result per student, unit, inning and session type. For example, (7, 3, 1,
        // 'daily') inserted twice fails on the second insert, while (7, 3, 2, 'daily') is
        // accepted. Rows that only got inning through the backfill carry its default of 1. Two
        // such rows that share student, unit and session type make this CREATE INDEX fail, and the
        // method stops here.
        await conn.ExecuteAsync("""
            CREATE UNIQUE INDEX IF NOT EXISTS idx_word_result_unique
                ON DATA_WORD_RESULT(student_id, unit_no, inning, session_type);
            """);

        // Rows point to DATA_WORD_RESULT through result_id, but no FOREIGN KEY clause is declared,
        // so the link is by value only. exam_step defaults to 2, unlike the grammar and writing
        // logs, which default to 1.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_WORD_LOG ( 
                log_id INTEGER PRIMARY KEY AUTOINCREMENT,
                result_id INTEGER NOT NULL,
                student_id INTEGER NOT NULL,
                word_id INTEGER NOT NULL,
                question_type TEXT NOT NULL,
                correct_answer TEXT NOT NULL,
                student_answer TEXT NOT NULL,
                is_correct INTEGER NOT NULL DEFAULT 0,
                score INTEGER NOT NULL DEFAULT 0,
                is_new_word INTEGER NOT NULL DEFAULT 0,
                exam_step INTEGER NOT NULL DEFAULT 2,
                answered_at TEXT NOT NULL
            );
            """);

        // score is already in the CREATE TABLE above. This call concerns a DATA_WORD_LOG that was
        // created earlier without that column.
        await EnsureColumnAsync(conn, "DATA_WORD_LOG", "score", "INTEGER NOT NULL DEFAULT 0");

        // teacher_code is UNIQUE, so inserting a second teacher with the same code fails. role
        // defaults to 'teacher' and is_active to 1 when an insert omits them.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_TEACHER_INFO (
                teacher_id INTEGER PRIMARY KEY AUTOINCREMENT,
                academy_code TEXT NOT NULL DEFAULT '',
                teacher_code TEXT NOT NULL UNIQUE,
                name TEXT NOT NULL DEFAULT '',
                password_hash TEXT NOT NULL DEFAULT '',
                role TEXT NOT NULL DEFAULT 'teacher',
                is_active INTEGER NOT NULL DEFAULT 1,
                auth_token TEXT,
                token_expires_at TEXT,
                orientation_completed INTEGER NOT NULL DEFAULT 0
            );
            """);

        // Every column except the id is nullable or defaulted. That lets the seed further down
        // insert a row carrying only academy_code.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_DEVICE_AUTH (
                device_auth_id INTEGER PRIMARY KEY AUTOINCREMENT,
                academy_code TEXT NOT NULL DEFAULT '',
                device_token TEXT,
                token_expires_at TEXT,
                last_verified_at TEXT
            );
            """);

        // The column defaults match the values the seed step inserts, 'TEST' and 3, so a row
        // inserted with no values ends up the same.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_ACADEMY_INFO (
                academy_id INTEGER PRIMARY KEY AUTOINCREMENT,
                academy_code TEXT NOT NULL DEFAULT 'TEST',
                weekly_class_count INTEGER NOT NULL DEFAULT 3
            );
            """);

        // ── 문법 도메인 ──────────────────────────────────────────────────────
        // DATA_GRAMMAR_MASTERY: 문법 영역 태그별 개인 숙련도 누적 테이블
        //   - tag_code는 WORD_GRAMMAR_TAG(SERVER DB)의 tag_code와 1:1 대응
        // DATA_GRAMMAR_RESULT: 회차별 결과
        // DATA_GRAMMAR_LOG: 회차별 문항별 답안 로그 (grammar_id = WORD_GRAMMAR.grammar_id)
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_GRAMMAR_MASTERY (
                mastery_id          INTEGER PRIMARY KEY AUTOINCREMENT,
                student_id          INTEGER NOT NULL,
                tag_code            TEXT    NOT NULL,
                mastery             INTEGER NOT NULL,
                next_review_unit    INTEGER NOT NULL,
                last_reviewed_unit  INTEGER,
                UNIQUE (student_id, tag_code)
            );
            CREATE INDEX IF NOT EXISTS idx_grammar_mastery_review
                ON DATA_GRAMMAR_MASTERY(student_id, next_review_unit);
            """);

        // There is no UNIQUE constraint on (student_id, unit_no), so several result rows can exist
        // for the same student and unit. DATA_SYNTAX_RESULT, by contrast, rejects a second one.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_GRAMMAR_RESULT (
                result_id     INTEGER PRIMARY KEY AUTOINCREMENT,
                student_id    INTEGER NOT NULL,
                unit_no       INTEGER NOT NULL,
                score_first   INTEGER NOT NULL DEFAULT 0,
                score_final   INTEGER NOT NULL DEFAULT 0,
                total_count   INTEGER NOT NULL DEFAULT 0,
                correct_count INTEGER NOT NULL DEFAULT 0,
                completed_at  TEXT NOT NULL,
                is_sent       INTEGER NOT NULL DEFAULT 0,
                sent_at       TEXT
            );
            """);

        // The FOREIGN KEY ties each log to a DATA_GRAMMAR_RESULT row. SQLite checks it only on
        // connections where foreign_keys is on, and this method does not turn it on.
        // student_answer is nullable, so an unanswered item can still be logged.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_GRAMMAR_LOG (
                log_id         INTEGER PRIMARY KEY AUTOINCREMENT,
                result_id      INTEGER NOT NULL,
                student_id     INTEGER NOT NULL,
                grammar_id     INTEGER NOT NULL,
                exam_step      INTEGER NOT NULL DEFAULT 1,
                is_correct     INTEGER NOT NULL DEFAULT 0,
                student_answer TEXT,
                answered_at    TEXT NOT NULL,
                FOREIGN KEY (result_id) REFERENCES DATA_GRAMMAR_RESULT(result_id)
            );
            """);

        // ── 독해(구문) 도메인 ────────────────────────────────────────────────
        // DATA_SYNTAX_MASTERY: 구문 태그별 숙련도 누적 테이블
        // DATA_SYNTAX_RESULT:  회차별 결과 (STEP 1 단독 + STEP 2 종합)
        // DATA_SYNTAX_LOG:     문항별 답안 로그 (sentence_id 단위)
        // DATA_SYNTAX_LOG_CHUNK: 문장별 청크 답안 로그 (GPT 채점 단계 구분)
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_SYNTAX_MASTERY (
                mastery_id          INTEGER PRIMARY KEY AUTOINCREMENT,
                student_id          INTEGER NOT NULL,
                tag_code            TEXT    NOT NULL,
                mastery             INTEGER NOT NULL,
                next_review_unit    INTEGER NOT NULL,
                last_reviewed_unit  INTEGER,
                UNIQUE (student_id, tag_code)
            );
            CREATE INDEX IF NOT EXISTS idx_syntax_mastery_review
                ON DATA_SYNTAX_MASTERY(student_id, next_review_unit);
            """);

        // UNIQUE(student_id, unit_no) permits one syntax result per student and unit. score_review
        // is the only nullable score, so a row can be saved with no review score. The second index
        // covers lookups by is_sent.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_SYNTAX_RESULT (
                result_id      INTEGER PRIMARY KEY AUTOINCREMENT,
                student_id     INTEGER NOT NULL,
                unit_no        INTEGER NOT NULL,
                score_first    INTEGER NOT NULL,
                score_review   INTEGER,
                score_final    INTEGER NOT NULL,
                total_count    INTEGER NOT NULL,
                correct_count  INTEGER NOT NULL,
                completed_at   TEXT    NOT NULL,
                is_sent        INTEGER NOT NULL DEFAULT 0,
                sent_at        TEXT,
                UNIQUE(student_id, unit_no)
            );
            CREATE INDEX IF NOT EXISTS idx_syntax_result_student
                ON DATA_SYNTAX_RESULT(student_id, completed_at);
            CREATE INDEX IF NOT EXISTS idx_syntax_result_sync
                ON DATA_SYNTAX_RESULT(is_sent);
            """);

        // The CHECKs limit list_type to '-' or 'REVIEW' and step_type to the integers 1 or 2. The
        // three scores are REAL rather than INTEGER, so fractional values are kept. The three
        // indexes cover lookups by result, by student and sentence, and by student and tag.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_SYNTAX_LOG (
                log_id          INTEGER PRIMARY KEY AUTOINCREMENT,
                result_id       INTEGER NOT NULL,
                student_id      INTEGER NOT NULL,
                sentence_id     INTEGER NOT NULL,
                list_type       TEXT    NOT NULL CHECK(list_type IN ('-', 'REVIEW')),
                step_type       INTEGER NOT NULL CHECK(step_type IN (1, 2)),
                tag_code        TEXT    NOT NULL,
                is_correct      INTEGER NOT NULL,
                syntax_score    REAL    NOT NULL,
                kor_score       REAL    NOT NULL,
                sentence_score  REAL    NOT NULL,
                answered_at     TEXT    NOT NULL,
                FOREIGN KEY (result_id) REFERENCES DATA_SYNTAX_RESULT(result_id)
            );
            CREATE INDEX IF NOT EXISTS idx_syntax_log_result
                ON DATA_SYNTAX_LOG(result_id);
            CREATE INDEX IF NOT EXISTS idx_syntax_log_student
                ON DATA_SYNTAX_LOG(student_id, sentence_id, list_type);
            CREATE INDEX IF NOT EXISTS idx_syntax_log_tag
                ON DATA_SYNTAX_LOG(student_id, tag_code);
            """);

        // grade_step must be one of the six listed strings. Any other value, including a lowercase
        // variant, fails the CHECK because the comparison is case-sensitive. chunk_code and
        // syntax_correct are NOT NULL here, unlike DATA_READING_LOG_CHUNK.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_SYNTAX_LOG_CHUNK (
                chunk_log_id         INTEGER PRIMARY KEY AUTOINCREMENT,
                log_id               INTEGER NOT NULL,
                chunk_idx            INTEGER NOT NULL,
                chunk_code           TEXT    NOT NULL,
                student_chunk_words  TEXT,
                syntax_correct       INTEGER NOT NULL,
                student_kor_input    TEXT,
                kor_correct          INTEGER NOT NULL,
                kor_score            REAL    NOT NULL,
                grade_step           TEXT    NOT NULL CHECK(grade_step IN ('CACHE', 'ADMIN', 'MORPH', 'GPT_1', 'GPT_2', 'WRONG')),
                answered_at          TEXT    NOT NULL,
                FOREIGN KEY (log_id) REFERENCES DATA_SYNTAX_LOG(log_id)
            );
            CREATE INDEX IF NOT EXISTS idx_syntax_log_chunk_log
                ON DATA_SYNTAX_LOG_CHUNK(log_id);
            CREATE INDEX IF NOT EXISTS idx_syntax_log_chunk_grade
                ON DATA_SYNTAX_LOG_CHUNK(grade_step);
            """);

        // ── 통합 리딩 ─────────────────────────────────────────────────────────
        // 기존 DATA_SYNTAX_RESULT/LOG/LOG_CHUNK는 역사적 데이터로 보존.
        // 신규 리딩 세션은 아래 3개 테이블에 기록. WORD·READ·KOR_EXAM·GRAMMAR 합산 1행.
        // SYNTAX/READ_ALONG은 DATA_READING_LOG_CHUNK 에 chunk 단위 행 추가 기록.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_READING_RESULT (
                result_id     INTEGER PRIMARY KEY AUTOINCREMENT,
                student_id    INTEGER NOT NULL,
                academy_id    INTEGER NOT NULL,
                course_id     INTEGER NOT NULL,
                unit_no       INTEGER NOT NULL,
                started_at    TEXT    NOT NULL,
                completed_at  TEXT,
                is_completed  INTEGER NOT NULL DEFAULT 0,
                step1_score   INTEGER,
                step2_passed  INTEGER,
                step3_score   INTEGER,
                step4_score   INTEGER,
                step5_score   INTEGER,
                step6_score   INTEGER,
                score_final   INTEGER,
                is_sent       INTEGER NOT NULL DEFAULT 0,
                sent_at       TEXT,
                created_at    TEXT    NOT NULL
            );
            CREATE INDEX IF NOT EXISTS idx_reading_result_student
                ON DATA_READING_RESULT(student_id, started_at);
            CREATE INDEX IF NOT EXISTS idx_reading_result_sync
                ON DATA_READING_RESULT(is_sent);
            """);

        // step_type here is TEXT limited to six names, whereas DATA_SYNTAX_LOG.step_type is an
        // integer 1 or 2. item_id is not tied to any table, so its meaning depends on step_type.
        // score is REAL and is required on every row.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_READING_LOG (
                log_id         INTEGER PRIMARY KEY AUTOINCREMENT,
                result_id      INTEGER NOT NULL,
                student_id     INTEGER NOT NULL,
                step_type      TEXT    NOT NULL CHECK(step_type IN ('WORD','READ','KOR_EXAM','READ_ALONG','GRAMMAR','SYNTAX')),
                item_id        INTEGER NOT NULL,
                student_input  TEXT,
                is_correct     INTEGER NOT NULL,
                score          REAL    NOT NULL,
                answered_at    TEXT    NOT NULL,
                FOREIGN KEY (result_id) REFERENCES DATA_READING_RESULT(result_id)
            );
            CREATE INDEX IF NOT EXISTS idx_reading_log_result
                ON DATA_READING_LOG(result_id);
            """);


        // DATA_READING_LOG.student_id — 2026-04 추가 (서버 동기화 가속화).
        // 기존 DB 에는 CREATE TABLE IF NOT EXISTS 가 작동하지 않으므로 백필 필요.
        await EnsureColumnAsync(conn, "DATA_READING_LOG", "student_id", "INTEGER NOT NULL DEFAULT 0");
        // Must follow the student_id backfill just above. On an older DATA_READING_LOG without
        // that column, this index would fail. Rows that existed before the backfill carry
        // student_id 0, not their real student.
        await conn.ExecuteAsync("""
            CREATE INDEX IF NOT EXISTS idx_reading_log_student
                ON DATA_READING_LOG(student_id);
            """);

        // chunk_code may be NULL or one of six codes, and syntax_correct is nullable. A chunk can
        // therefore be stored with only the Korean-input fields filled. kor_correct, kor_score and
        // grade_step are always required.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_READING_LOG_CHUNK (
                chunk_log_id         INTEGER PRIMARY KEY AUTOINCREMENT,
                log_id               INTEGER NOT NULL,
                chunk_idx            INTEGER NOT NULL,
                chunk_code           TEXT    CHECK(chunk_code IS NULL OR chunk_code IN ('S','V','O','SC','OC','M')),
                student_chunk_words  TEXT,
                syntax_correct       INTEGER,
                student_kor_input    TEXT,
                kor_correct          INTEGER NOT NULL,
                kor_score            REAL    NOT NULL,
                grade_step           TEXT    NOT NULL CHECK(grade_step IN ('CACHE','ADMIN','MORPH','GPT_1','GPT_2','WRONG')),
                answered_at          TEXT    NOT NULL,
                FOREIGN KEY (log_id) REFERENCES DATA_READING_LOG(log_id)
            );
            CREATE INDEX IF NOT EXISTS idx_reading_log_chunk_log
                ON DATA_READING_LOG_CHUNK(log_id);
            """);

        // ── 말하기 도메인 ────────────────────────────────────────────────────
        // DATA_SPEAKING_STATUS: 학생×문장별 마스터리 상태 추적
        //   - count: 발화 성공 횟수
        //   - mastery_percent: count의 백분율 표현
        //   - graduated: 졸업 플래그
        //   - next_review_unit: 다음 복습 예정 unitNo
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_SPEAKING_STATUS (
                status_id          INTEGER PRIMARY KEY AUTOINCREMENT,
                student_id         INTEGER NOT NULL,
                sentence_id        INTEGER NOT NULL,
                count              INTEGER NOT NULL DEFAULT 0,
                mastery_percent    INTEGER NOT NULL DEFAULT 0,
                graduated          INTEGER NOT NULL DEFAULT 0,
                created_unit_no    INTEGER NOT NULL,
                last_reviewed_unit INTEGER,
                next_review_unit   INTEGER NOT NULL,
                created_at         TEXT NOT NULL,
                last_updated_at    TEXT,
                UNIQUE(student_id, sentence_id)
            );
            CREATE INDEX IF NOT EXISTS idx_speaking_status_review
                ON DATA_SPEAKING_STATUS(student_id, next_review_unit);
            CREATE INDEX IF NOT EXISTS idx_speaking_status_graduated
                ON DATA_SPEAKING_STATUS(student_id, graduated);
            """);

        // DATA_SPEAKING_RESULT: 회차(unit)별 말하기 결과 1행 (DATA_READING_RESULT 패턴)
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_SPEAKING_RESULT (
                result_id         INTEGER PRIMARY KEY AUTOINCREMENT,
                student_id        INTEGER NOT NULL,
                unit_no           INTEGER NOT NULL,
                level             INTEGER NOT NULL,
                is_test_mode      INTEGER NOT NULL DEFAULT 0,
                step1_count       INTEGER NOT NULL DEFAULT 0,
                step2_count       INTEGER NOT NULL DEFAULT 0,
                step3_total       INTEGER NOT NULL DEFAULT 0,
                step3_correct     INTEGER NOT NULL DEFAULT 0,
                score_final       INTEGER NOT NULL DEFAULT 0,
                mastery_up_count  INTEGER NOT NULL DEFAULT 0,
                started_at        TEXT NOT NULL,
                completed_at      TEXT NOT NULL,
                is_sent           INTEGER NOT NULL DEFAULT 0,
                sent_at           TEXT,
                UNIQUE(student_id, unit_no)
            );
            CREATE INDEX IF NOT EXISTS idx_speaking_result_student
                ON DATA_SPEAKING_RESULT(student_id, completed_at);
            CREATE INDEX IF NOT EXISTS idx_speaking_result_sync
                ON DATA_SPEAKING_RESULT(is_sent);
            """);

        // sent_at is already in the CREATE TABLE above. This call concerns a DATA_SPEAKING_RESULT
        // that was created earlier without it.
        await EnsureColumnAsync(conn, "DATA_SPEAKING_RESULT", "sent_at", "TEXT");

        // DATA_SPEAKING_LOG: 문항별 답안 로그 (DATA_READING_LOG 패턴 + step 컬럼)
        //   - recognized_text: STT 인식 결과
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_SPEAKING_LOG (
                log_id           INTEGER PRIMARY KEY AUTOINCREMENT,
                result_id        INTEGER NOT NULL,
                student_id       INTEGER NOT NULL,
                sentence_id      INTEGER NOT NULL,
                step             TEXT NOT NULL CHECK(step IN ('step1', 'step2', 'step3')),
                recognized_text  TEXT,
                match_rate       INTEGER,
                is_correct       INTEGER,
                mastery_before   INTEGER,
                mastery_after    INTEGER,
                answered_at      TEXT NOT NULL
            );
            CREATE INDEX IF NOT EXISTS idx_speaking_log_result
                ON DATA_SPEAKING_LOG(result_id);
            CREATE INDEX IF NOT EXISTS idx_speaking_log_student
                ON DATA_SPEAKING_LOG(student_id, sentence_id, step);
            """);

        // 시드: 로컬 DB에 아카데미 행이 없으면 생성 (서버로부터 학생/강사 행 수신 전까지 임시)
        var existingAcademyId = await conn.QueryFirstOrDefaultAsync<int?>(
            "SELECT academy_id FROM DATA_ACADEMY_INFO LIMIT 1");
        // QueryFirstOrDefaultAsync<int?> returns null when the table has no rows. Any existing
        // row, whatever its code, skips the insert, so at most one seed row is added per run.
        if (existingAcademyId is null)
        {
            // Both values match the column defaults. This row is what the LIMIT 1 check finds on
            // the next run, so the insert does not repeat.
            await conn.ExecuteAsync("""
                INSERT INTO DATA_ACADEMY_INFO (academy_code, weekly_class_count)
                VALUES ('TEST', 3)
                """);
        }

        // 시드: DATA_DEVICE_AUTH — 단말 인증 단일 행 보장 (로그인 정보와 독립)
        var existingDeviceAuthId = await conn.QueryFirstOrDefaultAsync<int?>(
            "SELECT device_auth_id FROM DATA_DEVICE_AUTH LIMIT 1");
        // The check and the insert are two separate statements. The table must already exist,
        // which the CREATE for DATA_DEVICE_AUTH earlier in this method ensures.
        if (existingDeviceAuthId is null)
        {
            // Only academy_code is given. device_token, token_expires_at and last_verified_at
            // start as NULL.
            await conn.ExecuteAsync("INSERT INTO DATA_DEVICE_AUTH (academy_code) VALUES ('TEST')");
        }

        // ── 스피킹-라이팅 도메인 ─────────────────────────────────────────────
        // DATA_WRITING_RESULT: 회차별 통합 결과 (1행으로 writing/speaking 점수 합산)
        // DATA_WRITING_LOG: 라이팅 세션 문항별 답안 로그
        // DATA_WRITING_LOG_SPEAKING: 스피킹 세션 문항 채점 결과
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_WRITING_RESULT (
                result_id            INTEGER PRIMARY KEY AUTOINCREMENT,
                student_id           INTEGER NOT NULL,
                unit_no              INTEGER NOT NULL,
                step1_passed         INTEGER NOT NULL DEFAULT 0,
                step2_passed         INTEGER NOT NULL DEFAULT 0,
                step3_passed         INTEGER NOT NULL DEFAULT 0,
                write_score_first    INTEGER,
                write_score_final    INTEGER,
                write_total_count    INTEGER NOT NULL DEFAULT 0,
                write_correct_count  INTEGER NOT NULL DEFAULT 0,
                speak_score_first    INTEGER,
                speak_score_final    INTEGER,
                speak_total_count    INTEGER NOT NULL DEFAULT 0,
                speak_correct_count  INTEGER NOT NULL DEFAULT 0,
                started_at           TEXT NOT NULL,
                completed_at         TEXT,
                is_sent              INTEGER NOT NULL DEFAULT 0,
                sent_at              TEXT,
                UNIQUE(student_id, unit_no)
            );
            CREATE INDEX IF NOT EXISTS idx_writing_result_student
                ON DATA_WRITING_RESULT(student_id, completed_at);
            CREATE INDEX IF NOT EXISTS idx_writing_result_sync
                ON DATA_WRITING_RESULT(is_sent);
            """);

        // grading_source must be one of four codes, and an insert with any other value fails.
        // score has no default, so every insert must supply it.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_WRITING_LOG (
                log_id          INTEGER PRIMARY KEY AUTOINCREMENT,
                result_id       INTEGER NOT NULL,
                student_id      INTEGER NOT NULL,
                sentence_id     INTEGER NOT NULL,
                exam_step       INTEGER NOT NULL DEFAULT 1,
                is_correct      INTEGER NOT NULL DEFAULT 0,
                score           INTEGER NOT NULL,
                grading_source  TEXT NOT NULL
                                CHECK(grading_source IN ('CACHE','ORIGIN','SYN','GPT')),
                student_answer  TEXT,
                answered_at     TEXT NOT NULL,
                FOREIGN KEY (result_id) REFERENCES DATA_WRITING_RESULT(result_id)
            );
            CREATE INDEX IF NOT EXISTS idx_writing_log_result
                ON DATA_WRITING_LOG(result_id);
            CREATE INDEX IF NOT EXISTS idx_writing_log_student
                ON DATA_WRITING_LOG(student_id, sentence_id);
            """);

        // The columns follow DATA_WRITING_LOG, but grading_source and student_answer are replaced
        // by recognized_text and match_rate. Both of those are nullable, so a row can be logged
        // without recognition output.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_WRITING_LOG_SPEAKING (
                log_id           INTEGER PRIMARY KEY AUTOINCREMENT,
                result_id        INTEGER NOT NULL,
                student_id       INTEGER NOT NULL,
                sentence_id      INTEGER NOT NULL,
                exam_step        INTEGER NOT NULL DEFAULT 1,
                is_correct       INTEGER NOT NULL DEFAULT 0,
                score            INTEGER NOT NULL,
                recognized_text  TEXT,
                match_rate       INTEGER,
                answered_at      TEXT NOT NULL,
                FOREIGN KEY (result_id) REFERENCES DATA_WRITING_RESULT(result_id)
            );
            CREATE INDEX IF NOT EXISTS idx_writing_log_speaking_result
                ON DATA_WRITING_LOG_SPEAKING(result_id);
            CREATE INDEX IF NOT EXISTS idx_writing_log_speaking_student
                ON DATA_WRITING_LOG_SPEAKING(student_id, sentence_id);
            """);

        // ── 통합 리스닝 도메인 ──────────────────────────────────────────────────
        // DATA_LISTENING_RESULT: 회차별 통합 결과 (STEP 1~3)
        // DATA_LISTENING_LOG:    STEP 1·2 문항 채점 로그
        // DATA_LISTENING_DICTATION_LOG: STEP 3 문장별 반복 듣기 로그
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_LISTENING_RESULT (
                result_id     INTEGER PRIMARY KEY AUTOINCREMENT,
                student_id    INTEGER NOT NULL,
                unit_no       INTEGER NOT NULL,
                step1_passed  INTEGER NOT NULL DEFAULT 0,
                step2_passed  INTEGER NOT NULL DEFAULT 0,
                step3_passed  INTEGER NOT NULL DEFAULT 0,
                score_first   INTEGER,
                score_final   INTEGER,
                total_count   INTEGER NOT NULL DEFAULT 0,
                correct_count INTEGER NOT NULL DEFAULT 0,
                started_at    TEXT NOT NULL,
                completed_at  TEXT,
                is_sent       INTEGER NOT NULL DEFAULT 0,
                sent_at       TEXT,
                UNIQUE(student_id, unit_no)
            );
            CREATE INDEX IF NOT EXISTS idx_listening_result_student
                ON DATA_LISTENING_RESULT(student_id, completed_at);
            CREATE INDEX IF NOT EXISTS idx_listening_result_sync
                ON DATA_LISTENING_RESULT(is_sent);
            """);

        // The result index is on (result_id, que_no), so lookups of a result's answers in question
        // order can use it. student_answer is nullable for unanswered items.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_LISTENING_LOG (
                log_id          INTEGER PRIMARY KEY AUTOINCREMENT,
                result_id       INTEGER NOT NULL,
                student_id      INTEGER NOT NULL,
                list_id         INTEGER NOT NULL,
                que_no          INTEGER NOT NULL,
                exam_step       INTEGER NOT NULL DEFAULT 1,
                student_answer  TEXT,
                is_correct      INTEGER NOT NULL DEFAULT 0,
                answered_at     TEXT NOT NULL,
                FOREIGN KEY (result_id) REFERENCES DATA_LISTENING_RESULT(result_id)
            );
            CREATE INDEX IF NOT EXISTS idx_listening_log_result
                ON DATA_LISTENING_LOG(result_id, que_no);
            CREATE INDEX IF NOT EXISTS idx_listening_log_student
                ON DATA_LISTENING_LOG(student_id, list_id);
            """);

        // attempt_count defaults to 0 and is_correct to 0, so a row inserted before any attempt is
        // counted starts as not correct with zero attempts.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_LISTENING_DICTATION_LOG (
                log_id          INTEGER PRIMARY KEY AUTOINCREMENT,
                result_id       INTEGER NOT NULL,
                student_id      INTEGER NOT NULL,
                sentence_id     INTEGER NOT NULL,
                attempt_count   INTEGER NOT NULL DEFAULT 0,
                is_correct      INTEGER NOT NULL DEFAULT 0,
                student_input   TEXT,
                answered_at     TEXT NOT NULL,
                FOREIGN KEY (result_id) REFERENCES DATA_LISTENING_RESULT(result_id)
            );
            CREATE INDEX IF NOT EXISTS idx_listening_dictation_log_result
                ON DATA_LISTENING_DICTATION_LOG(result_id, sentence_id);
            CREATE INDEX IF NOT EXISTS idx_listening_dictation_log_student
                ON DATA_LISTENING_DICTATION_LOG(student_id, sentence_id);
            """);

        // ── 학원 휴일 (공휴일·자체휴강) ──────────────────────────────────────
        // skip_on=1 → 처리기한 스킵 대상
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_ACADEMY_HOLIDAY (
                holiday_id    INTEGER PRIMARY KEY AUTOINCREMENT,
                academy_code  TEXT    NOT NULL,
                holiday_date  TEXT    NOT NULL,
                holiday_type  TEXT    NOT NULL CHECK(holiday_type IN ('PUBLIC','VACATION')),
                holiday_name  TEXT,
                skip_on       INTEGER NOT NULL DEFAULT 1,
                created_at    TEXT    NOT NULL,
                UNIQUE (academy_code, holiday_date)
            );
            CREATE INDEX IF NOT EXISTS idx_holiday_academy_date
                ON DATA_ACADEMY_HOLIDAY(academy_code, holiday_date);
            """);

        // ── 레벨테스트 ─────────────────────────────────────────────────────
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_LEVELTEST_SUBMISSION (
                submission_id        INTEGER PRIMARY KEY AUTOINCREMENT,
                academy_code         TEXT    NOT NULL,
                submission_code      TEXT    NOT NULL,
                student_name         TEXT    NOT NULL,
                grade                TEXT    NOT NULL,
                study_period         TEXT    NOT NULL,
                self_level           TEXT    NOT NULL,
                start_level          INTEGER NOT NULL,
                word_final_level     INTEGER,
                grammar_final_level  INTEGER,
                reading_final_level  INTEGER,
                started_at           TEXT    NOT NULL,
                completed_at         TEXT,
                is_sent              INTEGER NOT NULL DEFAULT 0,
                sent_at              TEXT,
                UNIQUE (academy_code, submission_code)
            );
            CREATE INDEX IF NOT EXISTS idx_leveltest_submission_sync
                ON DATA_LEVELTEST_SUBMISSION(is_sent);
            """);

        // The four columns in these calls are not in the CREATE TABLE above. Both new and older
        // databases get them only through these calls, and they are nullable or untyped beyond
        // INTEGER and TEXT.
        await EnsureColumnAsync(conn, "DATA_LEVELTEST_SUBMISSION", "word_confirmed_level", "INTEGER");
        await EnsureColumnAsync(conn, "DATA_LEVELTEST_SUBMISSION", "grammar_confirmed_level", "INTEGER");
        await EnsureColumnAsync(conn, "DATA_LEVELTEST_SUBMISSION", "reading_confirmed_level", "INTEGER");
        await EnsureColumnAsync(conn, "DATA_LEVELTEST_SUBMISSION", "reviewed_at", "TEXT");

        // phase must be 'WORD', 'GRAMMAR' or 'READING', and the FOREIGN KEY to
        // DATA_LEVELTEST_SUBMISSION is checked only when foreign_keys is on. time_spent_sec and
        // student_answer are nullable.
        await conn.ExecuteAsync("""
            CREATE TABLE IF NOT EXISTS DATA_LEVELTEST_LOG (
                log_id          INTEGER PRIMARY KEY AUTOINCREMENT,
                submission_id   INTEGER NOT NULL,
                phase           TEXT    NOT NULL CHECK(phase IN ('WORD','GRAMMAR','READING')),
                level           INTEGER NOT NULL,
                batch_no        INTEGER NOT NULL,
                question_id     INTEGER NOT NULL,
                student_answer  TEXT,
                is_correct      INTEGER NOT NULL,
                time_spent_sec  INTEGER,
                answered_at     TEXT    NOT NULL,
                FOREIGN KEY (submission_id) REFERENCES DATA_LEVELTEST_SUBMISSION(submission_id)
            );
            CREATE INDEX IF NOT EXISTS idx_leveltest_log_submission
                ON DATA_LEVELTEST_LOG(submission_id);
            """);
    }
}
