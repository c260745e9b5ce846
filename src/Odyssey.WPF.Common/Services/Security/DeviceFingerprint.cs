using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Odyssey.WPF.Common.Services.Security;

/// <summary>
/// 기기 지문 — 이 PC 를 가리키는 값들의 SHA-256 해시(16진수). 같은 PC 에서는 실행마다 같은 값.
/// </summary>
public static class DeviceFingerprint
{
    public static string Get()
    {
        var source = string.Join("|",
            Environment.MachineName,
            Environment.OSVersion.Platform,
            Environment.ProcessorCount,
            RuntimeInformation.OSArchitecture);
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(source)));
    }
}
