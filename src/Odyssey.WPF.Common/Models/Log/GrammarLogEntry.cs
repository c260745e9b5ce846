namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 문법 학습 로그 엔트리 (UI 표시용, v_grammar_log JOIN 결과)
/// </summary>
public class GrammarLogEntry
{
    public long LogId { get; set; }
    public long ResultId { get; set; }
    public int GrammarId { get; set; }
    public int ExamStep { get; set; }
    public bool IsCorrect { get; set; }
    /// <summary>
    /// StudentAnswer and AnsweredAt have no initializer, so both stay null until set.
    /// </summary>
    public string StudentAnswer { get; set; }
    public string AnsweredAt { get; set; }
}
