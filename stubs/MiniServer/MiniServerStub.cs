// 스탠드인: 학원 미니 서버 대역. 실제 서버는 여기서 구할 수 없어, Odyssey.WPF.Common 이 쓰는 부분만 제공한다.
//  - 탐색: UDP 127.0.0.1:5000 에서 "ODYSSEY_DISCOVER_V1" 에 "ODYSSEY_MINISERVER_V1" 로 답한다.
//  - HTTP 127.0.0.1:5000 (MiniServerDiscovery 가 만드는 http://<ip>:5000 주소).
//  - SignalR 허브 /hubs/notification: 연결은 userCode 쿼리 값의 그룹에 들어가고, Notify(item) 은 알림을 저장해
//    대상 사용자의 연결에 "Notify" 로 보낸다.
//  - REST /api/notifications: 사용자별 목록, 등록(+Notify), 읽음 처리, 삭제. 알림은 메모리에만 둔다.
using Microsoft.AspNetCore.SignalR;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Odyssey.Stubs.MiniServer;

public class NotificationItem
{
    public int NotificationId { get; set; }
    public string TargetUserCode { get; set; } = "";
    public string AcademyCode { get; set; } = "";
    public string TargetUserType { get; set; } = "";
    public string Type { get; set; } = "";
    public string Title { get; set; } = "";
    public string Message { get; set; } = "";
    public string? Payload { get; set; }
    public string CreatedAt { get; set; } = "";
    public bool IsRead { get; set; }
    public string? ReadAt { get; set; }
}

/// <summary>메모리 알림 저장소 — 저장하면서 대상 사용자에게 Notify 를 보낸다.</summary>
public class NotificationStore(IHubContext<NotificationHub> hub)
{
    private readonly List<NotificationItem> _items = new();
    private int _lastId;

    public async Task<NotificationItem> AddAsync(NotificationItem item)
    {
        lock (_items)
        {
            item.NotificationId = ++_lastId;
            item.CreatedAt = DateTime.Now.ToString("o");
            _items.Add(item);
        }
        await hub.Clients.Group(item.TargetUserCode).SendAsync("Notify", item);
        return item;
    }

    public List<NotificationItem> ForUser(string userCode)
    {
        lock (_items) return _items.Where(n => n.TargetUserCode == userCode).ToList();
    }

    public NotificationItem? MarkRead(int id)
    {
        lock (_items)
        {
            var item = _items.FirstOrDefault(n => n.NotificationId == id);
            if (item != null) { item.IsRead = true; item.ReadAt = DateTime.Now.ToString("o"); }
            return item;
        }
    }

    public bool Remove(int id)
    {
        lock (_items) return _items.RemoveAll(n => n.NotificationId == id) > 0;
    }
}

public class NotificationHub(NotificationStore store) : Hub
{
    public override async Task OnConnectedAsync()
    {
        string? userCode = Context.GetHttpContext()?.Request.Query["userCode"];
        if (!string.IsNullOrEmpty(userCode))
            await Groups.AddToGroupAsync(Context.ConnectionId, userCode);
        await base.OnConnectedAsync();
    }

    public Task Notify(NotificationItem item) => store.AddAsync(item);
}

/// <summary>UDP 탐색 응답기 — 127.0.0.1:5000 에서만 듣는다.</summary>
public class DiscoveryResponder : BackgroundService
{
    private static readonly byte[] Reply = Encoding.ASCII.GetBytes("ODYSSEY_MINISERVER_V1");

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 5000));
        while (!stoppingToken.IsCancellationRequested)
        {
            UdpReceiveResult request;
            try { request = await udp.ReceiveAsync(stoppingToken); }
            catch (OperationCanceledException) { break; }
            catch (SocketException) { continue; }   // 앞서 답한 상대가 사라진 경우
            if (Encoding.ASCII.GetString(request.Buffer) == "ODYSSEY_DISCOVER_V1")
                await udp.SendAsync(Reply, request.RemoteEndPoint, stoppingToken);
        }
    }
}

public static class MiniServerStub
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Configuration.AddJsonFile("MiniServer.settings.json", optional: true).AddCommandLine(args);
        builder.WebHost.UseUrls(builder.Configuration["Urls"] ?? "http://127.0.0.1:5000");
        builder.Services.AddSignalR();
        builder.Services.AddSingleton<NotificationStore>();
        builder.Services.AddHostedService<DiscoveryResponder>();
        var app = builder.Build();

        app.MapHub<NotificationHub>("/hubs/notification");
        app.MapGet("/api/notifications", (string userCode, NotificationStore store) => store.ForUser(userCode));
        app.MapPost("/api/notifications", async (NotificationItem item, NotificationStore store) =>
        {
            var saved = await store.AddAsync(item);
            return Results.Created($"/api/notifications/{saved.NotificationId}", saved);
        });
        app.MapPatch("/api/notifications/{id:int}/read", (int id, NotificationStore store) =>
            store.MarkRead(id) is { } item ? Results.Ok(item) : Results.NotFound());
        app.MapDelete("/api/notifications/{id:int}", (int id, NotificationStore store) =>
            store.Remove(id) ? Results.NoContent() : Results.NotFound());
        return app;
    }
}
