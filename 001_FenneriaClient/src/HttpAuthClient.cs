using Fenneria.Domain.Api;

namespace Fenneria.Client;

/// <summary>
/// Signs in and keeps the session in the token store. Its pipeline does not report 401 as a lost session: here
/// it only means wrong credentials.
/// </summary>
public sealed class HttpAuthClient : ApiClientBase
{
    private readonly ITokenStore tokens;

    public HttpAuthClient(HttpClient http, ITokenStore tokens) : base(http) => this.tokens = tokens;

    public async Task<ClientSession> LoginAsync(string email, string password, CancellationToken ct = default)
    {
        var response = await PostAsync<LoginResponse>(ApiRoutes.Login, new LoginRequest(email, password), ct).ConfigureAwait(false);
        var session = new ClientSession(response.AccessToken, response.ExpiresAt, response.User);
        await tokens.SaveAsync(session, ct).ConfigureAwait(false);
        return session;
    }
}
