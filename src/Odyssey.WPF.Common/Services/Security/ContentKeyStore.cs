using Odyssey.WPF.Common.Constants;

namespace Odyssey.WPF.Common.Services.Security;

/// <summary>
/// Content DB 암호 키 읽기
///
/// 파일 위치: AppConfig.AppDataFolder\content.key (키 문자열 한 줄)
/// </summary>
public static class ContentKeyStore
{
    private const string FileName = "content.key";

    /// <summary>
    /// 저장된 키 로드.
    /// 파일 없음 / 빈 파일 / 읽기 실패 → null 반환
    /// </summary>
    public static string? Load()
    {
        try
        {
            var path = Path.Combine(AppConfig.AppDataFolder, FileName);
            if (!File.Exists(path)) return null;
            var key = File.ReadAllText(path).Trim();
            return key.Length == 0 ? null : key;
        }
        catch { return null; }
    }
}
