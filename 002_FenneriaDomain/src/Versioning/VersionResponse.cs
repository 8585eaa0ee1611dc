namespace Fenneria.Domain.Versioning;

/// <summary>
/// Answer of api/version: the newest release per platform, null where a platform has none. Read with plain web
/// JSON (no enum converter), so it holds no enums.
/// </summary>
public sealed record VersionResponse(AppRelease? Web = null, AppRelease? Windows = null, AppRelease? Android = null);
