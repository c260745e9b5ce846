/*
 * Registers the shared infrastructure services as singletons in one call, so each resolution
 * returns the same instance for the container's lifetime. ApiService alone is built by a factory,
 * because it also needs the caller's appType string. Its IConfiguration and LogService come from
 * the container, so the host must register IConfiguration before IApiService is first resolved.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Odyssey.WPF.Common.Services.App;
using Odyssey.WPF.Common.Services.Database;
using Odyssey.WPF.Common.Services.Navigation;
using Odyssey.WPF.Common.Services.Network;
using Odyssey.WPF.Common.Services.System;

namespace Odyssey.WPF.Common.Extensions
{
    // 인프라 서비스 등록용 ServiceCollectionExtensions
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddCommonInfrastructure(this IServiceCollection services, string appType)
        {
            // 로그
            services.AddSingleton<LogService>();

            // 학원 컨텍스트
            services.AddSingleton<AcademyContext>();

            // API
            services.AddSingleton<IApiService>(sp =>
                new ApiService(
                    sp.GetRequiredService<IConfiguration>(),
                    appType,
                    sp.GetRequiredService<LogService>()));
            services.AddSingleton<ICentralServerApiService, CentralServerApiService>();

            // DB
            services.AddSingleton<DataDatabaseService>();
            services.AddSingleton<ContentDatabaseService>();
            services.AddSingleton<LearnedDatabaseService>();

            // 네비게이션
            services.AddSingleton<NavigationService>();
            services.AddSingleton<DialogService>();
            services.AddSingleton<SessionService>();

            // 앱 업데이트
            services.AddSingleton<UpdateService>();

            // Returns the same collection so registration calls can be chained.
            return services;
        }
    }
}
