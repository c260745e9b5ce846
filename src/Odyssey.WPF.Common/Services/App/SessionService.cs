using Odyssey.WPF.Common.Models.Domain;

namespace Odyssey.WPF.Common.Services.App;

/// <summary>
/// 앱 세션 상태 관리 서비스. 로그인 인스턴스마다 독립적으로 등록 (DI Scoped).
/// WPF에서는 모듈 간 중첩 로그인 시 마지막 로그인으로 상태가 덮어쓰이는 문제를 방지합니다.
/// </summary>
public class SessionService
{
    /// <summary>
    /// 현재 로그인한 사용자의 고유 코드. 비로그인 상태면 null.
    /// </summary>
    public string? UserCode { get; private set; }

    /// <summary>
    /// 사용자 종류 ("0" = 학생, "1" = 소셜). 비로그인 상태면 null.
    /// </summary>
    public string? UserType { get; private set; }

    /// <summary>
    /// 로그인한 학생 정보. 비로그인 상태면 null.
    /// </summary>
    public StudentInfo? CurrentStudent { get; private set; }

    /// <summary>로그인 상태 여부.</summary>
    public bool IsLoggedIn => UserCode is not null;

    /// <summary>로그인 성공 시 호출. 로그인 인스턴스의 SessionService에 세션을 저장.</summary>
    public void Login(string userCode, string userType, StudentInfo student)
    {
        // Overwrites any earlier session on this instance without logging out first, and stores
        // the arguments unchecked.
        UserCode       = userCode;
        UserType       = userType;
        CurrentStudent = student;
    }

    /// <summary>로그아웃. 이 인스턴스의 세션 상태 초기화.</summary>
    public void Logout()
    {
        // IsLoggedIn reads only UserCode, so clearing it is what ends the session.
        UserCode       = null;
        UserType       = null;
        CurrentStudent = null;
    }
}
