namespace Odyssey.WPF.Common.Services.Network;

/// <summary>
/// 원장 IP 영속화 레코드 — miniserver.address.json
/// </summary>
public record MiniServerAddressInfo(string BaseUrl, DateTime SavedAt);
