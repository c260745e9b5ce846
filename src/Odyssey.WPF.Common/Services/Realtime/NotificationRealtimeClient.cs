/*
 * Keeps one SignalR connection to the notification hub and re-raises its Notify messages and
 * connection-state changes as plain .NET events. StartAsync builds a connection only when none
 * exists, registers the Notify handler and the state callbacks before connecting, and on failure
 * logs, disposes and clears it so the next StartAsync starts over. StopAsync removes the handler,
 * then stops, disposes and clears the connection. Errors while connecting or stopping are logged
 * rather than thrown.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Odyssey.WPF.Common.Models.Notification;
using Odyssey.WPF.Common.Models.Realtime;
using Odyssey.WPF.Common.Services;
using System;
using System.Threading.Tasks;

namespace Odyssey.WPF.Common.Services.Realtime;

/// <summary>Notification Hub 전용 SignalR 클라이언트. 앱 수명 동안 1회 생성해 유지한다.</summary>
public class NotificationRealtimeClient
{
    private readonly SignalRConnectionOptions _options;
    private readonly ILogger<NotificationRealtimeClient> _logger;
    private HubConnection? _connection;
    /// <summary>
    /// Registration returned by On for the Notify message; disposing it in StopAsync removes the
    /// handler.
    /// </summary>
    private IDisposable? _notifyHandler;

    public NotificationRealtimeClient(SignalRConnectionOptions options, ILogger<NotificationRealtimeClient> logger)
    {
        _options = options;
        _logger = logger;
    }

    /// <summary>서버 Notify 이벤트 수신 시.</summary>
    public event Action<NotificationItem>? NotificationReceived;

    public event Action? Reconnecting;
    public event Action? Reconnected;
    public event Action? Closed;

    /// <summary>
    /// Reads Disconnected before the first StartAsync and after a failed start or a StopAsync,
    /// because those leave _connection null.
    /// </summary>
    public HubConnectionState State => _connection?.State ?? HubConnectionState.Disconnected;

    public async Task StartAsync()
    {
        if (_connection is not null) return;

        // TrimEnd keeps a base URL that ends in '/' from producing a double slash before hubs.
        // Each query value is escaped, so spaces or '&' in a code cannot break the query string.
        string url = $"{_options.BaseUrl.TrimEnd('/')}/hubs/notification"
            + $"?academyCode={Uri.EscapeDataString(_options.AcademyCode)}"
            + $"&userType={Uri.EscapeDataString(_options.UserType)}"
            + $"&userCode={Uri.EscapeDataString(_options.UserCode)}";

        // Automatic reconnect uses SignalR's default retry schedule. While it retries,
        // Reconnecting and Reconnected fire; if it gives up, the connection closes and Closed
        // fires.
        _connection = new HubConnectionBuilder()
            .WithUrl(url)
            .WithAutomaticReconnect()
            .Build();

        // Registered before StartAsync so a notification sent right after the connection opens is
        // not missed.
        _notifyHandler = _connection.On<NotificationItem>("Notify", item =>
            NotificationReceived?.Invoke(item));
        _connection.Reconnecting += OnReconnecting;
        _connection.Reconnected += OnReconnected;
        _connection.Closed += OnClosed;

        try
        {
            await _connection.StartAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "[NotificationRealtimeClient.StartAsync] FAIL — 실패한 연결은 버리고, 재시도는 다음 StartAsync 가 한다");
            // Disposing and clearing the failed connection lets the next call pass the null check
            // at the top and build a fresh connection.
            await _connection.DisposeAsync();
            _connection = null;
        }
    }

    public async Task StopAsync()
    {
        if (_connection is null) return;
        try
        {
            _notifyHandler?.Dispose();
            _notifyHandler = null;
            await _connection.StopAsync();
            await _connection.DisposeAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "[NotificationRealtimeClient.StopAsync] FAIL");
        }
        finally
        {
            // Cleared even when stopping fails, so a later StartAsync always builds a new
            // connection.
            _connection = null;
        }
    }

    private Task OnReconnecting(Exception? exception)
    {
        Reconnecting?.Invoke();
        return Task.CompletedTask;
    }

    private Task OnReconnected(string? connectionId)
    {
        Reconnected?.Invoke();
        return Task.CompletedTask;
    }

    private Task OnClosed(Exception? exception)
    {
        Closed?.Invoke();
        return Task.CompletedTask;
    }
}
