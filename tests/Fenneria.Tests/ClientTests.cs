/*
 * Tests the HTTP clients as AddFenneriaHttpClients registers them, with FakeServer as the primary
 * handler so no request leaves the process. Each test builds its own provider through Services, so
 * its token store and authentication state start empty and nothing is shared between tests.
 * FakeServer records every request, which lets a test check the URL, headers and body after the
 * call. The tests cover how failed answers become ApiException and user-facing texts, how a 401
 * ends the session, how login stores the user claims, and how queries are written.
 */
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using Fenneria.Client;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Localization;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Fenneria.Tests;

/// <summary>The clients as AddFenneriaHttpClients wires them, with a fake server in place of the network.</summary>
public class ClientTests
{
    /// <summary>
    /// Answers each request through the given function and keeps the requests in arrival order; a
    /// function that throws makes SendAsync throw, as an unreachable network would.
    /// </summary>
    private sealed class FakeServer(Func<HttpRequestMessage, HttpResponseMessage> answer) : HttpMessageHandler
    {
        public List<HttpRequestMessage> Requests { get; } = [];
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            Requests.Add(request);
            return Task.FromResult(answer(request));
        }
    }

    /// <summary>
    /// The content type is a parameter so that problem+json and plain-text error bodies can both be
    /// served.
    /// </summary>
    private static HttpResponseMessage Json(HttpStatusCode status, string json, string type = "application/json") =>
        new(status) { Content = new StringContent(json, Encoding.UTF8, type) };

    /// <summary>
    /// The base address carries the path /base, which the clients keep ahead of the api routes (see
    /// the URLs asserted below); Android is the platform the header test expects.
    /// </summary>
    private static ServiceProvider Services(FakeServer server)
    {
        var services = new ServiceCollection();
        services.AddFenneriaHttpClients(new Uri("http://server/base"), AppPlatform.Android);
        // Replaces the primary handler of every client registered here, so every call goes to this
        // one FakeServer.
        services.ConfigureHttpClientDefaults(b => b.ConfigurePrimaryHttpMessageHandler(() => server));
        services.AddSingleton<TokenAuthenticationStateProvider>();
        return services.BuildServiceProvider();
    }

    private static async Task<ClaimsPrincipal> UserOf(ServiceProvider sp) =>
        (await sp.GetRequiredService<TokenAuthenticationStateProvider>().GetAuthenticationStateAsync()).User;

    /// <summary>
    /// Expiry is minutesLeft from now; the user has both roles so the claim test can check each of
    /// them.
    /// </summary>
    private static ClientSession Session(double minutesLeft) =>
        new("tok", DateTime.UtcNow.AddMinutes(minutesLeft), new UserInfo(Guid.NewGuid(), "a@b.de", "Anna Meier", ["User", "Admin"]));

    /// <summary>
    /// A problem+json body gives its detail as both Detail and the shown message; a plain-text body
    /// gives no Detail, so the message falls back to the generic text with the status code, e.g.
    /// "An unexpected error occurred. (500)".
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.BadRequest, "application/problem+json", """{"title":"Bad","status":400,"detail":"E-Mail fehlt."}""", "E-Mail fehlt.")]
    [InlineData(HttpStatusCode.InternalServerError, "text/plain", "boom", null)]
    public async Task Failed_call_carries_the_server_detail(HttpStatusCode status, string type, string body, string? detail)
    {
        // Pins the culture to English so the texts compared below do not depend on the machine's
        // culture.
        using var _ = CultureScope.For("en");
        using var sp = Services(new FakeServer(_ => Json(status, body, type)));
        var ex = await Assert.ThrowsAsync<ApiException>(() => sp.GetRequiredService<IProfileClient>().GetHomeAsync());
        Assert.Equal(status, ex.StatusCode);
        Assert.Equal(detail, ex.Detail);
        Assert.Equal(detail ?? $"An unexpected error occurred. ({(int)status})", UserFacingException.MessageFor(ex));
    }

    [Fact]
    public async Task Unreachable_server_is_an_api_error_with_the_network_text()
    {
        using var _ = CultureScope.For("en");
        // A throwing handler stands for a refused connection: the client still throws
        // ApiException, but with no status code.
        using var sp = Services(new FakeServer(_ => throw new HttpRequestException("refused")));
        var ex = await Assert.ThrowsAsync<ApiException>(() => sp.GetRequiredService<ISkillCatalogClient>().GetSkillsAsync());
        Assert.Null(ex.StatusCode);
        Assert.Equal("The server cannot be reached. Please check the connection.", UserFacingException.MessageFor(ex));
    }

    [Fact]
    public async Task Unauthorized_answer_ends_the_session()
    {
        // The stored session has 60 minutes left, so the user counts as signed in before the call;
        // after the 401 both the store and the principal must be empty.
        var server = new FakeServer(_ => Json(HttpStatusCode.Unauthorized, "{}"));
        using var sp = Services(server);
        await sp.GetRequiredService<ITokenStore>().SaveAsync(Session(60));
        Assert.True((await UserOf(sp)).Identity!.IsAuthenticated);
        var ex = await Assert.ThrowsAsync<ApiException>(() => sp.GetRequiredService<IProfileClient>().GetProfileAsync());
        Assert.True(ex.IsUnauthorized);
        // Single also proves the client sent the call once and did not retry after the 401.
        var request = server.Requests.Single();
        Assert.Equal("http://server/base/api/me/profile", request.RequestUri!.ToString());
        Assert.Equal("Bearer tok", request.Headers.Authorization!.ToString());
        Assert.Equal("Android", request.Headers.GetValues(ApiRoutes.PlatformHeader).Single());
        Assert.Null(await sp.GetRequiredService<ITokenStore>().GetAsync());
        Assert.False((await UserOf(sp)).Identity!.IsAuthenticated);
    }

    [Fact]
    public async Task Login_saves_the_session_and_the_user_claims()
    {
        var user = Session(60).User;
        string? sent = null;
        using var sp = Services(new FakeServer(r =>
        {
            // The fake answers synchronously, so the body is read with Result inside the handler.
            sent = r.Content!.ReadAsStringAsync().Result;
            return Json(HttpStatusCode.OK, JsonSerializer.Serialize(new LoginResponse("tok", DateTime.UtcNow.AddHours(1), user), FenneriaJson.Options));
        }));
        await sp.GetRequiredService<HttpAuthClient>().LoginAsync("a@b.de", "geheim");
        // The body is written with camelCase names.
        Assert.Equal("""{"email":"a@b.de","password":"geheim"}""", sent);
        Assert.Equal("tok", (await sp.GetRequiredService<ITokenStore>().GetAsync())!.AccessToken);
        var principal = await UserOf(sp);
        Assert.Equal(user.Id.ToString(), principal.FindFirst(ClaimTypes.NameIdentifier)?.Value);
        Assert.Equal("Anna Meier", principal.Identity!.Name);
        Assert.Equal("a@b.de", principal.FindFirst(ClaimTypes.Email)?.Value);
        Assert.True(principal.IsInRole("Admin") && principal.IsInRole("User"));
    }

    [Fact]
    public async Task Failed_login_is_no_lost_session()
    {
        // A 401 on the login call itself throws, but must not raise the Unauthorized event that
        // ends a live session.
        using var sp = Services(new FakeServer(_ => Json(HttpStatusCode.Unauthorized, "{}", "application/problem+json")));
        var raised = 0;
        sp.GetRequiredService<ApiSessionEvents>().Unauthorized += (_, _) => raised++;
        var ex = await Assert.ThrowsAsync<ApiException>(() => sp.GetRequiredService<HttpAuthClient>().LoginAsync("a@b.de", "falsch"));
        Assert.True(ex.IsUnauthorized);
        Assert.Equal(0, raised);
    }

    /// <summary>
    /// With 30 minutes left the token is sent and the user is signed in; with 0.5 minutes (30
    /// seconds) left the session already counts as ended: no Authorization header and an anonymous
    /// user.
    /// </summary>
    [Theory]
    [InlineData(30, true)]
    [InlineData(0.5, false)]
    public async Task Session_counts_until_a_minute_before_expiry(double minutesLeft, bool live)
    {
        var server = new FakeServer(_ => Json(HttpStatusCode.OK, "[]"));
        using var sp = Services(server);
        await sp.GetRequiredService<ITokenStore>().SaveAsync(Session(minutesLeft));
        await sp.GetRequiredService<ISkillCatalogClient>().GetCategoriesAsync();
        // Both cases get "[]" back, so the call succeeds and only the header differs.
        Assert.Equal(live, server.Requests[0].Headers.Authorization is not null);
        Assert.Equal(live, (await UserOf(sp)).Identity!.IsAuthenticated);
    }

    [Fact]
    public async Task Query_leaves_out_empty_filters_and_writes_enum_names()
    {
        // Filters left unset are left out of the query, and the enum is written by its name,
        // ExportLong, not by its number.
        var server = new FakeServer(_ => Json(HttpStatusCode.OK, "[]"));
        using var sp = Services(server);
        await sp.GetRequiredService<IAdminClient>().GetActivitiesAsync(new ActivityQuery { Days = 7, Type = ActivityType.ExportLong, Take = 1000 });
        Assert.Equal("/base/api/admin/activities?days=7&type=ExportLong&take=1000", server.Requests[0].RequestUri!.PathAndQuery);
    }
}
