namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 독해 청크 로그 전송용 아이템 (MiniServer POST target_db='reading_log_chunk' 형식)
/// </summary>
public class ReadingLogChunkSendItem
{
    public int ChunkIdx { get; set; }
    public string ChunkCode { get; set; }
    public string StudentChunkWords { get; set; }
    /// <summary>
    /// Uses int flags where ReadingLogChunkEntry uses bool; the nullable form keeps an unset
    /// SyntaxCorrect distinct.
    /// </summary>
    public int? SyntaxCorrect { get; set; }
    public string StudentKorInput { get; set; }
    public int KorCorrect { get; set; }
    public double KorScore { get; set; }
    public string GradeStep { get; set; } = "";
    public string AnsweredAt { get; set; } = "";
}
