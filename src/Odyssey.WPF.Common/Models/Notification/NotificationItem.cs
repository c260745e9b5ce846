using System;

namespace Odyssey.WPF.Common.Models.Notification;

/// <summary>
/// 알림 목록 아이템
/// </summary>
public class NotificationItem
{
    /// <summary>알림 ID</summary>
    public int NotificationId { get; set; }

    /// <summary>대상 사용자 코드</summary>
    public string TargetUserCode { get; set; }

    /// <summary>학원 코드</summary>
    public string AcademyCode { get; set; } = "";

    /// <summary>대상 타입 (admin, teacher, student)</summary>
    public string TargetUserType { get; set; } = "";

    /// <summary>알림 타입 (exam_complete, student_graduate 등)</summary>
    public string Type { get; set; } = "";

    /// <summary>알림 제목</summary>
    public string Title { get; set; } = "";

    /// <summary>알림 본문</summary>
    public string Message { get; set; } = "";

    /// <summary>추가 데이터 (JSON 문자열)</summary>
    public string Payload { get; set; }

    /// <summary>생성 일시</summary>
    public string CreatedAt { get; set; } = "";

    /// <summary>읽음 여부</summary>
    public bool IsRead { get; set; }

    /// <summary>읽음 일시</summary>
    public string ReadAt { get; set; }
}
