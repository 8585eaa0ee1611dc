/*
 * Declares asynchronous profile translation operations, most keyed by a language string: overview,
 * source language, translating, deleting, segments and the translated profile.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Fenneria.Domain.Models;

namespace Fenneria.Domain.Api;

public interface ITranslationClient
{
    Task<ProfileTranslationOverview> GetOverviewAsync(CancellationToken ct = default);
    Task<ProfileTranslationOverview> SetSourceLanguageAsync(string language, CancellationToken ct = default);
    Task<ProfileTranslationStatus> TranslateAsync(string language, CancellationToken ct = default);
    Task DeleteAsync(string language, CancellationToken ct = default);
    Task<IReadOnlyList<TranslationSegment>> GetSegmentsAsync(string language, CancellationToken ct = default);
    /// <summary>
    /// Saving takes TranslationSegmentUpdate items rather than the TranslationSegment type
    /// GetSegmentsAsync returns, and answers with a ProfileTranslationStatus, as TranslateAsync
    /// does.
    /// </summary>
    Task<ProfileTranslationStatus> SaveSegmentsAsync(string language, IReadOnlyList<TranslationSegmentUpdate> segments, CancellationToken ct = default);
    Task<UserProfile> GetTranslatedProfileAsync(string language, CancellationToken ct = default);
}
