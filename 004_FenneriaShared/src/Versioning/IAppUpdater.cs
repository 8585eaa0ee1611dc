using Fenneria.Domain.Versioning;

namespace Fenneria.Shared.Versioning;

/// <summary>
/// The host's part of the update feature: which published release fits it and how to install it.
/// </summary>
public interface IAppUpdater
{
    UpdateMode Mode { get; }

    /// <summary>Whether the About dialog lists the downloadable builds for other platforms.</summary>
    bool OffersDownloads { get; }

    /// <summary>The release for this host's platform, or null when none is published.</summary>
    AppRelease? SelectRelease(VersionResponse versions);

    Task InstallAsync(AppRelease release);
}
