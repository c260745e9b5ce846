/*
 * Holds one syntax chunk's grades as recorded for a sentence log.
 */
namespace Odyssey.WPF.Common.Models.Log;
 
/// <summary>
/// 구문분석 청크 로그 엔트리
/// </summary>
public class SyntaxLogChunkEntry
{
    public int ChunkIdx { get; set; }
    public string ChunkCode { get; set; } = "";
    public string StudentChunkWords { get; set; }
    public bool SyntaxCorrect { get; set; }
    public string StudentKorInput { get; set; }
    public bool KorCorrect { get; set; }
    public double KorScore { get; set; }
    /// <summary>
    /// A chunk whose step is never set stays WRONG.
    /// </summary>
    public string GradeStep { get; set; } = "WRONG";
}
