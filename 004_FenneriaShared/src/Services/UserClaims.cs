using System.Security.Claims;

namespace Fenneria.Shared.Services;

/// <summary>
/// Reads the signed-in user from the claims the authentication state carries: the name as
/// ClaimTypes.Name and one ClaimTypes.Role per role.
/// </summary>
public static class UserClaims
{
    /// <summary>Same test as FeatureGate and <c>[Authorize(Roles = "Admin")]</c>.</summary>
    public static bool IsAdmin(ClaimsPrincipal user) => user.IsInRole("Admin");

    public static string DisplayNameOf(ClaimsPrincipal user) => user.FindFirst(ClaimTypes.Name)?.Value ?? "";

    /// <summary>First letters of the first two name parts, e.g. "Anna Maria Berg" gives "AM".</summary>
    public static string InitialsOf(ClaimsPrincipal user) =>
        string.Concat(DisplayNameOf(user).Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Take(2).Select(part => char.ToUpperInvariant(part[0])));
}
