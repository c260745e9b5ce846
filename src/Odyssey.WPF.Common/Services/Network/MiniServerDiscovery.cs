/*
 * Finds a mini server by sending a fixed ASCII request over UDP to TargetAddress on port 5000 and
 * waiting for the matching reply. DiscoverAsync makes up to two attempts and builds an HTTP base
 * URL from the replying sender's address, or returns null.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Odyssey.WPF.Common.Services.Network;

public static class MiniServerDiscovery
{
    private const int Port = 5000;
    private const string RequestMessage = "ODYSSEY_DISCOVER_V1";
    private const string ResponseMessage = "ODYSSEY_MINISERVER_V1";

    /// <summary>
    /// Each attempt waits this long for a matching reply before giving up.
    /// </summary>
    private const int TimeoutMs = 2000;
    private const int MaxAttempts = 2;

    // 탐색 요청을 보낼 주소 — 기본은 방송 주소, 테스트·개발 PC 는 127.0.0.1 로 바꾼다.
    public static IPAddress TargetAddress { get; set; } = IPAddress.Broadcast;

    public static async Task<string?> DiscoverAsync()
    {
        // Any exception in an attempt counts as a failed attempt, and the next attempt runs.
        for (int attempt = 1; attempt <= MaxAttempts; attempt++)
        {
            try
            {
                var ip = await TryOnceAsync();
                if (ip != null)
                    return $"http://{ip}:{Port}";
            }
            catch
            {
                // ignore exceptions
            }
        }

        return null;
    }

    private static async Task<string?> TryOnceAsync()
    {
        using var udp = new UdpClient();
        // Allows sending to the broadcast address.
        udp.EnableBroadcast = true;

        var data = Encoding.ASCII.GetBytes(RequestMessage);
        var endpoint = new IPEndPoint(TargetAddress, Port);

        await udp.SendAsync(data, data.Length, endpoint);

        using var cts = new CancellationTokenSource(TimeoutMs);

        try
        {
            while (true)
            {
                // Replies that are not an exact match are skipped, and listening continues until
                // the timeout cancels the wait.
                var result = await udp.ReceiveAsync(cts.Token);
                var response = Encoding.ASCII.GetString(result.Buffer);

                if (response == ResponseMessage)
                    return result.RemoteEndPoint.Address.ToString();
            }
        }
        catch (OperationCanceledException)
        {
            return null;
        }
    }
}
