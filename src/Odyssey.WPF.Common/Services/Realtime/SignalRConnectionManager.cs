/*
 * Owns one SignalR hub connection to the mini server, which other code uses to send hub calls and
 * register message handlers. StartAsync builds the hub URL from the saved discovery address, or
 * from the MiniServerBaseUrl setting, plus the given hub path and the connection identity. It
 * connects with a 5-second connect timeout and automatic reconnect, and rethrows any failure after
 * discarding the connection. Handlers can be registered only after StartAsync has created the
 * connection; StopAsync discards it, so handlers must be registered again after the next start.
 */
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Odyssey.WPF.Common.Models.Realtime;
using Odyssey.WPF.Common.Services;
using Odyssey.WPF.Common.Services.Network;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Odyssey.WPF.Common.Services.Realtime
{
    /// <summary>
    /// SignalR 단일 연결 관리 — 허브 이벤트 등록은 이 연결 하나를 통해 한다.
    /// </summary>
    public class SignalRConnectionManager : ISignalRConnectionManager
    {
        private readonly SignalRConnectionOptions _options;
        private readonly IConfiguration _config;
        private HubConnection? _connection;

        public SignalRConnectionManager(SignalRConnectionOptions options, IConfiguration config)
        {
            _options = options;
            _config = config;
        }

        // 저장된 탐색 주소가 있으면 그 주소를, 없으면 appsettings 씨앗(MiniServerBaseUrl)을 쓴다.
        private string ResolveBaseUrl() =>
            MiniServerAddressStore.Load()
            ?? _config["MiniServerBaseUrl"]
            ?? throw new InvalidOperationException("appsettings.json 에 'MiniServerBaseUrl' 키가 없습니다.");

        public HubConnectionState State => _connection?.State ?? HubConnectionState.Disconnected;

        public event Action? Reconnecting;
        public event Action? Reconnected;
        public event Action? Closed;

        public async Task StartAsync(string hubPath)
        {
            // The hub path is fixed by the first StartAsync that creates a connection; a later
            // call with a different path returns here while that connection exists.
            if (_connection is not null) return;

            // Unlike ApiService, the saved address is used here for every app type. hubPath is
            // appended as given, so it needs its own leading '/'.
            string url = $"{ResolveBaseUrl().TrimEnd('/')}{hubPath}"
                + $"?academyCode={Uri.EscapeDataString(_options.AcademyCode)}"
                + $"&userType={Uri.EscapeDataString(_options.UserType)}"
                + $"&userCode={Uri.EscapeDataString(_options.UserCode)}";

            _connection = new HubConnectionBuilder()
                .WithUrl(url, options =>
                {
                    // 연결 시도는 5초 안에 응답이 없으면 실패한다.
                    options.HttpMessageHandlerFactory = _ => new SocketsHttpHandler
                    {
                        ConnectTimeout = TimeSpan.FromSeconds(5),
                    };
                })
                .WithAutomaticReconnect()
                .Build();

            _connection.Reconnecting += OnReconnecting;
            _connection.Reconnected += OnReconnected;
            _connection.Closed += OnClosed;

            try
            {
                await _connection.StartAsync();
            }
            catch (Exception)
            {
                // 연결 실패는 삼키지 않고 호출자에게 알린다. 실패한 연결은 버려 다음 StartAsync 가 다시 연결한다.
                await _connection.DisposeAsync();
                _connection = null;
                throw;
            }
        }

        public async Task StopAsync()
        {
            if (_connection is null) return;
            try
            {
                await _connection.StopAsync();
                await _connection.DisposeAsync();
            }
            catch (Exception)
            {
                // 삼킴: SignalR 정리 실패가 앱 종료를 막지 않도록.
            }
            finally
            {
                // Cleared in finally so that a failed stop still lets the next StartAsync build a
                // new connection.
                _connection = null;
            }
        }

        public async Task SendAsync(string methodName, params object?[] args)
        {
            // Calls made while not connected, including during a reconnect, return without sending
            // and without an error, so the message is dropped.
            if (_connection is null || _connection.State != HubConnectionState.Connected) return;
            // SendCoreAsync completes once the message is sent; it does not wait for the hub
            // method to run or return a value.
            await _connection.SendCoreAsync(methodName, args);
        }

        public IDisposable On<T>(string methodName, Action<T> handler)
        {
            // Throws rather than deferring the registration, so callers must await StartAsync
            // first. After a failed start _connection is null again, and this throws as well.
            if (_connection is null)
                throw new InvalidOperationException(
                    "[SignalRConnectionManager.On] HubConnection 미생성 — StartAsync 호출 후 등록 가능");
            // Disposing the returned object removes this handler from the connection.
            return _connection.On<T>(methodName, handler);
        }

        private Task OnReconnecting(Exception? exception)
        {
            Reconnecting?.Invoke();
            return Task.CompletedTask;
        }

        private Task OnReconnected(string? connectionId) { Reconnected?.Invoke(); return Task.CompletedTask; }

        private Task OnClosed(Exception? exception) { Closed?.Invoke(); return Task.CompletedTask; }
    }
}
