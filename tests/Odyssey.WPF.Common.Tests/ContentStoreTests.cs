/*
 * Integration tests for ContentDatabaseService that build the read-only content database on disk
 * from the shipped schema and seed scripts, then check each module's queries against known seed
 * rows. Each test rebuilds the file through OpenAsync, so no test depends on another's state.
 * BuildContentAsync writes the file at the same path the service reads from, optionally keyed with
 * a password. The opening test also shows the service's open rules: no file, a plain file, an
 * encrypted file without a stored key, with the right key and with a wrong one. The other tests
 * cover one content area each, including null and empty results for unknown ids and empty id
 * lists.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Constants;
using Odyssey.WPF.Common.Models.Content.Word;
using Odyssey.WPF.Common.Services.Database;
using Xunit;

namespace Odyssey.WPF.Common.Tests;

// JOBS 17–26: 배포 레이아웃(content_schema.sql)과 테스트 행으로 만든 odyssey_content.db 를 읽는다.
public class ContentStoreTests
{
    /// <summary>
    /// Resolves to the exact file the service opens, so the builder below and the service meet on
    /// one path without passing it around.
    /// </summary>
    private static string ContentPath => Path.Combine(Path.GetFullPath(AppConfig.ContentDbFolder), AppConfig.ContentDbFileName);

    /// <summary>
    /// Recreates the content file from scratch. A non-null key makes Microsoft.Data.Sqlite key the
    /// connection, so the file is written encrypted and only opens again with that key.
    /// </summary>
    private static async Task BuildContentAsync(string? key = null)
    {
        // Pooled connections from an earlier test can keep the file open, so the pools are cleared
        // before the delete below.
        SqliteConnection.ClearAllPools();
        Directory.CreateDirectory(Path.GetDirectoryName(ContentPath)!);
        // File.Delete does not throw when the file is absent, so the first build in a fresh folder
        // works too.
        File.Delete(ContentPath);
        // Pooling is off so disposing this connection releases the file and the service can open
        // it right after.
        var builder = new SqliteConnectionStringBuilder { DataSource = ContentPath, Pooling = false };
        if (key != null) builder.Password = key;
        using var conn = new SqliteConnection(builder.ToString());
        // Schema and seed run as one batch in that order, because the seed rows need the tables to
        // exist first.
        await conn.ExecuteAsync(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "content_schema.sql"))
                              + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "content_seed.sql")));
    }

    /// <summary>
    /// Common setup for the per-module tests: a fresh, unencrypted content file plus a new service
    /// instance.
    /// </summary>
    private static async Task<ContentDatabaseService> OpenAsync()
    {
        await BuildContentAsync();
        // This Dapper switch is process-wide, so with it off the assertions only pass if the
        // service's results map onto model properties without Dapper's underscore matching.
        DefaultTypeMap.MatchNamesWithUnderscores = false;   // 콘텐츠 서비스만 쓰는 앱처럼
        return new ContentDatabaseService();
    }

    /// <summary>
    /// Writes the key file into the app data folder. The encrypted cases below show TryOpenAsync
    /// reads its key from there.
    /// </summary>
    private static void StoreKey(string key)
    {
        Directory.CreateDirectory(AppConfig.AppDataFolder);
        File.WriteAllText(Path.Combine(AppConfig.AppDataFolder, "content.key"), key);
    }

    [Fact]
    public async Task TryOpen_PlainEncryptedWithStoredKeyWrongKeyAndMissingFile()
    {
        // Starts from a new app data folder, so no key file from another test is present.
        TestEnvironment.NewAppDataFolder();
        SqliteConnection.ClearAllPools();
        File.Delete(ContentPath);
        // With no content file at the path, opening reports false.
        Assert.False(await new ContentDatabaseService().TryOpenAsync());

        await BuildContentAsync();
        Assert.True(await new ContentDatabaseService().TryOpenAsync());

        await BuildContentAsync("odyssey-test-key");
        // The same key the file was built with is later stored, so the only difference between
        // this false and the next true is the key file.
        Assert.False(await new ContentDatabaseService().TryOpenAsync());      // 저장된 키 없음
        StoreKey("odyssey-test-key");
        var content = new ContentDatabaseService();
        Assert.True(await content.TryOpenAsync());
        // Queries work after an encrypted open. Course 3 has three seeded words, the same count
        // WordContent checks on a plain file.
        Assert.Equal(3, await content.GetTotalWordCountAsync(3));
        StoreKey("wrong-key");
        // A key that does not match the file also gives false rather than an exception.
        Assert.False(await new ContentDatabaseService().TryOpenAsync());
    }

    [Fact]
    public async Task WordContent()
    {
        var content = await OpenAsync();
        // Words come back as a list in a fixed order. Word 103 has no image, so ImageUrl stays
        // null rather than becoming an empty string.
        var range = await content.GetWordsByRangeAsync(3, 2, 2);
        Assert.Equal(new[] { (102, 10, "apple", "i/102.png"), (103, 11, "run", (string?)null) }, range.Select(w => (w.WordId, w.UnitId, w.Word, w.ImageUrl)));
        // The stored learning type maps onto the WordLearningType enum.
        Assert.Equal((WordLearningType.Image, WordLearningType.Video), (range[0].LearningType, range[1].LearningType));
        // Unknown id 999 is simply left out, so the result holds one word.
        var byIds = await content.GetWordsByIdsAsync(new List<int> { 101, 999 });
        Assert.Equal(("return", "a/101.mp3", "re.turn", "re-turn", WordLearningType.Etymology),
            byIds.Select(w => (w.Word, w.AudioUrl, w.EtymologySplit, w.SyllableSplit, w.LearningType)).Single());
        // An empty id list yields an empty result rather than a query error.
        Assert.Empty(await content.GetWordsByIdsAsync(new List<int>()));
        // An unknown course gives a count of 0, not null.
        Assert.Equal((3, 1, 0), (await content.GetTotalWordCountAsync(3), await content.GetTotalWordCountAsync(4), await content.GetTotalWordCountAsync(9)));
        // GetWordUnitAsync returns an object or null. The is-pattern turns null into default so a
        // missing unit would fail the tuple comparison.
        Assert.Equal((11, "Unit 2"), (await content.GetWordUnitAsync(3, 2)) is { } u ? (u.UnitId, u.UnitTitle) : default);
        Assert.Null(await content.GetWordUnitAsync(4, 2));
        // A course name lookup for an unknown id gives null.
        Assert.Equal(("4급 단어", (string?)null), (await content.GetWordCourseNameAsync(4), await content.GetWordCourseNameAsync(9)));
        // Synonym order is not part of the contract, so both sides are compared sorted.
        Assert.Equal(new[] { "귀환하다", "복귀하다" }, (await content.GetKoreanSynonymsAsync(101)).OrderBy(s => s));
        Assert.Equal(new[] { "come back", "go back" }, (await content.GetEnglishSynonymsAsync(101)).OrderBy(s => s));
        Assert.Empty(await content.GetEnglishSynonymsAsync(102));
        // Wrong choices are compared without sorting, so their order comes from the service.
        Assert.Equal(new[] { "머물다", "떠나다" }, (await content.GetWordWrongChoicesAsync("return")).Select(w => w.WrongMeaning));
    }

    [Fact]
    public async Task GrammarContent()
    {
        var content = await OpenAsync();
        var unit = (await content.GetGrammarUnitByIdAsync(31))!;
        // GetTagCodes and GetVideoUrls unpack list-valued columns: unit 31 carries two tag codes
        // and two video URLs.
        Assert.Equal((1, "be동사", "G_BE,G_NOT", 2), (unit.CourseId, unit.UnitTitle, string.Join(",", unit.GetTagCodes()), unit.GetVideoUrls().Count));
        Assert.Null(await content.GetGrammarUnitByIdAsync(99));
        Assert.Equal("문법 기초", await content.GetGrammarCourseNameAsync(1));
        Assert.Equal(new[] { "be동사란?", "I am a boy." }, (await content.GetExplSentencesAsync(31)).Select(s => s.Sentence));
        // Tag G_X matches no group and is ignored. Groups 1 and 2 come from the two real tags.
        Assert.Equal(new[] { 1, 2 }, (await content.GetGroupsByTagsAsync(new List<string> { "G_BE", "G_NOT", "G_X" })).Select(g => g.GroupNo).OrderBy(n => n));
        Assert.Empty(await content.GetGroupsByTagsAsync(new List<string>()));
        var items = await content.GetItemsByGroupAsync(1);
        Assert.Equal(new[] { 1001, 1002 }, items.Select(i => i.GrammarId).OrderBy(i => i));
        // GetChoices unpacks the choice list of item 1001 in stored order.
        Assert.Equal(new[] { "am", "is", "are" }, items.Single(i => i.GrammarId == 1001).GetChoices());
        var byIds = await content.GetItemsByIdsAsync(new List<int> { 1001, 1003, 1004 });
        // Id 1003 has no item. The others report whether they are multiple choice: 1001 yes, 1004
        // no.
        Assert.Equal(new[] { (1001, true), (1004, false) }, byIds.Select(i => (i.GrammarId, i.IsMultipleChoice)).OrderBy(i => i.GrammarId));
        Assert.Equal(new[] { "I am not happy.", "I'm not happy." }, (await content.GetAnswersByItemIdAsync(1004)).Select(a => a.AnswerText).OrderBy(a => a));
        // A multiple-choice item has no typed answers, so the list is empty.
        Assert.Empty(await content.GetAnswersByItemIdAsync(1001));
        // Tightening the last argument from 5 to 1 leaves one of the two G_BE review items.
        var reviews = await content.GetReviewItemsByTagAndDifficultyAsync("G_BE", 1, 5);
        Assert.Equal(new[] { 1, 2 }, reviews.Select(r => r.ReviewId).OrderBy(r => r));
        Assert.Single(await content.GetReviewItemsByTagAndDifficultyAsync("G_BE", 1, 1));
        Assert.Equal(2, (await content.GetAnswersByReviewItemIdAsync(2)).Count);
        // Unit 31 is followed by 32. Unit 33 has no successor and 99 does not exist, and both give
        // null.
        Assert.Equal((32, (int?)null, (int?)null), (await content.GetNextUnitIdAsync(31), await content.GetNextUnitIdAsync(33), await content.GetNextUnitIdAsync(99)));
    }

    [Fact]
    public async Task SyntaxContent()
    {
        var content = await OpenAsync();
        Assert.Equal(("주어와 동사", "S_SV"), (await content.GetSyntaxUnitByIdAsync(41)) is { } u ? (u.UnitTitle, u.TagCode) : default);
        Assert.Equal("구문 기초", await content.GetSyntaxCourseNameAsync(1));
        var study = await content.GetSyntaxStudySentencesAsync(41);
        // Study sentences come back as 402 then 401, an order set by the service and not by
        // ascending id.
        Assert.Equal(new[] { 402, 401 }, study.Select(s => s.SentenceId));
        // GetEngChunks splits the English sentence of 401 into its chunks.
        Assert.Equal(new[] { "Birds", "fly." }, study[1].GetEngChunks());
        Assert.Equal(new[] { 403 }, (await content.GetSyntaxExamSentencesAsync(41)).Select(s => s.SentenceId));
        // Reading syntax sentences are the study list followed by the exam list.
        Assert.Equal(new[] { 402, 401, 403 }, (await content.GetReadingSyntaxSentencesAsync(41)).Select(s => s.SentenceId));
        Assert.Equal(new[] { 451 }, (await content.GetSyntaxReviewSentencesByTagAsync("S_SV")).Select(s => s.SentenceId));
        // Korean answers are ordered by chunk index, and one chunk can have several accepted
        // inputs.
        Assert.Equal(new[] { (0, "새들은"), (1, "날아간다"), (1, "난다") }, (await content.GetSyntaxKorAnswersAsync(401)).Select(a => (a.ChunkIdx, a.KorInput)));
        Assert.Equal(new[] { "고양이는" }, (await content.GetSyntaxReviewKorAnswersAsync(451)).Select(a => a.KorInput));
        // Unknown id 999 is dropped, and the order is not asserted.
        Assert.Equal(new[] { 401, 404 }, (await content.GetSyntaxSentencesByIdsAsync(new List<int> { 404, 401, 999 })).Select(s => s.SentenceId).OrderBy(i => i));
        Assert.Equal(2, (await content.GetSyntaxReviewSentencesByIdsAsync(new List<int> { 451, 452 })).Count);
        Assert.Empty(await content.GetSyntaxReviewSentencesByIdsAsync(new List<int>()));
        Assert.Equal("주어를 찾으세요", (await content.GetSyntaxHelperAsync(1, "S", "HINT"))!.MessageText);
        Assert.Null(await content.GetSyntaxHelperAsync(1, "V", "HINT"));                 // 문장별 안내·꺼진 안내는 기본 안내가 아니다
        // Unit 42 is the last syntax unit, so there is no next id.
        Assert.Equal((42, (int?)null), (await content.GetNextSyntaxUnitIdAsync(41), await content.GetNextSyntaxUnitIdAsync(42)));
    }

    [Fact]
    public async Task ReadingContent()
    {
        var content = await OpenAsync();
        // TotalSentences is 2 for unit 51 in the seed.
        Assert.Equal(("My Day", "p/51.pdf", 2), (await content.GetReadingUnitByIdAsync(51)) is { } u ? (u.UnitTitle, u.PdfUrl, u.TotalSentences) : default);
        Assert.Equal("리딩 기초", await content.GetReadingCourseNameAsync(1));
        // Unit 53 is last and 99 does not exist, and both yield null.
        Assert.Equal((53, (int?)null, (int?)null), (await content.GetNextReadingUnitIdAsync(51), await content.GetNextReadingUnitIdAsync(53), await content.GetNextReadingUnitIdAsync(99)));
        Assert.Equal(new[] { ("get up", "PHRASE"), ("lunch", "SINGLE") }, (await content.GetReadingWordsByUnitAsync(51)).Select(w => (w.Word, w.WordType)));
        Assert.Equal(new[] { 511, 513 }, (await content.GetReadingWordsByIdsAsync(new List<int> { 513, 511 })).Select(w => w.WordId).OrderBy(i => i));
        var sentences = await content.GetReadingSentencesByUnitAsync(51);
        // Reading sentences come back as 5102 then 5101, not in id order.
        Assert.Equal(new[] { 5102, 5101 }, sentences.Select(s => s.SentenceId));
        // Korean chunks and the extra words of sentence 5101 are joined into one sequence for the
        // check.
        Assert.Equal(new[] { "나는", "점심을 먹는다", "lunch" }, sentences[1].GetKorChunks().Concat(sentences[1].GetWordPlus()));
        Assert.Single(await content.GetReadingSentencesByIdsAsync(new List<int> { 5103 }));
        Assert.Equal(new[] { "현재시제", "I eat." }, (await content.GetReadingGrammarExplAsync(51)).Select(g => g.Content));
        var card = (await content.GetReadingGrammarCardAsync(51))!;
        // GetBlankWordIndices and GetBlankChoices unpack the card's list columns. The second
        // choice of the first blank is checked.
        Assert.Equal((61, "1,3", "eats"), (card.CardId, string.Join(",", card.GetBlankWordIndices()), card.GetBlankChoices()[0][1]));
        Assert.Null(await content.GetReadingGrammarCardAsync(53));
        // Questions come back in QueNo order with their answer numbers.
        Assert.Equal(new[] { (1, 1), (2, 2) }, (await content.GetReadingGrammarTestQuestionsAsync(61)).Select(q => (q.QueNo, q.Answer)));
        // A case helper matches on course, sentence, chunk index and word. Changing only the word
        // to lunch gives null on the next line.
        Assert.Equal("동사는 eat lunch 전체입니다", (await content.GetReadingHelperByCaseAsync(1, 5101, 1, "eat"))!.Message);
        Assert.Null(await content.GetReadingHelperByCaseAsync(1, 5101, 1, "lunch"));
        Assert.Equal("주어를 찾아보세요", (await content.GetReadingHelperByDefaultAsync(1, "S"))!.Message);
        // Role V has no default reading helper in course 1.
        Assert.Null(await content.GetReadingHelperByDefaultAsync(1, "V"));
    }

    [Fact]
    public async Task SpeakingContent()
    {
        var content = await OpenAsync();
        var sentences = await content.GetSpeakingSentencesByUnitAsync(71);
        // CreatedAt is read into DateTime, and the sentences keep creation order.
        Assert.Equal(new[] { ("Hello.", new DateTime(2026, 1, 1, 10, 0, 0)), ("How are you?", new DateTime(2026, 1, 2, 10, 0, 0)) },
            sentences.Select(s => (s.SentenceEn, s.CreatedAt)));
        Assert.Equal(new[] { 7101, 7103 }, (await content.GetSpeakingSentencesByIdsAsync(new List<int> { 7103, 7101 })).Select(s => s.SentenceId).OrderBy(i => i));
        Assert.Empty(await content.GetSpeakingSentencesByIdsAsync(new List<int>()));
        // Levels 1, 2 and 9 give 40, 60 and 80 units.
        Assert.Equal((40, 60, 80), (await content.GetSpeakingTotalUnitsByLevelAsync(1), await content.GetSpeakingTotalUnitsByLevelAsync(2), await content.GetSpeakingTotalUnitsByLevelAsync(9)));
        Assert.Equal(("Test 1", 1), (await content.GetSpeakingUnitByIdAsync(72)) is { } u ? (u.UnitTitle, u.IsTest) : default);
        Assert.Null(await content.GetSpeakingUnitByIdAsync(99));
        // The by-level and by-course lookups for 2 return different names, so they read different
        // rows. Unknown level 9 gives null.
        Assert.Equal(("말하기 2단계", "말하기 2단계 (구)", (string?)null),
            (await content.GetSpeakingCourseNameByLevelAsync(2), await content.GetSpeakingCourseNameAsync(2), await content.GetSpeakingCourseNameByLevelAsync(9)));
    }

    [Fact]
    public async Task WritingContent()
    {
        var content = await OpenAsync();
        Assert.Equal("W_PRES", (await content.GetWritingUnitByIdAsync(81))!.TagCode);
        // Unit 82 has no writing row, so the lookup returns null.
        Assert.Null(await content.GetWritingUnitByIdAsync(82));
        Assert.Equal("영작 기초", await content.GetWritingCourseNameAsync(1));
        Assert.Equal(new[] { "go", "school" }, (await content.GetWritingWordsByUnitIdAsync(81)).Select(w => w.Word));
        // The list type argument filters the unit's sentences: STUDY gives 8102 then 8101, TEST
        // only 8103.
        Assert.Equal(new[] { 8102, 8101 }, (await content.GetWritingSentencesByUnitAsync(81, "STUDY")).Select(s => s.SentenceId));
        Assert.Equal(new[] { 8103 }, (await content.GetWritingSentencesByUnitAsync(81, "TEST")).Select(s => s.SentenceId));
        // Module paths for a word come back in ModuleNo order with the replacement form of each
        // module.
        Assert.Equal(new[] { (1, "go"), (2, "goes") }, (await content.GetWritingModulePathsAsync("go")).Select(m => (m.ModuleNo, m.WordRepl)));
        Assert.Equal(new[] { (8101, "goes", "C01") }, (await content.GetLineWrongWordsByUnitAsync(81, "STUDY")).Select(w => (w.SentenceId, w.CaseText, w.CommentCode)));
        Assert.Equal(new[] { "schol", "scool" }, (await content.GetModuleWrongWordsByWordAsync("school")).Select(w => w.CaseText).OrderBy(c => c));
        // A word with no recorded misspellings gives an empty list.
        Assert.Empty(await content.GetModuleWrongWordsByWordAsync("go"));
        // Unknown code C09 is dropped from the batch lookup.
        Assert.Equal(new[] { "C01", "C02" }, (await content.GetWritingCommentMastersByCodesAsync(new List<string> { "C02", "C01", "C09" })).Select(c => c.CommentCode).OrderBy(c => c));
        Assert.Empty(await content.GetWritingCommentMastersByCodesAsync(new List<string>()));
        Assert.Equal("c01.mp3", (await content.GetWritingCommentMasterAsync("C01"))!.Mp3FileName);
        Assert.Null(await content.GetWritingCommentMasterAsync("C09"));
        Assert.Equal(new[] { "I go.", "I go to school." }, (await content.GetWritingPatternSpeakingByUnitAsync(81)).Select(p => p.SentenceEn));
    }

    [Fact]
    public async Task ListeningContent()
    {
        var content = await OpenAsync();
        Assert.Equal("At School", (await content.GetListeningUnitByIdAsync(91))!.UnitTitle);
        Assert.Null(await content.GetListeningUnitByIdAsync(92));
        Assert.Equal("듣기 기초", await content.GetListeningCourseNameAsync(1));
        // Unit 93 is last, and 92 has no listening unit, so both give null.
        Assert.Equal((93, (int?)null, (int?)null), (await content.GetNextListeningUnitIdAsync(91), await content.GetNextListeningUnitIdAsync(93), await content.GetNextListeningUnitIdAsync(92)));
        // Course 1 gives 3. Course 2 and unknown course 9 both give 1.
        Assert.Equal((3, 1, 1), (await content.GetListeningBlankNoByCourseAsync(1), await content.GetListeningBlankNoByCourseAsync(2), await content.GetListeningBlankNoByCourseAsync(9)));
        var questions = await content.GetListeningQuestionsByUnitAsync(91);
        // Questions come back as 9102 then 9101. A three-option question has a null Option4.
        Assert.Equal(new[] { (9102, 1, "C", (string?)null), (9101, 3, "C", "D") }, questions.Select(q => (q.ListId, q.Answer, q.Option3, q.Option4)));
        // Sentences are grouped by list id, 9101 before 9102, whatever order the ids were passed
        // in.
        Assert.Equal(new[] { (9101, "Bye."), (9101, "See you."), (9102, "Hi.") },
            (await content.GetListeningSentencesByListIdsAsync(questions.Select(q => q.ListId).ToList())).Select(s => (s.ListId, s.SentenceEn)));
        Assert.Empty(await content.GetListeningSentencesByListIdsAsync(new List<int>()));
    }

    [Fact]
    public async Task LevelTestContent()
    {
        var content = await OpenAsync();
        // An unknown level gives a count of 0.
        Assert.Equal((3, 3, 3, 0), (await content.GetLevelTestWordCountByLevelAsync(3), await content.GetLevelTestGrammarCountByLevelAsync(3),
            await content.GetLevelTestReadingCountByLevelAsync(3), await content.GetLevelTestWordCountByLevelAsync(9)));
        var words = await content.GetLevelTestWordsByLevelAndBatchAsync(3, 1);
        // AllowedMeanings is a set of accepted meanings, sorted here for the check. A word with
        // none joins to an empty string.
        Assert.Equal(new[] { ("apple", "능금|사과"), ("run", "") }, words.Select(w => (w.Word, string.Join("|", w.AllowedMeanings.OrderBy(m => m)))));
        // A batch number with no rows gives an empty list.
        Assert.Empty(await content.GetLevelTestWordsByLevelAndBatchAsync(3, 9));
        Assert.Equal(new[] { "am", "is" }, (await content.GetLevelTestGrammarByLevelAndBatchAsync(3, 1)).Select(g => g.PrimaryAnswer));
        Assert.Equal(new[] { 1, 2 }, (await content.GetLevelTestReadingByLevelAsync(3, 2)).Select(r => r.ReadingId));
        // Without the second argument all three reading items at level 3 come back. Passing 2
        // returned two.
        Assert.Equal(3, (await content.GetLevelTestReadingByLevelAsync(3)).Count);
        // 복원 재조회도 허용 뜻을 싣는다
        Assert.Equal(new[] { ("apple", "능금|사과"), ("run", "") },
            (await content.GetLevelTestWordsByIdsAsync(new List<int> { 2, 1 })).Select(w => (w.Word, string.Join("|", w.AllowedMeanings.OrderBy(m => m)))).OrderBy(w => w.Word));
        // A by-id lookup still fills PrimaryAnswer.
        Assert.Equal("are", (await content.GetLevelTestGrammarByIdsAsync(new List<int> { 3 })).Single().PrimaryAnswer);
        // Unknown id 99 is dropped and only item 4 remains.
        Assert.Equal("Time flies.", (await content.GetLevelTestReadingByIdsAsync(new List<int> { 4, 99 })).Single().Sentence);
        Assert.Empty(await content.GetLevelTestReadingByIdsAsync(new List<int>()));
    }

    [Fact]
    public async Task DictionariesAndEbooks()
    {
        var content = await OpenAsync();
        // The morpheme list keeps the service's order, so the check is not sorted.
        Assert.Equal(new[] { "다", "에게서", "은" }, (await content.GetMorphDataAsync()).Select(m => m.Word));   // 종류별, 긴 낱말 먼저
        Assert.Equal(new[] { (1, "돌아오다"), (1, "복귀하다") }, (await content.GetMeaningSynEntriesAsync()).Select(e => (e.GroupId, e.Word)).OrderBy(e => e.Word));
        // Group 7 holds two English meaning-synonym entries.
        Assert.Equal(2, (await content.GetEnglishMeaningSynEntriesAsync()).Count(e => e.GroupId == 7));
        Assert.Equal(new[] { ("Book A", 8), ("Book B", 10) }, (await content.GetEbookCoursesAsync(2)).Select(b => (b.BookTitle, b.TotalUnits)));
        // No ebook courses exist for 9.
        Assert.Empty(await content.GetEbookCoursesAsync(9));
    }
}
