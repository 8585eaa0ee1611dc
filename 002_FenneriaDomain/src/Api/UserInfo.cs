namespace Fenneria.Domain.Api;

/// <summary>Current user identity data returned by the API.</summary>
public sealed record UserInfo(Guid Id, string Email, string DisplayName, IReadOnlyList<string> Roles)
{
    /// <summary>Indicates whether the user has administrative privileges.</summary>
    public bool IsAdmin => Roles.Contains("Admin");
}
