namespace Fenneria.Shared.Services;

/// <summary>Ends the session; the host clears the token and returns to the sign-in page.</summary>
public interface ISessionService
{
    Task SignOutAsync();
}
