using System.Net.Http;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Fenneria.Domain.Versioning;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;

namespace Fenneria.Shared.Versioning;

/// <summary>
/// Registration for the update feature. Each host registers its <see cref="IAppUpdater"/>
/// and, where it differs from the page's own host, the base address of the release server.
/// </summary>
public static class AppUpdateServices
{
    /// <param name="serverBaseAddress">
    /// Base address of the update server. Omit it when the release protocol is served from
    /// the page the app loaded from, which is the usual case for a browser build.
    /// </param>
    public static IServiceCollection AddAppUpdates<TUpdater>(
        this IServiceCollection services,
        Uri? serverBaseAddress = null)
        where TUpdater : class, IAppUpdater
    {
        // Each host brings its own updater; the monitor depends only on the interface.
        services.AddScoped<IAppUpdater, TUpdater>();

        // Without a base address no IReleaseSource is registered here, so the host must supply one
        // itself or resolving UpdateMonitor fails.
        if (serverBaseAddress is { } baseAddress)
        {
            services.AddScoped<IReleaseSource>(_ => new HttpReleaseSource(
                new HttpClient { BaseAddress = baseAddress }));
        }

        // Scoped, so one monitor, timer and dismissed state is shared per scope by every component
        // that injects it.
        services.AddScoped<UpdateMonitor>();
        return services;
    }
}
