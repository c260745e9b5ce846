/*
 * Holds one syntax log row with its chunk grades for display, split into syntax, Korean and
 * sentence scores.
 */
using System.Collections.Generic;

namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 구문분석 로그 상세 정보 (청크별 결과 포함)
/// </summary>
public class SyntaxLogDetail
{
    public long LogId { get; set; }
    public int SentenceId { get; set; }
    /// <summary>
    /// Shows a dash when never set.
    /// </summary>
    public string ListType { get; set; } = "-";
    public string TagCode { get; set; } = "";
    public int StepType { get; set; }
    public bool IsCorrect { get; set; }
    public double SyntaxScore { get; set; }
    public double KorScore { get; set; }
    public double SentenceScore { get; set; }

    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    public List<SyntaxLogChunkDetail> Chunks { get; set; } = new();
}
