using System.Reflection;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Fenneria.Client;
using Fenneria.Maui.Services;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;
using Fenneria.Shared.Versioning;
using Fenneria.Maui.Versioning;
using Syncfusion.Licensing;

namespace Fenneria.Maui;

// Deployment settings fixed per build (the server URL and the Syncfusion key), read from
// the assembly's metadata attributes. The server URL falls back to the default host when
// it is missing or not an absolute URL.
public static class AppConfig
{
    public static Uri ApiBaseUrl { get; } = ResolveApiBaseUrl();

    public static string? SyncfusionLicenseKey { get; } = Metadata("SyncfusionLicenseKey");

    private static Uri ResolveApiBaseUrl()
    {
        var configured = Metadata("ApiBaseUrl");

        // A relative or malformed value fails TryCreate and falls back, so ApiBaseUrl is never
        // null.
        return configured is not null && Uri.TryCreate(configured, UriKind.Absolute, out var uri)
            ? uri
            : new Uri("https://api.example/");
    }

    /// <summary>
    /// The first attribute with this key and a non-blank value wins, so blank values count as
    /// missing.
    /// </summary>
    private static string? Metadata(string key) =>
        typeof(AppConfig).Assembly
            .GetCustomAttributes<System.Reflection.AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == key && !string.IsNullOrWhiteSpace(a.Value))
            ?.Value;
}

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        // Must run before any Syncfusion component is initialized.
        var key = AppConfig.SyncfusionLicenseKey;
        // Builds without the key metadata skip registration instead of passing null.
        if (key is not null)
        {
            SyncfusionLicenseProvider.RegisterLicense(key);
        }

        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>();

        builder.Services.AddMauiBlazorWebView();

        // This one instance gives its platform to the HTTP clients and is also registered as
        // IAppEnvironment.
        var env = new MauiAppEnvironment();

        builder.Services.AddSingleton<ITokenStore, SecureStorageTokenStore>();
        builder.Services.AddFenneriaHttpClients(AppConfig.ApiBaseUrl, env.Platform);
        builder.Services.AddFenneriaUi();

        builder.Services.AddAuthorizationCore();
        builder.Services.AddSingleton<TokenAuthenticationStateProvider>();
        // Forwarding to the concrete registration makes both service types resolve to the same
        // singleton.
        builder.Services.AddSingleton<AuthenticationStateProvider>(sp => sp.GetRequiredService<TokenAuthenticationStateProvider>());

        builder.Services.AddSingleton<IAppEnvironment>(env);
        builder.Services.AddSingleton<IFileService, MauiFileService>();
        builder.Services.AddScoped<ISessionService, MauiSessionService>();
        builder.Services.AddScoped<IUiPreferences, MauiUiPreferences>();
        builder.Services.AddAppUpdates<MauiAppUpdater>(MauiAppUpdater.Server);

        var app = builder.Build();

        // Apply the culture before the first render so a stored choice holds on
        // the title bar and first screen. If the stored choice cannot be applied,
        // fall back to the system culture.
        try
        {
            UiCulture.Apply(MauiUiPreferences.Stored);
        }
        catch (Exception)
        {
            UiCulture.Apply("system");
        }

        return app;
    }
}
