namespace Odyssey.WPF.Common.Models.Log;

/// <summary>
/// 독해 로그 전송용 아이템 (MiniServer POST target_db='reading_log' 형식)
/// </summary>
public class ReadingLogSendItem
{
    public long LogId { get; set; }
    public int StudentId { get; set; }
    public int ItemId { get; set; }
    public string StepType { get; set; } = "";
    public string StudentInput { get; set; }
    /// <summary>
    /// Sent as an integer flag rather than a bool, matching the reading_log target format.
    /// </summary>
    public int IsCorrect { get; set; }
    public double Score { get; set; }
    public string AnsweredAt { get; set; } = "";
}
