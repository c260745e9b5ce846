using Odyssey.WPF.Common.Models.Domain;

namespace Odyssey.WPF.Common.Services.Auth;

/// <summary>
/// 학생 로그인 시도 결과를 담는 반환 타입.
/// WinForms v1.0.1에서는 Student / ListOfStudent 를 통해 폼에서 읽었지만,
/// WPF에서는 이 객체에 result를 담아 반환한다.
/// </summary>
public class LoginResult
{
    /// <summary>
    /// Ok leaves ErrorMessage null and Fail leaves UserType and Student null, so callers should
    /// check Success before reading Student.
    /// </summary>
    public bool Success { get; set; }

    /// <summary>로그인된 사용자 종류. 0=학생, 1=소셜. (WinForms SaUserType 대응)</summary>
    public string? UserType { get; set; }

    /// <summary>로그인 실패 메시지. Success == false 일 때 설정됨.</summary>
    public string? ErrorMessage { get; set; }

    /// <summary>로그인 성공한 학생 정보.</summary>
    public StudentInfo? Student { get; set; }

    /// <summary>성공 결과 생성 헬퍼.</summary>
    public static LoginResult Ok(string userType, StudentInfo student) => new()
    {
        Success  = true,
        UserType = userType,
        Student  = student
    };

    /// <summary>실패 결과 생성 헬퍼.</summary>
    public static LoginResult Fail(string message) => new()
    {
        Success      = false,
        ErrorMessage = message
    };
}
