/*
 * Checks in-memory model and parser rules with no storage. It covers the English text parser's
 * tokenizing and rendering, word-session scoring across exam rounds, and derived word-item
 * properties. It also covers display strings of result and status rows, wrong-item JSON parsing,
 * and chunk splitting for syntax and reading sentences.
 */
using Odyssey.WPF.Common.Helpers.Parsers;
using Odyssey.WPF.Common.Models.Content.Common;
using Odyssey.WPF.Common.Models.Content.Reading;
using Odyssey.WPF.Common.Models.Content.Syntax;
using Odyssey.WPF.Common.Models.Content.Word;
using Odyssey.WPF.Common.Models.Diagnosis;
using Odyssey.WPF.Common.Models.Domain;
using Odyssey.WPF.Common.Models.Result;
using Odyssey.WPF.Common.Models.Session;
using Xunit;

namespace Odyssey.WPF.Common.Tests;

// JOBS 37–38: 영문 파서, 세션·표시 모델 규칙
public class RulesTests
{
    [Fact]
    public void EngTextParser_SplitsModulesFixedWordsAndTrailingPunctuation()
    {
        var tokens = EngTextParser.Parse("I [have] been [there];, [] now");

        // Each token prints as text@position, and punctuation after a closing bracket stays on the
        // same token. Render drops both the brackets and that trailing ";,", while an empty [] is
        // written as is.
        Assert.Equal(new[] { "I@1", "[have]@2", "been@3", "[there];,@4", "[]@5", "now@6" },
            tokens.Select(t => t.ToString()));
        Assert.Equal(EngTokenType.Fixed, tokens[4].Type);   // 빈 대괄호는 고정 어절
        Assert.Equal("I have been there [] now", EngTextParser.Render(tokens));
        Assert.Empty(EngTextParser.Parse("  "));

        // 다중단어 모듈은 한 토큰, 뒤 어절은 원래 위치를 유지한다
        var multi = EngTextParser.Parse("She [looks after] the baby.");
        Assert.Equal(new[] { "She@1", "[looks after]@2", "the@4", "baby.@5" }, multi.Select(t => t.ToString()));
        Assert.Equal(EngTokenType.Module, multi[1].Type);
        Assert.Equal("She looks after the baby.", EngTextParser.Render(multi));
        // This bracket spans three words, so the next position jumps from 5 to 8. Braces do not
        // group, so {had worked} splits at its space.
        Assert.Equal(new[] { "[이후];,@1", "I'{had@2", "worked}been@3", "working@4", "[~에 관해 얼마나;↑];How@5", "scary!@8" },
            EngTextParser.Parse("[이후];, I'{had worked}been working [~에 관해 얼마나;↑];How scary!").Select(t => t.ToString()));

        // 닫히지 않은 "[" 는 고정 어절 그대로
        Assert.Equal(new[] { "She@1", "[looks@2", "after@3" }, EngTextParser.Parse("She [looks after").Select(t => t.ToString()));
    }

    [Fact]
    public void WordSession_KeepsBestRoundScore()
    {
        var words = Enumerable.Range(0, 4).Select(_ => new SessionWordItem { IsNew = true, Content = new WordItem() }).ToList();
        var session = new WordSession { NewWords = words };
        void Round(int round, params int[] scores)
        {
            session.ExamRound = round;
            for (int i = 0; i < words.Count; i++) words[i].ScoreStep2 = scores[i];
            session.CommitRoundScore();
        }

        Round(1, 100, 50, 0, 0);
        words.ForEach(w => w.ScoreFirstRound = w.ScoreStep2);
        // Round one gives (100 + 50 + 0 + 0) / 4 = 37.5, which is expected as 38, and only the 100
        // counts as a correct new word.
        Assert.Equal((38, 1), (session.ScoreFinal, session.FinalNewCorrectCount));
        Round(2, 100, 100, 100, 0);
        // Round two averages 300 / 4 = 75 with three full scores, which beats 38, so both the
        // score and the count move up.
        Assert.Equal((75, 3), (session.ScoreFinal, session.FinalNewCorrectCount));
        Round(3, 0, 0, 0, 0);                                // 더 낮은 회차는 최고 점수를 덮지 않는다
        Assert.Equal((75, 3), (session.ScoreFinal, session.FinalNewCorrectCount));
        // These values come from the round-one scores copied into ScoreFirstRound above, not from
        // the best round.
        Assert.Equal((38, 1), (session.ScoreFirst, session.Step2NewCorrectCount));
        Assert.Equal(0, new WordSession().ScoreCurrent);
    }

    [Fact]
    public void SessionWordItemAndWordItem_DeriveExamTypeMarksAndLearningType()
    {
        var etym = new WordItem { EtymologySplit = "re.turn", EtymologyHints = "다시.돌다", VideoUrl = "v" };
        Assert.Equal(("___ . ___", "다시 . 돌다", "re . turn"), (etym.EtymologyBlank, etym.EtymologyGloss, etym.EtymologyFilled));
        // This item also has a video URL, yet etymology wins. Video then beats image, and with
        // nothing set the type is text.
        Assert.Equal(WordLearningType.Etymology, etym.LearningType);
        Assert.Equal(WordLearningType.Video, new WordItem { VideoUrl = "v", ImageUrl = "i" }.LearningType);
        Assert.Equal(WordLearningType.Image, new WordItem { ImageUrl = "i" }.LearningType);
        Assert.Equal(WordLearningType.Text, new WordItem().LearningType);

        Assert.Equal(ExamType.어원빈칸, new SessionWordItem { IsNew = true, Content = etym }.AssignedExamType);
        // Only IsNew differs from the line above, so whether the word is new decides the exam
        // type.
        Assert.Equal(ExamType.영어쓰기, new SessionWordItem { IsNew = false, Content = etym }.AssignedExamType);
        var item = new SessionWordItem { Content = etym, PointPerQuestion = 25, ScoreStep2 = 60 };
        // A 60 on a 25-point question shows 15 with a partial mark, and a missing student answer
        // shows the no-response text.
        Assert.Equal(("△", "15", "(무응답)", false), (item.ScoreMark, item.ScoreDisplay, item.StudentAnswerDisplay, item.IsCorrectStep2));
        // A score of 50 is expected as wrong and 100 as correct, while an item with no step-2
        // score set shows no mark.
        Assert.Equal(("✗", "○", ""), (new SessionWordItem { ScoreStep2 = 50 }.ScoreMark,
            new SessionWordItem { ScoreStep2 = 100 }.ScoreMark, new SessionWordItem().ScoreMark));
    }

    [Fact]
    public void ResultAndStatusModels_FormatForDisplay()
    {
        var summary = new WordResultSummary { Inning = 2, ScoreFirst = 87, ScoreFinal = 93, SessionType = "prep", CompletedAt = "2026-12-01 14:05:00" };
        // The time label keeps only the hours and minutes of the timestamp, and differing first
        // and final scores are joined with an arrow.
        Assert.Equal(("(2회차)", "87점 → 93점", "시험준비", "14:05"), (summary.InningDisplay, summary.ScoreFullDisplay, summary.SessionTypeDisplay, summary.TimeDisplay));
        Assert.Equal(("", "90점"), (new WordResultSummary().InningDisplay, new WordResultSummary { ScoreFirst = 90, ScoreFinal = 90 }.ScoreFullDisplay));

        var done = new ModuleStatusRow { Module = "SYNTAX", Status = "Completed", BestScore = 80, ResultId = 5, CompletedAt = "2026-12-01 09:30:00" };
        Assert.Equal(("구문", "80점", "09:30", true), (done.ModuleLabel, done.ScoreLabel, done.TimeLabel, done.HasDetail));
        var studying = new ModuleStatusRow { Status = "InProgress", SessionStartedAt = "2026-12-01 10:00:00", ResultId = 6 };
        // An in-progress row shows its start time with a trailing ~ and reports no detail even
        // though it has a result id.
        Assert.Equal(("학습중", "10:00~", false), (studying.ScoreLabel, studying.TimeLabel, studying.HasDetail));
        Assert.Equal(("U3", ""), (new ModuleStatusRow { PositionLabel = "U3" }.ScoreLabel, new ModuleStatusRow { Status = "ReStudying" }.TimeLabel));

        Assert.True(new ModuleCard { Availability = StudyAvailability.ScoreRed }.IsCompletedToday);
        Assert.False(new ModuleCard { Availability = StudyAvailability.RestDay }.IsCompletedToday);
        Assert.Equal("신규 3개 · 복습 2개", new ModuleCard { NewWordCount = 3, ReviewWordCount = 2 }.TodayDisplay);

        var diag = new PendingDiagnosis { WrongItems = "[{\"questionNo\":2,\"correctAnswer\":\"go\",\"studentAnswer\":\"went\"},{\"questionNo\":5}]" };
        // The second entry has only questionNo, so absent fields are tolerated.
        Assert.Equal(new[] { 2, 5 }, diag.WrongItemList.Select(w => w.QuestionNo));
        Assert.Equal("went", diag.WrongItemList[0].StudentAnswer);
        // Malformed JSON gives an empty list rather than an exception.
        Assert.Empty(new PendingDiagnosis { WrongItems = "{broken" }.WrongItemList);
        Assert.True(diag.IsUnacknowledged);
    }

    [Fact]
    public void SentenceChunks_SplitBySlashForSyntaxAndJsonForReading()
    {
        var syntax = new SyntaxSentence { EngChunk = "I saw / the man // who left /", KorChunk = " " };
        // Pieces are trimmed, and the empty ones from // or a trailing slash are dropped. A blank
        // Korean chunk gives no pieces.
        Assert.Equal(new[] { "I saw", "the man", "who left" }, syntax.GetEngChunks());
        Assert.Empty(syntax.GetKorChunks());

        var reading = new ReadingSentence { EngChunk = "[\"I saw\",\"the man\"]", KorChunk = "not json", WordPlus = "" };
        // Reading chunks are JSON arrays, so text that is not JSON, or is empty, yields an empty
        // list.
        Assert.Equal(new[] { "I saw", "the man" }, reading.GetEngChunks());
        Assert.Empty(reading.GetKorChunks());
        Assert.Empty(reading.GetWordPlus());
    }
}
