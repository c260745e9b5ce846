/*
 * Holds one word-test answer row and derives display strings for the grid from its flags and
 * score.
 */
namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 단어 학습 로그 엔트리 (UI 표시용, v_word_log JOIN 결과)
/// </summary>
public class WordLogEntry
{
    public long LogId { get; set; }
    public long ResultId { get; set; }
    public int StudentId { get; set; }
    public int WordId { get; set; }
    public string Word { get; set; } = "";
    public string Meaning { get; set; } = "";
    public string QuestionType { get; set; } = "";
    public string CorrectAnswer { get; set; } = "";
    public string StudentAnswer { get; set; } = "";
    public bool IsCorrect { get; set; }
    public int Score { get; set; }
    public bool IsNewWord { get; set; }
    public int ExamStep { get; set; }
    public string AnsweredAt { get; set; } = "";

    public string IsCorrectDisplay => IsCorrect ? "✅" : "❌";
    /// <summary>
    /// Only ExamStep 2 gets the main-exam label; every other value, 0 included, gets the retest
    /// label.
    /// </summary>
    public string ExamStepDisplay => ExamStep == 2 ? "본시험" : "재시험";
    public string WordTypeDisplay => IsNewWord ? "신규" : "복습";
    /// <summary>
    /// Score 100 or more gets the first mark, 60 to 99 the middle one, lower the last; e.g. 75
    /// fails &gt;= 100 and passes &gt;= 60, so it gets the middle mark.
    /// </summary>
    public string ScoreMark => Score >= 100 ? "○" : Score >= 60 ? "△" : "✗";
}
