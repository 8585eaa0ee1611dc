using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;

namespace Fenneria.Client;

/// <summary>
/// The signed-in user as the token store holds it; a missing or expired session is anonymous. Blazor does not
/// see a login or sign-out, so whoever changes the store calls NotifyChanged; a 401 from the server clears it here.
/// </summary>
public sealed class TokenAuthenticationStateProvider : AuthenticationStateProvider
{
    private readonly ITokenStore tokens;

    public TokenAuthenticationStateProvider(ITokenStore tokens, ApiSessionEvents events)
    {
        this.tokens = tokens;
        events.Unauthorized += async (_, _) =>
        {
            await tokens.ClearAsync();
            NotifyChanged();
        };
    }

    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var session = await tokens.GetAsync();
        if (session is null || session.IsExpired(DateTime.UtcNow))
            return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));
        var user = session.User;
        // Role claims of ClaimTypes.Role, so IsInRole and [Authorize(Roles = ...)] see them.
        Claim[] claims =
        [
            new(ClaimTypes.NameIdentifier, user.Id.ToString()),
            new(ClaimTypes.Name, user.DisplayName),
            new(ClaimTypes.Email, user.Email),
            .. user.Roles.Select(role => new Claim(ClaimTypes.Role, role)),
        ];
        // A non-null authentication type is what makes the identity count as authenticated.
        return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(claims, "Bearer")));
    }

    public void NotifyChanged() => NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
}
