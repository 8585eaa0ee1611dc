namespace Fenneria.Domain.Versioning;

/// <summary>The release a running client can update to (or the platform's latest).</summary>
public sealed record AppRelease(string Version, int Build, string? DownloadUrl = null, long? Size = null);
