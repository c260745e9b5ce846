/*
 * Holds one reading chunk's grading for display under a log row, located by LogId and ChunkIdx.
 */
namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 독해 청크 로그 상세 정보
/// </summary>
public class ReadingLogChunkDetail
{
    public long LogId { get; set; }
    public int ChunkIdx { get; set; }
    public string ChunkCode { get; set; }
    public string StudentChunkWords { get; set; }
    /// <summary>
    /// Null marks a chunk with no syntax grade, unlike false.
    /// </summary>
    public bool? SyntaxCorrect { get; set; }
    public string StudentKorInput { get; set; }
    public bool KorCorrect { get; set; }
    public double KorScore { get; set; }
    public string GradeStep { get; set; } = "";
}
