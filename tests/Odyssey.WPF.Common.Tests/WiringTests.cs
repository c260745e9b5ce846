/*
 * Checks the common service registrations and the in-memory session objects without any server.
 * AddCommonInfrastructure over an in-memory configuration must resolve every listed service.
 * SessionService must track login and logout, and AcademyContext must refuse its code until one is
 * set and again after Clear. The content database folder must equal the value configured for the
 * test run.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Odyssey.WPF.Common.Constants;
using Odyssey.WPF.Common.Extensions;
using Odyssey.WPF.Common.Models.Domain;
using Odyssey.WPF.Common.Services.App;
using Odyssey.WPF.Common.Services.Database;
using Odyssey.WPF.Common.Services.Navigation;
using Odyssey.WPF.Common.Services.Network;
using Odyssey.WPF.Common.Services.System;
using Xunit;

namespace Odyssey.WPF.Common.Tests;

// JOBS 1–3: 서비스 구성, 세션 상태, 설정
public class WiringTests
{
    [Fact]
    public void AddCommonInfrastructure_ResolvesEveryRegisteredService()
    {
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["MiniServerBaseUrl"] = "http://127.0.0.1:5000",
            ["CentralServerBaseUrl"] = "http://127.0.0.1:5100",
        }).Build();
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(config);
        services.AddCommonInfrastructure("student");
        using var sp = services.BuildServiceProvider();

        // Resolving each type fails the test if any of its dependencies is unregistered.
        foreach (var type in new[]
        {
            typeof(LogService), typeof(AcademyContext), typeof(IApiService), typeof(ICentralServerApiService),
            typeof(DataDatabaseService), typeof(ContentDatabaseService), typeof(LearnedDatabaseService),
            typeof(NavigationService), typeof(DialogService), typeof(SessionService), typeof(UpdateService),
        })
            sp.GetRequiredService(type);
        // Two resolutions returning the same instance show IApiService is shared rather than
        // created per request.
        Assert.Same(sp.GetRequiredService<IApiService>(), sp.GetRequiredService<IApiService>());
    }

    [Fact]
    public void SessionAndAcademyContext_FollowLoginState()
    {
        var session = new SessionService();
        Assert.False(session.IsLoggedIn);
        var student = new StudentInfo();
        session.Login("S001", "0", student);
        Assert.True(session.IsLoggedIn);
        Assert.Equal(("S001", "0"), (session.UserCode, session.UserType));
        // Login keeps the given StudentInfo instance itself, and Logout sets it back to null.
        Assert.Same(student, session.CurrentStudent);
        session.Logout();
        Assert.False(session.IsLoggedIn);
        Assert.Null(session.CurrentStudent);

        var academy = new AcademyContext();
        // Code throws InvalidOperationException whenever no code is set, both before SetCode and
        // after Clear.
        Assert.Throws<InvalidOperationException>(() => academy.Code);
        academy.SetCode("AC01");
        Assert.Equal("AC01", academy.Code);
        academy.Clear();
        Assert.Throws<InvalidOperationException>(() => academy.Code);
    }

    [Fact]
    public void ContentDbFolder_ComesFromAppSettingsBesideTheProgram()
    {
        Assert.Equal("test-content-db", AppConfig.ContentDbFolder);
    }
}
