using System.Threading.Tasks;
using Odyssey.WPF.Common.Services.Network;

namespace Odyssey.WPF.Common.Services.Auth
{
    /// <summary>
    /// 코드 로그인 + 위치 인증
    /// </summary>
    public interface IAuthService
    {
        /// <summary>코드 1개 입력 → 로그인</summary>
        Task<LoginResult> LoginAsync(string code);

        /// <summary>위치 재검증</summary>
        Task<bool> VerifyLocationAsync();

        /// <summary>로그아웃</summary>
        Task LogoutAsync();
    }
}
