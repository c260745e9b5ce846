using Odyssey.WPF.Common.Constants;
using System.Text.Json;

namespace Odyssey.WPF.Common.Services.Security;

/// <summary>
/// 활성화 정보 — activation.{appType}.json
/// </summary>
public record ActivationInfo(string Code);

/// <summary>
/// 활성화 파일 읽기
///
/// 파일 위치: AppConfig.AppDataFolder\activation.{appType}.json
/// </summary>
public static class ActivationStore
{
    private static readonly JsonSerializerOptions JsonOpts = new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// 저장된 활성화 정보 로드.
    /// 파일 없음 / 파싱 실패 → null 반환
    /// </summary>
    public static ActivationInfo? Load(string appType)
    {
        try
        {
            var path = Path.Combine(AppConfig.AppDataFolder, string.Format(AppConfig.ActivationFileNameFormat, appType));
            if (!File.Exists(path)) return null;
            var info = JsonSerializer.Deserialize<ActivationInfo>(File.ReadAllText(path), JsonOpts);
            return string.IsNullOrWhiteSpace(info?.Code) ? null : info;
        }
        catch { return null; }
    }
}
