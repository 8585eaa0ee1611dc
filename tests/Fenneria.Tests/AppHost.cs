using Bunit;
using Fenneria.Api;
using Fenneria.Client;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Versioning;
using Fenneria.Maui.Services;
using Fenneria.Shared.Services;
using Fenneria.Shared.Versioning;
using Microsoft.AspNetCore.Components;
using Fenneria.Maui;
using Fenneria.Maui.Host;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

// One test at a time: the job tests share one app and server, and UiCulture.Apply sets the whole
// process's culture.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
    /// services are replaced by the app's, so pages see the session the app holds. The services
    /// MauiProgram registers per web view (scoped) are made again here, so they use the context's
    /// NavigationManager and JS runtime and start fresh, as a new web view would.
    /// </summary>
    public BunitContext CreateContext(IAppEnvironment? environment = null)
    {
        var ctx = new BunitContext();
        var app = App.Services;
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddSingleton(app.GetRequiredService<AuthenticationStateProvider>());
        ctx.Services.AddSingleton(app.GetRequiredService<IAuthorizationService>());
        ctx.Services.AddCascadingAuthenticationState();
        if (environment is not null) ctx.Services.AddSingleton(environment);
        ctx.Services.AddScoped<ThemeService>();
        ctx.Services.AddScoped<ToastService>();
        ctx.Services.AddScoped<ISessionService>(sp => new MauiSessionService(
            app.GetRequiredService<ITokenStore>(), app.GetRequiredService<TokenAuthenticationStateProvider>(), sp.GetRequiredService<NavigationManager>()));
        ctx.Services.AddScoped<IUiPreferences>(sp => new MauiUiPreferences(sp.GetRequiredService<NavigationManager>()));
        ctx.Services.AddScoped(_ => new UpdateMonitor(app.GetRequiredService<IReleaseSource>(), app.GetRequiredService<IAppUpdater>()));
        ctx.Services.AddFallbackServiceProvider(app);
        return ctx;
    }

    /// <summary>Signs in through the app's own client and token store, as the Login page does.</summary>
    public async Task SignInAsync(string email, string password)
    {
        await App.Services.GetRequiredService<HttpAuthClient>().LoginAsync(email, password);
        App.Services.GetRequiredService<TokenAuthenticationStateProvider>().NotifyChanged();
    }

    /// <summary>A new consultant with an untouched profile, made as the admin does it, then signed in.</summary>
    public async Task SignInFreshConsultantAsync(string firstName, string lastName)
    {
        await SignInAsync("admin@fenneria.test", "admin123!");
        var email = $"berater-{Guid.NewGuid():N}@fenneria.test";
        await App.Services.GetRequiredService<IAdminClient>().CreateUserAsync(new CreateUserRequest
        {
            Email = email, FirstName = firstName, LastName = lastName, Password = "geheim123!",
        });
        await SignInAsync(email, "geheim123!");
    }

    public async Task SignOutAsync()
    {
        await App.Services.GetRequiredService<ITokenStore>().ClearAsync();
        App.Services.GetRequiredService<TokenAuthenticationStateProvider>().NotifyChanged();
    }
}

[CollectionDefinition(nameof(AppHost))]
public sealed class AppCollection : ICollectionFixture<AppHost>;
