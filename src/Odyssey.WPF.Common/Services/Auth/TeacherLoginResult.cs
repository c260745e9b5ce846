using Odyssey.WPF.Common.Models.Domain;

namespace Odyssey.WPF.Common.Services.Auth;

/// <summary>
/// FRM-PLA-001 Teacher Login 결과.
/// WinForms v1.0.1의 Student 다이얼로그 패턴 그대로.
/// </summary>
public class TeacherLoginResult
{
    public bool Success { get; set; }
    public string? ErrorMessage { get; set; }
    public TeacherInfo? Teacher { get; set; }

    /// <summary>
    /// Use these factories so Success matches which of Teacher or ErrorMessage is filled.
    /// </summary>
    public static TeacherLoginResult Ok(TeacherInfo teacher) => new()
    {
        Success = true,
        Teacher = teacher
    };

    /// <summary>
    /// Teacher stays null on failure.
    /// </summary>
    public static TeacherLoginResult Fail(string message) => new()
    {
        Success = false,
        ErrorMessage = message
    };
}
