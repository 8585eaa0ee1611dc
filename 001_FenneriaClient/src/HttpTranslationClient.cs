/*
 * Drives profile translation for the current user: the overview, the source language, and one
 * translation per target language. Its segments and the translated profile are also reached here.
 * Routes that depend on a language come from ApiRoutes, so each method works on one language at a
 * time.
 */
using Fenneria.Domain.Api;
using Fenneria.Domain.Models;

namespace Fenneria.Client;

public sealed class HttpTranslationClient : ApiClientBase, ITranslationClient
{
    public HttpTranslationClient(HttpClient http) : base(http) { }

    public Task<ProfileTranslationOverview> GetOverviewAsync(CancellationToken ct = default)
        => GetAsync<ProfileTranslationOverview>("api/me/translations", ct);

    public Task<ProfileTranslationOverview> SetSourceLanguageAsync(string language, CancellationToken ct = default)
        => PutAsync<ProfileTranslationOverview>("api/me/translations/source",
            new SetSourceLanguageRequest(language), ct);

    /// <summary>
    /// Translation is started by a POST with no body; the language is carried in the route alone.
    /// </summary>
    public Task<ProfileTranslationStatus> TranslateAsync(string language, CancellationToken ct = default)
        => PostAsync<ProfileTranslationStatus>(ApiRoutes.Translation(language), null, ct);

    /// <summary>
    /// The new modifier hides the inherited DeleteAsync so that callers pass a language instead of
    /// a path. The base. prefix sends the built route to the inherited delete rather than back into
    /// this method.
    /// </summary>
    public new Task DeleteAsync(string language, CancellationToken ct = default)
        => base.DeleteAsync(ApiRoutes.Translation(language), ct);

    public async Task<IReadOnlyList<TranslationSegment>> GetSegmentsAsync(string language, CancellationToken ct = default)
        => await GetAsync<List<TranslationSegment>>(ApiRoutes.TranslationSegments(language), ct).ConfigureAwait(false);

    /// <summary>
    /// The whole list of segment updates goes out as one PUT body, and the reply is the language's
    /// refreshed status.
    /// </summary>
    public Task<ProfileTranslationStatus> SaveSegmentsAsync(
        string language, IReadOnlyList<TranslationSegmentUpdate> segments, CancellationToken ct = default)
        => PutAsync<ProfileTranslationStatus>(ApiRoutes.TranslationSegments(language), segments, ct);

    public Task<UserProfile> GetTranslatedProfileAsync(string language, CancellationToken ct = default)
        => GetAsync<UserProfile>(ApiRoutes.TranslatedProfile(language), ct);
}
