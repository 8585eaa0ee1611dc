using System.Reflection;
using Fenneria.Domain.Versioning;

namespace Fenneria.Shared.Versioning;

/// <summary>
/// A version number with its build, as the running assembly and the release server state them.
/// </summary>
public sealed record AppVersion(string Number, int Build)
{
    /// <summary>
    /// The number from the informational version without its "+metadata" suffix, else the
    /// assembly version; the build is the assembly version's fourth part.
    /// </summary>
    public static AppVersion Of(Assembly assembly)
    {
        var version = assembly.GetName().Version ?? new Version(0, 0);
        var informational = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
        return new AppVersion(informational?.Split('+')[0] ?? version.ToString(3), Math.Max(version.Revision, 0));
    }

    public static AppVersion Of(AppRelease release) => new(release.Version, release.Build);

    /// <summary>
    /// Compares the numeric version first ("1.10.0" is newer than "1.9.2"), then the build.
    /// </summary>
    public bool IsNewerThan(AppVersion other)
    {
        var order = Numeric.CompareTo(other.Numeric);
        return order > 0 || order == 0 && Build > other.Build;
    }

    /// <summary>
    /// A pre-release tag is ignored and missing parts count as 0, so "1.2" equals "1.2.0"; a
    /// number that does not parse counts as 0.0.0.
    /// </summary>
    private Version Numeric => Version.TryParse(Number.Split('-', '+')[0], out var v)
        ? new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0))
        : new Version(0, 0, 0, 0);

    /// <summary>Written into the data-app-version and data-update-available attributes.</summary>
    public override string ToString() => $"{Number} ({Build})";
}
