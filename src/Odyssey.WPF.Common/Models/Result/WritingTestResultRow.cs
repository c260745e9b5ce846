namespace Odyssey.WPF.Common.Models.Result;

/// <summary>
/// 쓰기 시험 결과 행 (화면 표시용)
/// </summary>
public class WritingTestResultRow
{
    public int RowNo { get; set; }
    public string KorText { get; set; } = "";
    public string EngText { get; set; } = "";
    public string StudentAnswer { get; set; } = "";
    public bool IsCorrect { get; set; }
    public int Score { get; set; }
    /// <summary>
    /// Defaults to an empty string, as it does on WritingLogEntry.
    /// </summary>
    public string GradingSource { get; set; } = "";
}
