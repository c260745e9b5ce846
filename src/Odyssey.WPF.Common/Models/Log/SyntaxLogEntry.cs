/*
 * Holds one syntax answer with its chunk grades; it lacks the LogId and StudentId that
 * SyntaxLogSendItem carries.
 */
using System.Collections.Generic;

namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 구문분석 V3 로그 엔트리
/// </summary>
public class SyntaxLogEntry
{
    public int SentenceId { get; set; }
    /// <summary>
    /// Defaults to a dash, unlike the empty default in the send shape.
    /// </summary>
    public string ListType { get; set; } = "-";
    public string TagCode { get; set; } = "";
    public int StepType { get; set; }
    public bool IsCorrect { get; set; }
    public double SyntaxScore { get; set; }
    public double KorScore { get; set; }
    public double SentenceScore { get; set; }

    // 청크 데이터
    public List<SyntaxLogChunkEntry> Chunks { get; set; } = new();
}
