using System.Collections.Generic;

namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 독해 학습 로그 원본 엔티티
/// </summary>
public class ReadingLogEntry
{
    public long LogId { get; set; }
    public int StudentId { get; set; }
    public int ItemId { get; set; }
    public string StepType { get; set; } = "";
    public string StudentInput { get; set; }
    public bool IsCorrect { get; set; }
    /// <summary>
    /// Integer here; ReadingLogSendItem and ReadingLogDetail carry Score as a double.
    /// </summary>
    public int Score { get; set; }

    // 청크 데이터 (Syntax만 사용)
    public List<ReadingLogChunkEntry> Chunks { get; set; } = new();
}
