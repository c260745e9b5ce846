/*
 * Contract for a single hub connection: start it with a hub path, send and subscribe by method
 * name, and observe lifecycle events. On returns an IDisposable that stands for the subscription.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;

namespace Odyssey.WPF.Common.Services.Realtime
{
    /// <summary>
    /// SignalR 허브 연결 관리 인터페이스.
    /// </summary>
    public interface ISignalRConnectionManager
    {
        HubConnectionState State { get; }
        Task StartAsync(string hubPath);
        Task StopAsync();
        Task SendAsync(string methodName, params object[] args);
        IDisposable On<T>(string methodName, Action<T> handler);

        event Action? Reconnecting;
        event Action? Reconnected;
        event Action? Closed;
    }
}
