using Fenneria.Domain;
using Fenneria.Shared.Services;

namespace Fenneria.Maui.Services;

/// <summary>
/// What the shared pages need to know about the running app. The platform is read once at
/// construction, because MauiProgram hands it to the HTTP clients before the container is built.
/// </summary>
public sealed class MauiAppEnvironment : IAppEnvironment
{
    public AppPlatform Platform { get; } = FromDevice(DeviceInfo.Current.Platform);

    public string VersionText => $"{AppInfo.Current.VersionString} ({AppInfo.Current.BuildString})";

    public string LoginPath => "login";

    public bool IsHybrid => true;

    public string ProductPageUrl => "https://www.vendor.example/fenneria";

    /// <summary>DevicePlatform is a struct with static values, not an enum, so it is compared one by one.</summary>
    private static AppPlatform FromDevice(DevicePlatform platform) =>
        platform == DevicePlatform.WinUI ? AppPlatform.Windows
        : platform == DevicePlatform.Android ? AppPlatform.Android
        : platform == DevicePlatform.iOS ? AppPlatform.iOS
        : platform == DevicePlatform.MacCatalyst ? AppPlatform.MacCatalyst
        : AppPlatform.Other;
}
