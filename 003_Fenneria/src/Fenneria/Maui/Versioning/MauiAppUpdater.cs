using Fenneria.Domain;
using Fenneria.Domain.Versioning;
using Fenneria.Shared.Services;
using Fenneria.Shared.Versioning;

namespace Fenneria.Maui.Versioning;

/// <summary>
/// The installed apps update through their installer (the Windows setup, the Android APK),
/// downloaded from the release the server publishes for this platform.
/// </summary>
public sealed class MauiAppUpdater(IAppEnvironment environment) : IAppUpdater
{
    /// <summary>The API server also publishes the releases (api/version).</summary>
    public static Uri? Server { get; } = AppConfig.ApiBaseUrl;

    public UpdateMode Mode => environment.Platform is AppPlatform.Windows or AppPlatform.Android
        ? UpdateMode.Installer
        : UpdateMode.None;

    /// <summary>An installed app is updated, not offered other builds; the browser build lists those.</summary>
    public bool OffersDownloads => false;

    public AppRelease? SelectRelease(VersionResponse versions) => environment.Platform switch
    {
        AppPlatform.Windows => versions.Windows,
        AppPlatform.Android => versions.Android,
        _ => null
    };

    public async Task InstallAsync(AppRelease release)
    {
        if (release.DownloadUrl is { } url)
        {
            await Launcher.Default.OpenAsync(new Uri(url));
        }
    }
}
