namespace Odyssey.WPF.Common.Models.Domain;

/// <summary>
/// 미접속 관심대상 학생 정보
/// </summary>
public class AttentionStudent
{
    /// <summary>
    /// 학생 ID
    /// </summary>
    public int StudentId { get; set; }

    /// <summary>
    /// 학생 이름
    /// </summary>
    public string StudentName { get; set; } = string.Empty;

    /// <summary>
    /// 최근 학습 점수
    /// </summary>
    public int RecentScore { get; set; }

    /// <summary>
    /// 마지막 학습 일시
    /// </summary>
    public string LastCompletedAt { get; set; }

    /// <summary>
    /// 관심대상 사유
    /// </summary>
    public string Reason { get; set; } = string.Empty;
}
