/*
 * Runs the learned-answer store end to end on one service instance. Each answer kind (chunk
 * answers, reading, writing, grammar, word synonyms) is inserted with repeats, read back from the
 * cache, listed as pending, and then marked synced. Each block checks three things: a repeated
 * answer is stored once, cache lookups match only the ids passed, and marking a row synced removes
 * it only from the pending list.
 */
using Odyssey.WPF.Common.Services.Database;
using Xunit;

namespace Odyssey.WPF.Common.Tests;

// JOB 27: 학습된 답안 캐시 (odyssey_learned.db)
public class LearnedStoreTests
{
    [Fact]
    public async Task LearnedAnswers_InsertIgnoreDuplicatesLookUpAndSyncToHq()
    {
        TestEnvironment.NewAppDataFolder();
        var db = new LearnedDatabaseService();
        await db.InitializeAsync();
        // Initialization runs twice on purpose, so the second call must succeed against a store
        // that already exists.
        await db.InitializeAsync();

        await db.InsertLearnedAsync(1, 2, 3, 0, "나는", 100, "-", "AUTO", 7, 1);
        // Only the score 50, source ADMIN and student id differ, so this row is ignored and the
        // cached score stays 100 from the first insert.
        await db.InsertLearnedAsync(1, 2, 3, 0, "나는", 50, "-", "ADMIN", 8, 1);     // 같은 답은 한 번만
        await db.InsertLearnedAsync(1, 2, 3, 1, "간다", 50, "-", "AUTO", 7, 1);
        // The same answer under REVIEW becomes a separate row, so that string is part of the
        // duplicate key, and the REVIEW lookup below finds exactly this one.
        await db.InsertLearnedAsync(1, 2, 3, 1, "간다", 100, "REVIEW", "AUTO", 7, 1);
        Assert.Equal(new[] { (0, "나는", 100), (1, "간다", 50) },
            (await db.GetCachedAnswersAsync(1, 2, 3, "-")).Select(e => (e.ChunkIdx, e.KorInput, e.Score)).OrderBy(e => e.Item1));
        Assert.Single(await db.GetCachedAnswersAsync(1, 2, 3, "REVIEW"));
        Assert.Empty(await db.GetCachedAnswersAsync(1, 2, 4, "-"));

        await db.InsertReadingLearnedAsync(1, 2, 3, 0, "그는", 100, "AUTO", 7, 1);
        await db.InsertReadingLearnedAsync(1, 2, 3, 0, "그는", 100, "AUTO", 7, 1);
        // Null student and final arguments are accepted. The third id 5 keeps this row out of the
        // (1, 2, 3) cache, but it still appears as pending.
        await db.InsertReadingLearnedAsync(1, 2, 5, 1, "달린다", 50, "ADMIN", null, null);
        Assert.Equal(new[] { "그는" }, (await db.GetCachedReadingAnswersAsync(1, 2, 3)).Select(e => e.KorInput));
        var reading = await db.GetPendingReadingLearnedAsync();
        Assert.Equal(new[] { ("그는", (int?)7), ("달린다", null) }, reading.Select(p => (p.KorInput, p.StudentId)));
        await db.MarkReadingLearnedSyncedAsync(reading[0].Seq);
        Assert.Equal(new[] { "달린다" }, (await db.GetPendingReadingLearnedAsync()).Select(p => p.KorInput));

        await db.InsertWritingLearnedAsync(3, 1, 9, "I am happy.", 100, "AUTO", 7, 1);
        // Only the source and student id differ, so this insert is ignored. The next insert has
        // different English text and becomes a second row, giving the count of 2.
        await db.InsertWritingLearnedAsync(3, 1, 9, "I am happy.", 100, "ADMIN", 8, 1);
        await db.InsertWritingLearnedAsync(3, 1, 9, "I'm happy.", 100, "AUTO", 7, 1);
        Assert.Equal(2, (await db.GetCachedWritingAnswersAsync(3, 1, 9)).Count);
        var writing = await db.GetPendingWritingLearnedAsync();
        Assert.Equal(2, writing.Count);
        await db.MarkWritingLearnedSyncedAsync(writing[1].Seq);
        Assert.Equal(new[] { "I am happy." }, (await db.GetPendingWritingLearnedAsync()).Select(p => p.EngInput));

        await db.InsertGrammarLearnedAsync(4, 2, 31, "빈칸을 채우시오", "He ___ tall.", "is", 100, "AUTO", 7, 1);
        await db.InsertGrammarLearnedAsync(4, 2, 31, "빈칸을 채우시오", "He ___ tall.", "is", 100, "AUTO", 8, 1);
        Assert.Equal(("He ___ tall.", "is"), (await db.GetCachedGrammarAnswersAsync(4, 2, 31)).Select(e => (e.Example, e.AnswerInput)).Single());
        var grammar = (await db.GetPendingGrammarLearnedAsync()).Single();
        await db.MarkGrammarLearnedSyncedAsync(grammar.Seq);
        Assert.Empty(await db.GetPendingGrammarLearnedAsync());
        Assert.Single(await db.GetCachedGrammarAnswersAsync(4, 2, 31));      // 동기화 후에도 캐시는 남는다

        await db.InsertWordSynonymAsync(101, "돌아오다", "복귀하다", "AUTO");
        await db.InsertWordSynonymAsync(101, "돌아오다", "복귀하다", "ADMIN");
        await db.InsertWordSynonymAsync(101, "돌아오다", "되돌아오다", "AUTO");
        Assert.Equal(new[] { "되돌아오다", "복귀하다" }, (await db.GetCachedWordSynonymsAsync(101, "돌아오다")).Select(e => e.SynMeaning).OrderBy(m => m));
        Assert.Empty(await db.GetCachedWordSynonymsAsync(101, "반납하다"));
        var synonyms = await db.GetPendingWordSynonymsAsync();
        await db.MarkWordSynonymSyncedAsync(synonyms[0].Seq);
        Assert.Equal(new[] { "되돌아오다" }, (await db.GetPendingWordSynonymsAsync()).Select(p => p.SynMeaning));
    }
}
