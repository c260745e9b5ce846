namespace Odyssey.WPF.Common.Models.Realtime;

/// <summary>
/// SignalR 연결 옵션
/// </summary>
public class SignalRConnectionOptions
{
    /// <summary>
    /// SignalR 서버 URL
    /// </summary>
    public string BaseUrl { get; set; } = string.Empty;

    /// <summary>
    /// 조직 코드 (중앙 서버에서 받은 인가코드)
    /// </summary>
    public string AcademyCode { get; set; } = string.Empty;

    /// <summary>
    /// 사용자 타입: "teacher" 또는 "student"
    /// </summary>
    public string UserType { get; set; } = string.Empty;

    /// <summary>
    /// 사용자 코드 (강사: teacher_code, 학생: student_id)
    /// </summary>
    public string UserCode { get; set; } = string.Empty;
}
