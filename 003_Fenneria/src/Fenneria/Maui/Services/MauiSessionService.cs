using Microsoft.AspNetCore.Components;
using Fenneria.Client;
using Fenneria.Shared.Services;

namespace Fenneria.Maui.Services;

/// <summary>
/// Signing out is local: the stored token is dropped and the auth view is told, since the
/// client does not see the cleared store by itself.
/// </summary>
public sealed class MauiSessionService(
    ITokenStore tokens,
    TokenAuthenticationStateProvider authenticationState,
    NavigationManager navigation) : ISessionService
{
    public async Task SignOutAsync()
    {
        await tokens.ClearAsync();
        authenticationState.NotifyChanged();
        navigation.NavigateTo("login");
    }
}
