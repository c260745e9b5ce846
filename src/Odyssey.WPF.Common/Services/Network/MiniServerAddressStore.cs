using Odyssey.WPF.Common.Constants;
using System.Text.Json;

namespace Odyssey.WPF.Common.Services.Network;

/// <summary>
/// 원장 IP 파일 영속화
///
/// 파일 위치: AppConfig.AppDataFolder\miniserver.address.json
/// </summary>
public static class MiniServerAddressStore
{
    private const string FileName = "miniserver.address.json";

    /// <summary>
    /// Case-insensitive names let Load read camelCase keys such as "baseUrl".
    /// </summary>
    private static readonly JsonSerializerOptions JsonOpts = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true,
    };

    private static string FilePath =>
        Path.Combine(AppConfig.AppDataFolder, FileName);

    // ── 공개 메서드 ───────────────────────────────────────────────────────────

    /// <summary>
    /// 저장된 원장 URL 로드.
    /// 파일 없음 / 파싱 실패 → null 반환
    /// </summary>
    public static string? Load()
    {
        try
        {
            if (!File.Exists(FilePath)) return null;
            // Any I/O or JSON exception here falls to the catch and yields null.
            var info = JsonSerializer.Deserialize<MiniServerAddressInfo>(
                           File.ReadAllText(FilePath), JsonOpts);
            // Blank or non-absolute URLs count as no saved address.
            if (info is null || string.IsNullOrWhiteSpace(info.BaseUrl)) return null;
            // 최소 URL 형식 검증
            if (!Uri.TryCreate(info.BaseUrl, UriKind.Absolute, out _)) return null;
            return info.BaseUrl;
        }
        catch { return null; }
    }

    /// <summary>
    /// 서버 URL 저장.
    /// </summary>
    public static bool Save(string baseUrl)
    {
        try
        {
            // Creates the folder on first save; no-op when it already exists.
            Directory.CreateDirectory(AppConfig.AppDataFolder);
            // SavedAt uses local time; Load never reads it.
            var info = new MiniServerAddressInfo(baseUrl, DateTime.Now);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(info, JsonOpts));
            return true;
        }
        catch { return false; }
    }

    /// <summary>저장된 주소 삭제.</summary>
    public static void Clear()
    {
        try { if (File.Exists(FilePath)) File.Delete(FilePath); }
        catch { /* 무시 */ }
    }
}
