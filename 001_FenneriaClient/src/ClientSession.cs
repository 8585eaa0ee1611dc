/*
 * Bundles an access token, its expiry and the signed-in user, and treats the session as expired
 * one minute early.
 */
using Fenneria.Domain.Api;

namespace Fenneria.Client;

public sealed record ClientSession(string AccessToken, DateTime ExpiresAt, UserInfo User)
{
    /// <summary>
    /// The caller must pass UTC. For example, ExpiresAt 12:00:30 UTC with utcNow 11:59:40 compares
    /// against 12:00:40, so the session counts as expired.
    /// </summary>
    public bool IsExpired(DateTime utcNow) => ExpiresAt.ToUniversalTime() <= utcNow.AddMinutes(1);
}
