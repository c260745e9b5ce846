using System.Threading.Tasks;
using Odyssey.WPF.Common.Services.Network;

namespace Odyssey.WPF.Common.Services.Auth
{
    /// <summary>
    /// 선생님 페이지 전용 로그인 — 결과는 TeacherLoginResult로 반환.
    /// </summary>
    public interface ITeacherAuthService
    {
        /// <summary>
        /// Returns TeacherLoginResult, not the LoginResult that IAuthService returns.
        /// </summary>
        Task<TeacherLoginResult> LoginAsync(string teacherCode);
        Task LogoutAsync();
    }
}
