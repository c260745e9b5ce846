/*
 * Holds one reading log row for detail display, with its chunk grades gathered in Chunks.
 */
using System.Collections.Generic;

namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 독해 로그 상세 조회용 DTO
/// </summary>
public class ReadingLogDetail
{
    public long LogId { get; set; }
    public long ResultId { get; set; }
    public int ItemId { get; set; }
    public string StepType { get; set; } = "";
    public string StudentInput { get; set; }
    public bool IsCorrect { get; set; }
    /// <summary>
    /// Score is a double here, while ReadingLogEntry stores it as an int.
    /// </summary>
    public double Score { get; set; }
    public string CreatedDt { get; set; } = "";

    // 청크 상세
    public List<ReadingLogChunkDetail> Chunks { get; set; } = new();
}
