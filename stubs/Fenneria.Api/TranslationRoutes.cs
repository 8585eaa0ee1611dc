// Stand-in for the Fenneria backend server: profile translations (no translation service: texts come only from the user).
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Localization;
using Fenneria.Domain.Translation;
using static Fenneria.Api.ApiServer;

namespace Fenneria.Api;

public static class TranslationRoutes
{
    public static void Map(IEndpointRouteBuilder routes)
    {
        routes.MapGet(ApiRoutes.Translations, (HttpContext http, Store store) => Overview(store, http.Caller().Id));
        routes.MapPut(ApiRoutes.TranslationSource, (HttpContext http, Store store, SetSourceLanguageRequest body) =>
        {
            if (!ContentLanguages.IsProfileLanguage(body.Language)) return Problem(400, $"„{body.Language}“ ist keine Profilsprache.");
            store.Profiles[http.Caller().Id].Language = body.Language;
            return Results.Ok(Overview(store, http.Caller().Id));
        });
        // Creating a language stores the variant with all its segments missing; refreshing an existing one
        // has nothing to fetch, as no translation service can be had.
        routes.MapPost(ApiRoutes.Translations + "/{language}", (HttpContext http, Store store, string language) =>
        {
            var user = http.Caller().Id;
            if (Target(store, user, language) is { } invalid) return invalid;
            if (!store.Translations.TryGetValue((user, language), out var variant))
                store.Translations[(user, language)] = variant = new TranslationVariant();
            variant.UpdatedAt = DateTime.UtcNow;
            store.Log(user, ActivityType.ProfileTranslated, http.Platform(), language);
            return Results.Ok(Status(store, user, language));
        });
        routes.MapDelete(ApiRoutes.Translations + "/{language}", (HttpContext http, Store store, string language) =>
            store.Translations.Remove((http.Caller().Id, language)) ? Results.NoContent() : Missing(language));
        routes.MapGet(ApiRoutes.Translations + "/{language}/segments", (HttpContext http, Store store, string language) =>
        {
            var user = http.Caller().Id;
            if (Target(store, user, language) is { } invalid) return invalid;
            if (!store.Translations.TryGetValue((user, language), out var variant)) return Missing(language);
            return Results.Ok(ProfileSegments.Extract(store.Profiles[user]).Select(s =>
            {
                var stored = variant.Texts.GetValueOrDefault(s.Key);
                return new TranslationSegment
                {
                    Key = s.Key, Section = s.Section, Field = s.Field, Context = s.Context, Source = s.Text,
                    Translation = stored?.Text, Outdated = stored is not null && stored.SourceHash != s.Hash, Manual = stored?.Manual ?? false
                };
            }).ToList());
        });
        // A blank text removes that segment's translation; keys the profile no longer has are ignored.
        routes.MapPut(ApiRoutes.Translations + "/{language}/segments", (HttpContext http, Store store, string language, List<TranslationSegmentUpdate> body) =>
        {
            var user = http.Caller().Id;
            if (Target(store, user, language) is { } invalid) return invalid;
            if (!store.Translations.TryGetValue((user, language), out var variant)) return Missing(language);
            var segments = ProfileSegments.Extract(store.Profiles[user]).ToDictionary(s => s.Key);
            foreach (var update in body.Where(u => segments.ContainsKey(u.Key)))
            {
                if (string.IsNullOrWhiteSpace(update.Text)) variant.Texts.Remove(update.Key);
                else variant.Texts[update.Key] = new TranslatedText(update.Text.Trim(), segments[update.Key].Hash, true);
            }
            variant.UpdatedAt = DateTime.UtcNow;
            store.Log(user, ActivityType.ProfileTranslated, http.Platform(), language);
            return Results.Ok(Status(store, user, language));
        });
        routes.MapGet(ApiRoutes.Translations + "/{language}/profile", (HttpContext http, Store store, string language) =>
            ContentLanguages.IsProfileLanguage(language) && store.Translated(http.Caller().Id, language) is { } profile
                ? Results.Ok(profile) : Missing(language));
    }

    /// <summary>One status per profile language other than the source, created or not.</summary>
    private static ProfileTranslationOverview Overview(Store store, Guid user)
    {
        var p = store.Profiles[user];
        var segments = ProfileSegments.Extract(p);
        var detected = LanguageDetector.Detect(ProfileSegments.Sample(segments));
        var source = Store.SourceLanguage(p);
        return new ProfileTranslationOverview
        {
            SourceLanguage = source, DetectedLanguage = detected.Language, DetectionConfidence = detected.Confidence,
            ConfiguredLanguage = p.Language, AutomaticTranslationAvailable = false, SegmentCount = segments.Count,
            Translations = ContentLanguages.Profile.Where(l => l != source).Select(l => Status(store, user, l)).ToList()
        };
    }

    /// <summary>Current, Outdated (source text changed since, by hash) and Missing are counted over today's segments.</summary>
    private static ProfileTranslationStatus Status(Store store, Guid user, string language)
    {
        var status = new ProfileTranslationStatus { Language = language };
        var segments = ProfileSegments.Extract(store.Profiles[user]);
        if (!store.Translations.TryGetValue((user, language), out var variant))
        {
            status.Missing = segments.Count;
            return status;
        }
        status.Exists = true;
        status.UpdatedAt = variant.UpdatedAt;
        foreach (var s in segments)
        {
            if (!variant.Texts.TryGetValue(s.Key, out var stored)) status.Missing++;
            else if (stored.SourceHash == s.Hash) status.Current++;
            else status.Outdated++;
            if (stored?.Manual == true) status.Manual++;
        }
        return status;
    }

    /// <summary>Only a profile language other than the source can be a translation target.</summary>
    private static IResult? Target(Store store, Guid user, string language) =>
        !ContentLanguages.IsProfileLanguage(language) ? Problem(400, $"„{language}“ ist keine Profilsprache.")
        : language == Store.SourceLanguage(store.Profiles[user]) ? Problem(400, $"„{language}“ ist die Ausgangssprache des Profils.")
        : null;

    private static IResult Missing(string language) => Problem(404, $"Für „{language}“ gibt es noch keine Übersetzung.");
}
