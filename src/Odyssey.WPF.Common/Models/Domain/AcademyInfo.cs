namespace Odyssey.WPF.Common.Models.Domain;

/// <summary>
/// 학원 정보
/// </summary>
public class AcademyInfo
{
    /// <summary>
    /// 조직 코드
    /// </summary>
    public string AcademyCode { get; set; } = string.Empty;

    /// <summary>
    /// 조직명
    /// </summary>
    public string AcademyName { get; set; } = string.Empty;

    /// <summary>
    /// 미니서버 URL
    /// </summary>
    public string MiniServerIp { get; set; }

    /// <summary>
    /// 미니서버 API 인증키
    /// </summary>
    public string MiniServerSecret { get; set; }

    /// <summary>
    /// 하루 학습 단어 수
    /// </summary>
    public int DailyWordCount { get; set; }

    /// <summary>
    /// 백업 시간 (HH:mm)
    /// </summary>
    public string BackupTime { get; set; }

    /// <summary>
    /// 미접속 관심대상 기준 점수
    /// </summary>
    public int AttentionScoreThreshold { get; set; }

    /// <summary>
    /// 주당 수업 횟수
    /// </summary>
    public int WeeklyClassCount { get; set; }
}
