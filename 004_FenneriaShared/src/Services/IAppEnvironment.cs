using Fenneria.Domain;

namespace Fenneria.Shared.Services;

/// <summary>
/// What the pages need to know about the host they run in. Each host registers one instance.
/// </summary>
public interface IAppEnvironment
{
    AppPlatform Platform { get; }

    /// <summary>The version as the host shows it, e.g. in the sidebar footer.</summary>
    string VersionText { get; }

    /// <summary>Route of the sign-in page, used when a page needs a session.</summary>
    string LoginPath { get; }

    /// <summary>Whether the UI runs inside a native app's web view rather than a browser tab.</summary>
    bool IsHybrid { get; }

    string ProductPageUrl { get; }
}
