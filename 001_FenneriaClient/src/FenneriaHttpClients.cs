using System.Net;
using System.Net.Http.Headers;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Localization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Fenneria.Client;

public static class FenneriaHttpClients
{
    /// <summary>
    /// Registers every API client against the server at baseAddress. The token store is only a default: an app
    /// that registers its own store first keeps it.
    /// </summary>
    public static IServiceCollection AddFenneriaHttpClients(this IServiceCollection services, Uri baseAddress, AppPlatform platform)
    {
        // Routes are relative, so without a trailing '/' the base's last segment would be dropped.
        if (!baseAddress.AbsoluteUri.EndsWith('/')) baseAddress = new Uri(baseAddress.AbsoluteUri + "/");
        services.TryAddSingleton<ITokenStore, InMemoryTokenStore>();
        services.AddSingleton<ApiSessionEvents>();

        void Configure(HttpClient http) => http.BaseAddress = baseAddress;
        DelegatingHandler Session(IServiceProvider sp, bool reportUnauthorized) => new SessionHandler(
            sp.GetRequiredService<ITokenStore>(), sp.GetRequiredService<ApiSessionEvents>(), platform, reportUnauthorized);
        void Add<TClient, TImplementation>() where TClient : class where TImplementation : class, TClient =>
            services.AddHttpClient<TClient, TImplementation>(Configure).AddHttpMessageHandler(sp => Session(sp, true));

        Add<IProfileClient, HttpProfileClient>();
        Add<ISkillCatalogClient, HttpSkillCatalogClient>();
        Add<IBrokerClient, HttpBrokerClient>();
        Add<IAdminClient, HttpAdminClient>();
        Add<ITranslationClient, HttpTranslationClient>();
        // A 401 at login means wrong credentials, not a lost session.
        services.AddHttpClient<HttpAuthClient>(Configure).AddHttpMessageHandler(sp => Session(sp, false));
        return services;
    }
}

/// <summary>
/// Puts the bearer token of a live session, the platform and the UI language (for texts the server writes, such
/// as the missing profile items) on every request. Where reportUnauthorized is set,
/// a 401 tells ApiSessionEvents that the session is gone.
/// </summary>
internal sealed class SessionHandler(ITokenStore tokens, ApiSessionEvents events, AppPlatform platform, bool reportUnauthorized)
    : DelegatingHandler
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        if (await tokens.GetAsync(ct).ConfigureAwait(false) is { } session && !session.IsExpired(DateTime.UtcNow))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", session.AccessToken);
        request.Headers.Add(ApiRoutes.PlatformHeader, platform.ToString());
        request.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(ContentLanguages.CurrentUi));
        var response = await base.SendAsync(request, ct).ConfigureAwait(false);
        if (reportUnauthorized && response.StatusCode == HttpStatusCode.Unauthorized) events.RaiseUnauthorized();
        return response;
    }
}
