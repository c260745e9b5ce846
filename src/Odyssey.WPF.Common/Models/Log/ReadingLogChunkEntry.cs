namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 독해 청크 분석 원본 엔티티
/// </summary>
public class ReadingLogChunkEntry
{
    /// <summary>
    /// Has no LogId; the chunk is tied to its parent only through ReadingLogEntry.Chunks.
    /// </summary>
    public int ChunkIdx { get; set; }
    public string ChunkCode { get; set; }
    public string StudentChunkWords { get; set; }  // v_reading_log에서 JOIN
    public bool? SyntaxCorrect { get; set; }  // Syntax만 사용
    public string StudentKorInput { get; set; }  // 모든 단계에서 사용
    public bool KorCorrect { get; set; }  // 한글리콜만 사용
    public double KorScore { get; set; }  // 한글리콜만 사용
    public string GradeStep { get; set; } = "";
}
