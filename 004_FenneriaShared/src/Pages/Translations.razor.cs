using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Localization;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;

namespace Fenneria.Shared.Pages;

/// <summary>The profile's language versions: source language, one row per further language, and the
/// hand edit of a language's segments.</summary>
[Authorize]
[Route("/uebersetzungen")]
public partial class Translations : ComponentBase
{
    [Inject] private ToastService Toasts { get; set; } = null!;
    [Inject] private ITranslationClient Client { get; set; } = null!;
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = null!;

    private ProfileTranslationOverview? overview;
    private bool busy;

    // Segment dialog state.
    private string? editingLanguage;
    private List<TranslationSegment>? segments;
    /// <summary>Translations as loaded, by key; only segments whose text differs are sent back, so
    /// untouched ones keep their automatic (not manual) mark.</summary>
    private Dictionary<string, string?> loadedTexts = new();
    private bool segmentsVisible;

    private sealed record LanguageOption(string Code, string Name);

    private static readonly LanguageOption[] Languages = ContentLanguages.Profile
        .Select(code => new LanguageOption(code, ContentLanguages.NativeName(code)))
        .ToArray();

    protected override async Task OnInitializedAsync()
    {
        try
        {
            overview = await Client.GetOverviewAsync();
        }
        catch (Exception ex)
        {
            // An empty overview ends the loading state, because null keeps the page on its spinner.
            overview = new ProfileTranslationOverview();
            await Toasts.ErrorAsync(L["Translations_LoadFailed"], UserFacingException.MessageFor(ex));
        }
    }

    /// <summary>The server answers with the whole overview, since the other rows change with the source.</summary>
    private async Task SetSourceAsync(string language)
    {
        busy = true;
        try
        {
            overview = await Client.SetSourceLanguageAsync(language);
            await Toasts.SuccessAsync(L["Translations_SourceSaved"], ContentLanguages.DisplayName(language));
        }
        catch (Exception ex)
        {
            await Toasts.ErrorAsync(L["Translations_SaveFailed"], UserFacingException.MessageFor(ex));
        }
        finally { busy = false; }
    }

    /// <summary>Creates a language or refreshes its outdated and missing segments.</summary>
    private async Task TranslateAsync(string language)
    {
        busy = true;
        try
        {
            Replace(await Client.TranslateAsync(language));
            await Toasts.SuccessAsync(L["Translations_Translated"], ContentLanguages.DisplayName(language));
        }
        catch (Exception ex)
        {
            await Toasts.ErrorAsync(L["Translations_TranslateFailed"], UserFacingException.MessageFor(ex));
        }
        finally { busy = false; }
    }

    private async Task DeleteAsync(string language)
    {
        busy = true;
        try
        {
            await Client.DeleteAsync(language);
            // The delete returns nothing, so the row's new state comes from a fresh overview.
            overview = await Client.GetOverviewAsync();
            await Toasts.SuccessAsync(L["Translations_Deleted"], ContentLanguages.DisplayName(language));
        }
        catch (Exception ex)
        {
            await Toasts.ErrorAsync(L["Translations_DeleteFailed"], UserFacingException.MessageFor(ex));
        }
        finally { busy = false; }
    }

    private async Task OpenSegmentsAsync(string language)
    {
        editingLanguage = language;
        segments = null;
        segmentsVisible = true;
        try
        {
            var loaded = await Client.GetSegmentsAsync(language);
            loadedTexts = loaded.ToDictionary(s => s.Key, s => s.Translation);
            segments = loaded.ToList();
        }
        catch (Exception ex)
        {
            segmentsVisible = false;
            await Toasts.ErrorAsync(L["Translations_LoadFailed"], UserFacingException.MessageFor(ex));
        }
    }

    private async Task SaveSegmentsAsync()
    {
        var changed = segments!
            .Where(s => s.Translation != loadedTexts[s.Key])
            .Select(s => new TranslationSegmentUpdate(s.Key, s.Translation))
            .ToList();
        busy = true;
        try
        {
            Replace(await Client.SaveSegmentsAsync(editingLanguage!, changed));
            segmentsVisible = false;
            await Toasts.SuccessAsync(L["Translations_SegmentsSaved"], ContentLanguages.DisplayName(editingLanguage!));
        }
        catch (Exception ex)
        {
            await Toasts.ErrorAsync(L["Translations_SaveFailed"], UserFacingException.MessageFor(ex));
        }
        finally { busy = false; }
    }

    /// <summary>Puts a language's new status in its row; a new list gives the grid a changed DataSource.</summary>
    private void Replace(ProfileTranslationStatus status)
    {
        overview!.Translations = overview.Translations
            .Select(t => t.Language == status.Language ? status : t)
            .ToList();
    }
}
