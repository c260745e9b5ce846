/*
 * Carries one syntax log row in the MiniServer POST shape, flat and without chunks.
 */
namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 구문분석 로그 전송용 아이템 (MiniServer POST target_db='syntax_log' 형식)
/// </summary>
public class SyntaxLogSendItem
{
    public long LogId { get; set; }
    public int StudentId { get; set; }
    public int SentenceId { get; set; }
    public string ListType { get; set; } = "";
    public string TagCode { get; set; } = "";
    public int StepType { get; set; }
    /// <summary>
    /// Takes the place of the bool IsCorrect in SyntaxLogEntry; no range is enforced here.
    /// </summary>
    public int IsCorrect { get; set; }
    public double SyntaxScore { get; set; }
    public double KorScore { get; set; }
    public double SentenceScore { get; set; }
    public string AnsweredAt { get; set; } = "";
}
