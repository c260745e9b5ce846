using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Odyssey.Stubs.CentralServer;
using Odyssey.Stubs.MiniServer;
using System.Net;
using System.Net.Sockets;

namespace Odyssey.WPF.Common.Tests;

/// <summary>테스트 안에서 띄우는 127.0.0.1 서버 — 스탠드인 또는 요청을 기록하는 테스트 자신의 작은 서버.</summary>
internal sealed class StubHost : IAsyncDisposable
{
    private readonly WebApplication _app;
    /// <summary>
    /// Each entry holds the method, the path plus query string, and the headers flattened to
    /// strings; the recorder adds entries under a lock because requests can arrive concurrently.
    /// </summary>
    public List<(string Method, string Path, Dictionary<string, string> Headers)> Requests { get; } = new();
    public string Url => _app.Urls.First();

    private StubHost(WebApplication app) => _app = app;

    /// <summary>
    /// The app is started before the wrapper is returned, so Url already holds the bound address.
    /// </summary>
    private static async Task<StubHost> StartAsync(WebApplication app)
    {
        await app.StartAsync();
        return new StubHost(app);
    }

    /// <summary>미니 서버 스탠드인 (HTTP·UDP 127.0.0.1:5000).</summary>
    public static Task<StubHost> StartMiniAsync() => StartAsync(MiniServerStub.Build(Array.Empty<string>()));

    /// <summary>중앙 서버 스탠드인 (빈 포트) — settings 는 "--키=값" 설정 덮어쓰기.</summary>
    public static Task<StubHost> StartCentralAsync(params string[] settings) =>
        StartAsync(CentralServerStub.Build(new[] { "--urls=http://127.0.0.1:0" }.Concat(settings).ToArray()));

    /// <summary>모든 요청을 기록하고 status 로 답하는 테스트 자신의 서버.</summary>
    public static async Task<StubHost> StartRecorderAsync(int status)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var host = new StubHost(app);
        // Terminal handler with no routing: every method and path gets the same status and a short
        // text body.
        app.Run(context =>
        {
            var request = context.Request;
            lock (host.Requests)
                host.Requests.Add((request.Method, request.Path + request.QueryString, request.Headers.ToDictionary(h => h.Key, h => h.Value.ToString())));
            context.Response.StatusCode = status;
            return context.Response.WriteAsync($"status {status}");
        });
        await app.StartAsync();
        return host;
    }

    /// <summary>아무도 듣지 않는 127.0.0.1 주소.</summary>
    public static string ClosedUrl()
    {
        // Port 0 lets the operating system pick a free port; stopping the listener at once leaves
        // an address that nothing listens on.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return $"http://127.0.0.1:{port}";
    }

    public static IConfiguration Config(string miniServerUrl, string centralServerUrl) =>
        new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["MiniServerBaseUrl"] = miniServerUrl,
            ["CentralServerBaseUrl"] = centralServerUrl,
        }).Build();

    public async ValueTask DisposeAsync()
    {
        // Stops the host before disposing it, so its listeners are shut down first.
        await _app.StopAsync();
        await _app.DisposeAsync();
    }
}
