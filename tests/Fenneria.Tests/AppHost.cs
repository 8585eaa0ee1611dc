using Bunit;
using Fenneria.Api;
using Fenneria.Client;
using Fenneria.Domain;
using Fenneria.Maui;
using Fenneria.Maui.Host;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Fenneria.Tests;

/// <summary>
/// The app as the MAUI platform starts it (the host's Essentials stand-ins in a temp folder, then
/// MauiProgram.CreateMauiApp()), with the server stand-in in-process on the app's own ApiBaseUrl.
/// One per test run, because the App sets Application.Current and the server holds the port.
/// </summary>
public sealed class AppHost : IAsyncLifetime
{
    private readonly string dataDir = Directory.CreateTempSubdirectory("fenneria-tests-").FullName;
    private WebApplication? api;

    public MauiApp App { get; private set; } = null!;

    /// <summary>The server stand-in, for tests that change the settings it reads per request (e.g. Releases).</summary>
    public WebApplication Api => api!;

    public async Task InitializeAsync()
    {
        PlatformStandIns.Install(dataDir, AppPlatform.Windows);
        App = MauiProgram.CreateMauiApp();
        api = ApiServer.Build(["--urls", AppConfig.ApiBaseUrl.ToString()]);
        await api.StartAsync();
    }

    public async Task DisposeAsync()
    {
        if (api is not null) await api.DisposeAsync();
        Directory.Delete(dataDir, recursive: true);
    }

    /// <summary>
    /// A bunit context whose services fall back to the app's. bunit's own placeholders for the auth
    /// services are replaced by the app's, so pages see the session the app holds.
    /// </summary>
    public BunitContext CreateContext()
    {
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddSingleton(App.Services.GetRequiredService<AuthenticationStateProvider>());
        ctx.Services.AddSingleton(App.Services.GetRequiredService<IAuthorizationService>());
        ctx.Services.AddCascadingAuthenticationState();
        ctx.Services.AddFallbackServiceProvider(App.Services);
        return ctx;
    }

    /// <summary>Signs in through the app's own client and token store, as the Login page does.</summary>
    public async Task SignInAsync(string email, string password)
    {
        await App.Services.GetRequiredService<HttpAuthClient>().LoginAsync(email, password);
        App.Services.GetRequiredService<TokenAuthenticationStateProvider>().NotifyChanged();
    }

    public async Task SignOutAsync()
    {
        await App.Services.GetRequiredService<ITokenStore>().ClearAsync();
        App.Services.GetRequiredService<TokenAuthenticationStateProvider>().NotifyChanged();
    }
}

[CollectionDefinition(nameof(AppHost))]
public sealed class AppCollection : ICollectionFixture<AppHost>;
