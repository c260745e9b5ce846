using Odyssey.WPF.Common.Services.Network;
using System.Net;
using System.Runtime.CompilerServices;
using Xunit;

// 테스트끼리 같은 AppData 파일(DB·주소 메모)과 포트 5000 을 쓰므로 한 번에 하나씩 돌린다.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Odyssey.WPF.Common.Tests;

internal static class TestEnvironment
{
    private static string _root = "";

    /// <summary>
    /// ApplicationData(리눅스: XDG_CONFIG_HOME)를 실행마다 새 임시 폴더로 돌려,
    /// 어떤 테스트도 실제 사용자 폴더를 건드리지 않게 한다.
    /// </summary>
    [ModuleInitializer]
    internal static void Init()
    {
        // A fresh root per run keeps separate test runs from sharing files.
        _root = Path.Combine(Path.GetTempPath(), "odyssey-tests-" + Guid.NewGuid().ToString("N"));
        NewAppDataFolder();
        MiniServerDiscovery.TargetAddress = IPAddress.Loopback;   // 방송 없이 이 PC 의 미니 서버 스탠드인만 찾는다
        AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            // Cleanup failures are swallowed so that exit is never blocked by files that are still
            // open.
            try { Directory.Delete(_root, true); } catch { /* 무시 */ }
        };
    }

    /// <summary>
    /// 테스트 하나가 쓸 새 AppData 폴더 — 이후 만드는 저장소(DB·주소·키 파일)는 모두 이 폴더를 쓴다.
    /// </summary>
    internal static string NewAppDataFolder()
    {
        var folder = Path.Combine(_root, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // This has to run before a store is built. Per the summary, stores made later use this
        // folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        return folder;
    }
}
